/*
 * Draws one stage level button from the Stage.Level stored as its parameter. It shows a normal,
 * active or locked look, the earned stars, a highlight on the last unlocked level and a picture
 * for an unclaimed reward. mActive and mRewardID remember the created highlight and reward picture
 * so they are rebuilt only when needed.
 */
using UnityEngine;

// レベル
public class UI_Level : STEZ_ButtonGroup
{
    // 通常状態
    public GameObject Normal;
    // 選択状態
    public GameObject Active;
    // 未解除状態
    public GameObject Locked;
    // 星
    public GameObject[] Stars;
    // 報酬
    public Transform RewardLocator;

    // 選択中のエフェクト
    private Transform mActive;
    // 報酬の識別子
    private ItemID mRewardID;

    //===========================================================
    // <T>レベル情報をセットアップする。</T>
    // <PARAM name="iLevel">レベル情報</PARAM>
    //===========================================================
    public void SetUp(Stage.Level iLevel)
    {
        SetParameter(iLevel);
    }

    //===========================================================
    // <T>状態を更新する。</T>
    //===========================================================
    public void UpdateStatus()
    {
        Stage.Level level = GetParameter<Stage.Level>();
        if (level == null)
        {
            // An empty button shows the normal look with no stars and removes the highlight and
            // the reward picture.
            Normal.SetActive(true);
            Active.SetActive(false);
            Locked.SetActive(false);
            for (int i = 0; i < Game.STAR_MAX; ++i)
            {
                Stars[i].SetActive(false);
            }
            ST_Unity.DestroyGameObject(ref mActive);
            ST_Unity.DestroyChildren(RewardLocator);
            mRewardID = ItemID.NONE;
        }
        else
        {
            bool isUnlocked = level.IsUnlocked();
            // An unlocked but uncleared level gets the active look. A locked level shows both the
            // normal and locked objects, because Normal follows !isActive.
            bool isActive = isUnlocked && (!level.IsClear());
            Normal.SetActive(!isActive);
            Active.SetActive(isActive);
            Locked.SetActive(!isUnlocked);
            for (int i = 0; i < Game.STAR_MAX; ++i)
            {
                // Stars up to the earned count light up: with a STAR_MAX of 3 and 2 earned, stars
                // 0 and 1 show and star 2 is hidden.
                Stars[i].SetActive(i < level.GetStar());
            }

            // 選択中のエフェクト
            if (object.ReferenceEquals(level, ST_Singleton<Stages>.GetInstance().GetLastUnlockedLevel()))
            {
                if (mActive == null)
                {
                    mActive = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_LightButtonLevel", transform);
                }
            }
            else
            {
                ST_Unity.DestroyGameObject(ref mActive);
            }

            // 報酬画像
            if (!level.IsReward() && (level.RewardID != ItemID.NONE))
            {
                if (mRewardID != level.RewardID)
                {
                    ST_Unity.DestroyChildren(RewardLocator);
                    mRewardID = level.RewardID;
                    string resourcePath = "UI_Production_ClearBonus_" + mRewardID;
                    ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(resourcePath, RewardLocator);
                }
            }
            else
            {
                mRewardID = ItemID.NONE;
                ST_Unity.DestroyChildren(RewardLocator);
            }
        }
    }

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    protected override void Awake()
    {
        base.Awake();        
        mActive = null;
        mRewardID = ItemID.NONE;
    }
}
