using UnityEngine;

/// <summary>
/// Debug switches read across the game, and what shows them: the debug button under the UI root
/// (in a development build only, unless hidden), whose press opens Menu_Debug, and Menu_DebugRender
/// while debug render is on. The button's presses come here through ST_DebugButton.
/// </summary>
public class ST_DebugManager : ST_Singleton<ST_DebugManager>, STEZ_IController {
    private const string NAME_BUTTON = "UI_DebugButton";
    private const string NAME_MENU = "Menu_Debug";
    private const string NAME_RENDER = "Menu_DebugRender";
    private bool mIsDebugMenu;
    private bool mIsHideDebugButton;
    private bool mIsDebugMenuBG;
    private bool mIsDebugRender;
    private bool mIsUnlockAll;
    private Transform mButton;

    /// <summary>
    /// True from the press that opens Menu_Debug until it has closed.
    /// </summary>
    public bool IsDebugMenu() {
        return mIsDebugMenu;
    }

    public void SetHideDebugButton(bool iIs) {
        mIsHideDebugButton = iIs;
    }

    public bool IsHideDebugButton() {
        return mIsHideDebugButton;
    }

    public void SetDebugMenuBG(bool iIs) {
        mIsDebugMenuBG = iIs;
    }

    public bool IsDebugMenuBG() {
        return mIsDebugMenuBG;
    }

    public void SetDebugRender(bool iIs) {
        mIsDebugRender = iIs;
    }

    public bool IsDebugRender() {
        return mIsDebugRender;
    }

    public void SetUnlockAll(bool iIs) {
        mIsUnlockAll = iIs;
    }

    public bool IsUnlockAll() {
        return mIsUnlockAll;
    }

    /// <summary>
    /// The debug button: opens Menu_Debug, for this object, unless it is open already.
    /// </summary>
    public bool OnButtonPressed(STEZ_ButtonAction iButton) {
        if (mIsDebugMenu) {
            return false;
        }
        mIsDebugMenu = ST_Singleton<ST_UIManager>.GetInstance().BootMenu(NAME_MENU, gameObject);
        return mIsDebugMenu;
    }

    /// <summary>
    /// Makes the screen follow the switches: the button is made (in a development build) or taken
    /// away, and the render menu booted or closed.
    /// </summary>
    private void Update() {
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        if (aUIManager == null) {
            return;
        }
        if (mIsHideDebugButton && mButton != null) {
            Destroy(mButton.gameObject);
            mButton = null;
        } else if (!mIsHideDebugButton && mButton == null && Debug.isDebugBuild) {
            mButton = aUIManager.Create(NAME_BUTTON);
        }
        STEZ_Menu aRender = aUIManager.GetMenu<STEZ_Menu>(NAME_RENDER);
        bool aIsRender = aRender != null && aRender.IsBoot() && !aRender.IsTerminate();
        if (mIsDebugRender && !aIsRender) {
            aUIManager.BootMenu(NAME_RENDER);
        } else if (!mIsDebugRender && aIsRender) {
            aRender.Terminate();
        }
    }

    private void OnDismissFinish(STEZ_Menu iMenu) {
        if (iMenu.name == NAME_MENU) {
            mIsDebugMenu = false;
        }
    }
}
