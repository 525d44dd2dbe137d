/// <summary>
/// Debug switches read across the game.
/// </summary>
public class ST_DebugManager : ST_Singleton<ST_DebugManager> {
    private bool mIsDebugMenu;
    private bool mIsHideDebugButton;
    private bool mIsDebugMenuBG;
    private bool mIsDebugRender;
    private bool mIsUnlockAll;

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
}
