/*
 * Opens a colour picker for one of the player's UFO slots by playing its animation forward, and
 * closes it by playing the animation backward. A press on a button whose name matches a
 * MeteorColor writes that colour into the chosen slot's settings and closes the picker; closing
 * then refreshes the UFO settings menu. UpdateStatus turns on the colour switch whose parent is
 * named after the slot's current colour and sets every shape switch from the game's shape-change
 * flag.
 */
using UnityEngine;

// 色選択
public class UI_ColorSelect : MonoBehaviour, STEZ_IController
{
    // 色毎のバックグラウンド
    public GameObject[] Backgrounds;
    // 形
    public STEZ_Switch[] Shapes;
    // 色
    public STEZ_Switch[] Colors;
    // メッセージ
    public SpriteText Message;
    
    // アニメーション
    private Animation mAnimation;
    // アニメーション状態
    private AnimationState mAnimationState;
    // 開いているか
    private bool mIsOpen;
    // 色・形のインデックス
    private int mIndex;

    //===========================================================
    // <T>開いているか取得する</T>
    // <RETURN>開いているか</RETURN>
    //===========================================================
    public bool IsOpen()
    {
        return (mIsOpen);
    }

    //===========================================================
    // <T>ボタンが押された時に呼ばれます。</T>
    // <PARAM name="iButton">ボタン</PARAM>
    // <RETURN>処理を実行したらtrue</RETURN>
    //===========================================================
    public bool OnButtonPressed(STEZ_ButtonAction iButton)
    {
        // A closed picker ignores presses and reports them as unhandled.
        if (!IsOpen())
        {
            return (false);
        }

        try
        {
            // A button name that is not a MeteorColor name makes Enum.Parse throw; the exception
            // is swallowed and the press is reported as unhandled.
            MeteorColor selectColor = (MeteorColor)System.Enum.Parse(typeof(MeteorColor), iButton.name);
            // mIndex is the slot chosen by the most recent Open.
            Player.GetMyself().GetUFO(mIndex).Color = selectColor;
            Close();
            return (true);
        }
        catch (System.Exception)
        {

        }

        return (false);
    }

    //===========================================================
    // <T>状態を更新する。</T>
    //===========================================================
    public void UpdateStatus()
    {
        Message.Text = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Ready_ColorSelectMessage");

        Player.UFOSettings settings = Player.GetMyself().GetUFO(mIndex);
        string currentColor = settings.Color.ToString();
        foreach (STEZ_Switch color in Colors)
        {
            // Each colour switch is on only if its parent object's name equals the current
            // colour's enum name.
            color.SetValue(color.transform.parent.name == currentColor);
        }
        bool isShapeChange = ST_Singleton<Game>.GetInstance().IsShapeChange();
        foreach (STEZ_Switch shape in Shapes)
        {
            shape.SetValue(isShapeChange);
        }
    }

    //===========================================================
    // <T>開く</T>
    // <PARAM name="iIndex">インデックス</PARAM>
    //===========================================================
    public void Open(int iIndex)
    {
        // Opening a picker that is already open is ignored, so the slot index cannot change while
        // the picker is shown.
        if (mIsOpen)
        {
            return;
        }
        
        // Speed 1 plays the clip forward. A time below zero, left over from backward playback, is
        // reset to 0 so the opening starts from the first frame.
        mAnimationState.speed = 1.0f;
        float time = mAnimationState.time;
        if (time < 0.0f)
        {
            mAnimationState.time = 0.0f;
        }
        
        mIsOpen = true;
        mIndex = iIndex;
        
        // Only the background at the slot's index is active; an index outside the array leaves
        // every background hidden.
        for (int i = 0; i < Backgrounds.Length; ++i)
        {
            Backgrounds[i].SetActive(i == mIndex);
        }
    }

    //===========================================================
    // <T>閉じる</T>
    //===========================================================
    public void Close()
    {
        if (!mIsOpen)
        {
            return;
        }
        
        // Speed -1 plays the clip backward. A time beyond the clip length is pulled back to the
        // end so the closing starts from the last frame.
        mAnimationState.speed = -1.0f;
        float time = mAnimationState.time;
        if (time > mAnimationState.length)
        {
            mAnimationState.time = mAnimationState.length;
        }
        
        mIsOpen = false;

        // UFO設定メニュー
        ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();
        // The picker is already marked closed at this point, so a missing UI manager skips only
        // the menu refresh.
        if (uiManager == null)
        {
            return;
        }
        STEZ_Menu ufoSettingsMenu = uiManager.GetMenu<STEZ_Menu>("Menu_UFOSettings", false);
        if (ufoSettingsMenu != null)
        {
            ufoSettingsMenu.UpdateStatus();
        }
    }

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    void Awake()
    {
        mAnimation = GetComponent<Animation>();
        // アニメーションステートの取得
        mAnimationState = mAnimation[mAnimation.clip.name];
        // Marking the picker open first lets Close pass its guard, so the component starts closed,
        // with reverse playback and slot 0.
        mIsOpen = true;
        mIndex = 0;
        Close();
    }
}
