using System;
using UnityEngine;

/// <summary>
/// Game time: the delta is the configured frame time (1 / FPS), and zero while paused.
/// </summary>
public class ST_Time : ST_Singleton<ST_Time> {
    [Serializable]
    public class Parameters {
        public int FPS = 60;
    }

    private bool mIsPause;

    public float GetDeltaTime() {
        return mIsPause ? 0.0f : 1.0f / ST_Singleton<ST_Core>.GetInstance().TimeParameters.FPS;
    }

    public float GetFixedDeltaTime() {
        return mIsPause ? 0.0f : Time.fixedDeltaTime;
    }

    public float GetRealTime() {
        return Time.realtimeSinceStartup;
    }

    public void SetPause(bool iIsPause) {
        mIsPause = iIsPause;
    }

    public static void SplitSeconds(ref int oMinutes, ref int oSeconds, float iSeconds) {
        int aSeconds = Mathf.Max(Mathf.FloorToInt(iSeconds), 0);
        oMinutes = aSeconds / 60;
        oSeconds = aSeconds % 60;
    }

    /// <summary>
    /// Seconds with the given number of decimals, cut rather than rounded so a time never shows
    /// more than is left: 2.456 with 2 gives "2.45".
    /// </summary>
    public static string SecondsToStringS(float iSeconds, int iDigits) {
        double aScale = Math.Pow(10.0, iDigits);
        double aSeconds = Math.Floor(Math.Max(iSeconds, 0.0f) * aScale) / aScale;
        return aSeconds.ToString("F" + iDigits, System.Globalization.CultureInfo.InvariantCulture);
    }
}
