using UnityEngine;

/// <summary>
/// Background music and sound effects: nothing is heard here. Sounds are named by enum values
/// (BGM, SE) or plain ints; whether the BGM plays is kept, for its fade-out. The two volumes
/// (0..1) are the player's settings and are saved under the "Sound" key.
/// </summary>
public class ST_SoundManager : ST_Singleton<ST_SoundManager>, ST_ISaveLoad {
    private const string KEY = "Sound";
    private const string KEY_VOLUME_BGM = "VolumeBGM";
    private const string KEY_VOLUME_SE = "VolumeSE";
    private const float DEFAULT_VOLUME = 1.0f;
    private float mVolumeBGM;
    private float mVolumeSE;
    private bool mIsPlayingBGM;
    /// <summary>
    /// Seconds left of a fade-out; the BGM stops when it reaches zero.
    /// </summary>
    private float mFadeSeconds;
    private bool mIsDirty;

    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        mVolumeBGM = ParseVolume(iGameData.GetString(KEY_VOLUME_BGM, null));
        mVolumeSE = ParseVolume(iGameData.GetString(KEY_VOLUME_SE, null));
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        iGameData.SetString(KEY_VOLUME_BGM, mVolumeBGM.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        iGameData.SetString(KEY_VOLUME_SE, mVolumeSE.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    }

    // A reset empties the data and loads again, so the volumes return to the default.
    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {}

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {}

    /// <summary>
    /// Starts the BGM; a fade-out is called off.
    /// </summary>
    public void PlayBGM<T>(T iID) {
        mIsPlayingBGM = true;
        mFadeSeconds = 0.0f;
    }

    /// <summary>
    /// Stops the BGM at once.
    /// </summary>
    public void StopBGM() {
        mIsPlayingBGM = false;
        mFadeSeconds = 0.0f;
    }

    /// <summary>
    /// Fades the BGM out over iSeconds (real frame time), then stops it.
    /// </summary>
    public void StopBGM(float iSeconds) {
        if (!mIsPlayingBGM || iSeconds <= 0.0f) {
            StopBGM();
            return;
        }
        if (mFadeSeconds > 0.0f && mFadeSeconds <= iSeconds) {
            // A fade already running ends sooner.
            return;
        }
        mFadeSeconds = iSeconds;
    }

    /// <summary>
    /// Plays an effect once: an SE value, or its index as a plain int.
    /// </summary>
    public void PlaySE<T>(T iID) {
        // Nothing is heard here.
    }

    public float GetVolumeBGM() {
        return mVolumeBGM;
    }

    public void SetVolumeBGM(float iVolume) {
        SetVolume(ref mVolumeBGM, iVolume);
    }

    public float GetVolumeSE() {
        return mVolumeSE;
    }

    public void SetVolumeSE(float iVolume) {
        SetVolume(ref mVolumeSE, iVolume);
    }

    protected override void Initialize() {
        mVolumeBGM = DEFAULT_VOLUME;
        mVolumeSE = DEFAULT_VOLUME;
        mIsPlayingBGM = false;
        mFadeSeconds = 0.0f;
        mIsDirty = false;
        // Register loads the saved volumes at once.
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
    }

    private void Update() {
        if (mFadeSeconds <= 0.0f) {
            return;
        }
        mFadeSeconds -= Time.deltaTime;
        if (mFadeSeconds <= 0.0f) {
            StopBGM();
        }
    }

    /// <summary>
    /// A changed volume is saved once a frame at most, since sliders set it every frame.
    /// </summary>
    private void LateUpdate() {
        if (!mIsDirty) {
            return;
        }
        mIsDirty = false;
        ST_Singleton<ST_GameData>.GetInstance().Save(KEY);
    }

    private void SetVolume(ref float oVolume, float iVolume) {
        float aVolume = Mathf.Clamp01(iVolume);
        if (aVolume == oVolume) {
            return;
        }
        oVolume = aVolume;
        mIsDirty = true;
    }

    private static float ParseVolume(string iText) {
        float aVolume;
        if (iText == null || !float.TryParse(iText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out aVolume)) {
            return DEFAULT_VOLUME;
        }
        return Mathf.Clamp01(aVolume);
    }
}
