using UnityEngine;

/// <summary>
/// The current language. It keeps the language itself in the save data under the "Localize" key,
/// so the language the player chose comes back after a restart.
/// </summary>
public class ST_Localize : ST_Singleton<ST_Localize>, ST_ISaveLoad {
    private const string KEY = "Localize";
    private const string KEY_LANGUAGE = "Language";
    /// <summary>
    /// The language of a first run (nothing saved yet), and after the save data is reset.
    /// </summary>
    private const ST_Language DEFAULT_LANGUAGE = ST_Language.English;
    private ST_Language mLanguage;

    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        // Set directly, not through SetLanguage, so loading does not save again.
        mLanguage = ToLanguage(iGameData.GetInt(KEY_LANGUAGE, (int)DEFAULT_LANGUAGE));
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        iGameData.SetInt(KEY_LANGUAGE, (int)mLanguage);
    }

    // A reset empties the data and loads again, so the language returns to the default.
    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {}

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {}

    public ST_Language GetLanguage() {
        return mLanguage;
    }

    /// <summary>
    /// A change is saved at once (this section only), since Menu_Option changes the language
    /// without saving. A value outside the enum becomes the default language.
    /// </summary>
    public void SetLanguage(ST_Language iLanguage) {
        ST_Language aLanguage = ToLanguage((int)iLanguage);
        if (aLanguage == mLanguage) {
            return;
        }
        mLanguage = aLanguage;
        ST_Singleton<ST_GameData>.GetInstance().Save(KEY);
    }

    protected override void Initialize() {
        mLanguage = DEFAULT_LANGUAGE;
        // Register loads the saved language at once.
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
    }

    private static ST_Language ToLanguage(int iValue) {
        switch (iValue) {
        case (int)ST_Language.English:
        case (int)ST_Language.Japanese:
        case (int)ST_Language.Korean:
            return (ST_Language)iValue;
        default:
            return DEFAULT_LANGUAGE;
        }
    }
}
