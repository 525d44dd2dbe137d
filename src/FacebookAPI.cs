using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Facebook;

[System.Serializable]
public abstract class FacebookAPI : AsyncAPI<FacebookManager> {
    private const float TIME_OUT_SECONDS = 10.0f;
    private HttpMethod mMethod;
    private bool mIsResult;
    /// <summary>
    /// Seconds waited so far, summed from per-frame delta time.
    /// </summary>
    private float mSeconds;

    public FacebookAPI(string iName, HttpMethod iMethod) : this(iName, iMethod, null) {}

    public FacebookAPI(string iName, HttpMethod iMethod, ST_Event<FacebookAPI> iCallback) : base(iName, Connect(iCallback)) {
        mMethod = iMethod;
        mIsResult = false;
        mSeconds = 0.0f;
    }

    protected bool IsResult() {
        return mIsResult;
    }

    protected override IEnumerator Process() {
        FB.API(GetEndpoint(), mMethod, OnResult);
        // The timer starts after the call; if the SDK answers inside FB.API, mIsResult is already
        // true and the loop never runs.
        mSeconds = 0.0f;
        while (!mIsResult) {
            if (CheckTimeOut()) {
                SetError(true);
                break;
            }
            yield return null;
        }
    }

    protected virtual string GetEndpoint() {
        return null;
    }

    protected virtual void OnResponse(ST_JSONParameters iParameters) {}

    protected void OnResult(FBResult iResult) {
        if (iResult.Error == null) {
            Log("OnResult():" + iResult.Text);
            string aText = UnescapeUnicode(iResult.Text);
            ST_JSONParameters aParameters = new ST_JSONParameters();
            // Replies that are not a JSON object, such as an empty body, reach OnResponse as empty
            // parameters.
            if (aText != null && aText.Length > 0 && aText[0] == '{') {
                aParameters.SetParameters(aText);
            }
            OnResponse(aParameters);
        } else {
            Error("OnResult():" + iResult.Error);
            SetError(true);
        }
        // Set on success and on error alike, which ends the wait in Process and in the loops of
        // overriding Process methods.
        mIsResult = true;
    }

    protected static string UnescapeUnicode(string iText) {
        if (iText == null) {
            return null;
        }
        return Regex.Replace(iText, @"\\u(?<Code>[0-9a-fA-F]{4})", UnescapeUnicode);
    }

    private static string UnescapeUnicode(Match iMatch) {
        int aCode = System.Convert.ToInt32(iMatch.Groups["Code"].Value, 16);
        return ((char)aCode).ToString();
    }

    private bool CheckTimeOut() {
        mSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        return mSeconds >= TIME_OUT_SECONDS;
    }
}
