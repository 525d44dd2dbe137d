/*
 * Holds game-wide limits and the player's persisted flags, saved under "GAME" through ST_GameData.
 * Most flags are plain switches stored by Save and restored by Load through their setters. The two
 * ad flags drive the native banner: UpdateAds shows it only when ads are neither disabled nor
 * hidden. Hiding is not saved and is cleared when the Everyplay view closes. Everyplay also
 * supplies the thumbnail path kept in mRecordingThumbnailPath.
 */
using UnityEngine;
using Facebook;

public class Game : ST_Singleton<Game>, ST_ISaveLoad {
    public static readonly Vector2 AD_SIZE = new Vector2(480.0f, 72.0f);
    /// <summary>
    /// Upper bound for EnergyManager.SetEnergy's clamp.
    /// </summary>
    public const int ENERGY_MAX = 99;
    /// <summary>
    /// Ceiling for timed refills and for HealFull, below ENERGY_MAX.
    /// </summary>
    public const int ENERGY_HEAL_MAX = 5;
    /// <summary>
    /// 20 minutes, that is 1200 seconds, per refilled point.
    /// </summary>
    public const float ENERGY_HEAL_SECONDS = 20.0f * 60.0f;
    public const int STAR_MAX = 3;
    public const int SCORE_MAX = 999999999;
    public const int RANKING_MAX = 10;
    public const int UFO_MAX = 2;
    public const int FRIEND_UFO_LEVEL = 5;
    private const string KEY = "GAME";
    private const string KEY_LANGUAGE_QUESTION = "LanguageQuestion";
    private const string KEY_REVIEW_QUESTION = "ReviewQuestion";
    private const string KEY_DISABLE_ADS = "DisableAds";
    private const string KEY_CLEAR = "Clear";
    private const string KEY_CLEAR_PRODUCTION = "ClearProduction";
    private const string KEY_SHAPE_CHANGE = "ShapeChange";
    private const string KEY_RECORDING = "Recording";
    private bool mIsLanguageQuestion;
    private bool mIsReviewQuestion;
    private bool mIsDisableAds;
    /// <summary>
    /// Transient: not written by Save, and reset to false in Initialize.
    /// </summary>
    private bool mIsHideAds;
    private bool mIsClear;
    private bool mIsClearProduction;
    private bool mIsShapeChange;
    private bool mIsRecording;
    /// <summary>
    /// Set from the Everyplay thumbnail event and not saved.
    /// </summary>
    private string mRecordingThumbnailPath;
    /// <summary>
    /// Load goes through the setters, so restoring the disable-ads flag also runs UpdateAds.
    /// </summary>
    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        SetLanguageQuestion(iGameData.GetBool(KEY_LANGUAGE_QUESTION, false));
        SetReviewQuestion(iGameData.GetBool(KEY_REVIEW_QUESTION, false));
        SetDisableAds(iGameData.GetBool(KEY_DISABLE_ADS, false));
        SetClear(iGameData.GetBool(KEY_CLEAR, false));
        SetClearProduction(iGameData.GetBool(KEY_CLEAR_PRODUCTION, false));
        SetShapeChange(iGameData.GetBool(KEY_SHAPE_CHANGE, false));
        SetRecording(iGameData.GetBool(KEY_RECORDING, false));
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        iGameData.SetBool(KEY_LANGUAGE_QUESTION, mIsLanguageQuestion);
        iGameData.SetBool(KEY_REVIEW_QUESTION, mIsReviewQuestion);
        iGameData.SetBool(KEY_DISABLE_ADS, mIsDisableAds);
        iGameData.SetBool(KEY_CLEAR, mIsClear);
        iGameData.SetBool(KEY_CLEAR_PRODUCTION, mIsClearProduction);
        iGameData.SetBool(KEY_SHAPE_CHANGE, mIsShapeChange);
        iGameData.SetBool(KEY_RECORDING, mIsRecording);
    }

    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {}

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {}

    public void SetLanguageQuestion(bool iIs) {
        mIsLanguageQuestion = iIs;
    }

    public bool IsLanguageQuestion() {
        return mIsLanguageQuestion;
    }

    public void SetReviewQuestion(bool iIs) {
        mIsReviewQuestion = iIs;
    }

    public bool IsReviewQuestion() {
        return mIsReviewQuestion;
    }

    public void SetDisableAds(bool iIs) {
        mIsDisableAds = iIs;
        UpdateAds();
    }

    public bool IsDisableAds() {
        return mIsDisableAds;
    }

    public void SetHideAds(bool iIs) {
        mIsHideAds = iIs;
        UpdateAds();
    }

    public bool IsHideAds() {
        return mIsHideAds;
    }

    public void SetClear(bool iIs) {
        mIsClear = iIs;
    }

    public bool IsClear() {
        return mIsClear;
    }

    public void SetClearProduction(bool iIs) {
        mIsClearProduction = iIs;
    }

    public bool IsClearProduction() {
        return mIsClearProduction;
    }

    public void SetShapeChange(bool iIs) {
        mIsShapeChange = iIs;
    }

    public bool IsShapeChange() {
        return mIsShapeChange;
    }

    public void SetRecording(bool iIs) {
        mIsRecording = iIs;
    }

    public bool IsRecording() {
        return mIsRecording;
    }

    public string GetRecordingThumbnailPath() {
        return mRecordingThumbnailPath;
    }

    /// <summary>
    /// Terminates the banner when either flag is set and initializes it otherwise; e.g. disabled
    /// false with hidden true ends it. Without a Native instance it does nothing.
    /// </summary>
    public void UpdateAds() {
        Native aNative = ST_Singleton<Native>.GetInstance();
        if (aNative == null) {
            return;
        }
        if (mIsDisableAds || mIsHideAds) {
            aNative.TerminateBanner();
        } else {
            aNative.InitializeBanner();
        }
    }

    protected override void Initialize() {
        mIsLanguageQuestion = false;
        mIsReviewQuestion = false;
        mIsDisableAds = false;
        mIsHideAds = false;
        mIsClear = false;
        mIsClearProduction = false;
        mIsShapeChange = false;
        mIsRecording = false;
        mRecordingThumbnailPath = null;
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
        // Subscribed here in Initialize; the handlers record the thumbnail path and clear the hide
        // flag.
        Everyplay.ThumbnailReadyAtFilePath += ThumbnailReadyAtFilePath;
        Everyplay.WasClosed += EveryplayWasClosed;
    }

    private void ThumbnailReadyAtFilePath(string iPath) {
        mRecordingThumbnailPath = iPath;
    }

    private void EveryplayWasClosed() {
        // Clearing the hide flag shows the banner again unless ads are disabled.
        SetHideAds(false);
    }
}
