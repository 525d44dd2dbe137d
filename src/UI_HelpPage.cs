/*
 * Fills one help page with its name, description and picture from index-numbered string keys and
 * resource paths. The page is rebuilt only when the display language differs from the one used
 * last.
 */
using UnityEngine;

// ゲームヘルプページ
public class UI_HelpPage : MonoBehaviour
{
    // 名称パス
    private const string FORMAT_NAME = "Help_Name_{0:000}";
    // 説明パス
    private const string FORMAT_DESCRIPTION = "Help_Description_{0:000}";
    // 説明絵のパス
    private const string FORMAT_IMAGE_PATH = "HelpImages/Image_{0:000}";

    // 名称
    public SpriteText Name;
    // 説明
    public SpriteText Description;
    // 絵を貼る位置
    public Transform ImageLocator;

    // インデックス
    private int mIndex;
    // 言語
    private ST_Language mLanguage;

    //===========================================================
    // <T>セットアップをする。</T>
    // <PARAM name="iIndex">ページのインデックス</PARAM>
    //===========================================================
    public void SetUp(int iIndex)
    {
        // SetUp only stores the index, and the cache in UpdateStatus is keyed on language alone,
        // so the index should be set before the first UpdateStatus.
        mIndex = iIndex;
    }

    //===========================================================
    // <T>状態を更新する。</T>
    //===========================================================
    public void UpdateStatus()
    {
        ST_Language language = ST_Singleton<ST_Localize>.GetInstance().GetLanguage();
        // When the language is unchanged, the existing texts and picture are kept.
        if (language == mLanguage)
        {
            return;
        }

        // 絵の破棄
        ST_Unity.DestroyChildren(ImageLocator);

        // 文字列更新
        ST_GameStrings gameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
        // Index 7 gives the keys Help_Name_007 and Help_Description_007 and the picture path
        // HelpImages/Image_007.
        Name.Text = gameStrings.GetString(string.Format(FORMAT_NAME, mIndex));
        Description.Text = gameStrings.GetString(string.Format(FORMAT_DESCRIPTION, mIndex));

        // 絵の生成
        string imagePath = string.Format(FORMAT_IMAGE_PATH, mIndex);
        ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(imagePath, ImageLocator, true);

        // The language is recorded only after everything has been rebuilt.
        mLanguage = language;
    }
    
    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    void Awake()
    {
        mIndex = -1;
        // A cast of -1 serves as the starting language, so the first UpdateStatus rebuilds unless
        // some language has that value.
        mLanguage = (ST_Language)(-1);
    }
}
