using System.Collections;
using UnityEngine;

/// <summary>
/// A screen of the UI, kept by ST_UIManager under its name. Boot shows it (BringIn now,
/// OnBootFinish a frame later); Terminate closes it (OnTerminateFinish a frame later), after
/// which the object it was booted for gets OnDismissFinish (and OnDialogFinish for a dialog), and
/// a menu that booted it as a caller is brought in again. While it is open, that caller menu and
/// the menus it is a sub menu of take no input (disabled with their blind). A menu that is not
/// booted is inactive.
/// Presses reach OnButtonPressed, the back key OnEscape.
/// </summary>
public class STEZ_Menu : MonoBehaviour, STEZ_IController {
    /// <summary>
    /// Dialog answers. NONE: closed without one.
    /// </summary>
    public enum Button {
        NONE,
        YES,
        NO,
        OK,
    }

    /// <summary>
    /// A child with this name is shown while the menu is disabled with iIsBlind.
    /// </summary>
    private const string NAME_BLIND = "Blind";
    private bool mIsBoot;
    private bool mIsBootFinish;
    private bool mIsTerminate;
    private bool mIsEnable;
    private bool mIsEscape;
    /// <summary>
    /// Counts boots and closes, so a pending step of an earlier one is dropped.
    /// </summary>
    private int mPhase;
    private GameObject mResumeObject;
    /// <summary>
    /// The caller menu to bring in again after closing; handed over by BootMenu for the next Boot.
    /// </summary>
    private STEZ_Menu mReturnMenu;
    private STEZ_Menu mPendingReturnMenu;

    /// <summary>
    /// Lays the menu out and refreshes its texts; the base has nothing to lay out.
    /// </summary>
    public virtual void UpdateStatus() {}

    /// <summary>
    /// A press routed here; true when handled. The base closes the menu (OnBack) for a button
    /// named "Back" or "Close".
    /// </summary>
    public virtual bool OnButtonPressed(STEZ_ButtonAction iButton) {
        if (iButton != null && (iButton.name == "Back" || iButton.name == "Close")) {
            OnBack();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the menu for iResumeObject, which is told when it closes. The menu comes in enabled,
    /// with escape on; OnBootFinish follows a frame later.
    /// </summary>
    public virtual void Boot(GameObject iResumeObject) {
        // Activated first: a menu that never woke up runs its Awake here, before the state is set.
        gameObject.SetActive(true);
        mReturnMenu = mPendingReturnMenu;
        mPendingReturnMenu = null;
        mIsBoot = true;
        mIsBootFinish = false;
        mIsTerminate = false;
        mIsEnable = true;
        mIsEscape = true;
        mPhase++;
        ShowBlind(false);
        ST_UIManager aManager = ST_UIManager.GetInstance();
        if (aManager != null) {
            aManager.OnMenuBoot(this);
        }
        if (mReturnMenu != null) {
            mReturnMenu.SetEnableUpward(false);
        }
        StartStep(BootProcess(mPhase));
        BringIn(iResumeObject);
    }

    /// <summary>
    /// Starts closing; OnTerminateFinish follows a frame later. Nothing happens unless booted and
    /// not already closing.
    /// </summary>
    public virtual void Terminate() {
        if (!mIsBoot || mIsTerminate) {
            return;
        }
        mIsTerminate = true;
        mPhase++;
        StartStep(TerminateProcess(mPhase));
    }

    /// <summary>
    /// Switches input to the menu on or off. iIsBlind also shows the menu's "Blind" child while
    /// it is off.
    /// </summary>
    public virtual void SetEnable(bool iEnable, bool iIsBlind) {
        mIsEnable = iEnable;
        ShowBlind(!iEnable && iIsBlind);
    }

    public bool IsEnable() {
        return mIsEnable;
    }

    /// <summary>
    /// True from Boot until the close has finished.
    /// </summary>
    public bool IsBoot() {
        return mIsBoot;
    }

    /// <summary>
    /// True while closing.
    /// </summary>
    public bool IsTerminate() {
        return mIsTerminate;
    }

    /// <summary>
    /// Whether the back key reaches this menu.
    /// </summary>
    public void SetEscape(bool iIs) {
        mIsEscape = iIs;
    }

    /// <summary>
    /// Entry, on every boot and again when a menu booted from this one closes. iResumeObject is
    /// the object to return to.
    /// </summary>
    protected virtual void BringIn(GameObject iResumeObject) {
        mResumeObject = iResumeObject;
    }

    /// <summary>
    /// The entry has finished; presses and the back key are taken from now on.
    /// </summary>
    protected virtual void OnBootFinish() {
        mIsBootFinish = true;
    }

    /// <summary>
    /// The close has finished: the menu is hidden, the resume object is told (OnDialogFinish for a
    /// dialog, then OnDismissFinish), and a caller menu still booted is brought in again. The
    /// caller menu takes presses again before it is told.
    /// </summary>
    protected virtual void OnTerminateFinish() {
        gameObject.SetActive(false);

        GameObject aResumeObject = mResumeObject;
        STEZ_Menu aReturnMenu = mReturnMenu;
        mResumeObject = null;
        mReturnMenu = null;
        if (aReturnMenu != null) {
            aReturnMenu.SetEnableUpward(true);
        }
        bool aIsDialog = this is STEZ_Dialog;
        if (aResumeObject != null) {
            if (aIsDialog) {
                aResumeObject.SendMessage("OnDialogFinish", this, SendMessageOptions.DontRequireReceiver);
            }
            if (aResumeObject != null) {
                aResumeObject.SendMessage("OnDismissFinish", this, SendMessageOptions.DontRequireReceiver);
            }
        }
        if (!aIsDialog && aReturnMenu != null && aReturnMenu.IsBoot() && !aReturnMenu.IsTerminate()) {
            aReturnMenu.BringIn(aReturnMenu.mResumeObject);
        }
    }

    /// <summary>
    /// Goes back (by default, closes the menu).
    /// </summary>
    protected virtual void OnBack() {
        Terminate();
    }

    /// <summary>
    /// The back key; true when handled. The base goes back.
    /// </summary>
    protected virtual bool OnEscape() {
        OnBack();
        return true;
    }

    protected virtual void Awake() {
        mIsBoot = false;
        mIsBootFinish = false;
        mIsTerminate = false;
        mIsEnable = true;
        mIsEscape = true;
        mPhase = 0;
        mResumeObject = null;
        mReturnMenu = null;
        mPendingReturnMenu = null;
    }

    /// <summary>
    /// Hook for subclasses; the base needs no setup on its first frame.
    /// </summary>
    protected virtual void Start() {}

    /// <summary>
    /// Hook for subclasses; booting and closing are timed by routines, not here.
    /// </summary>
    protected virtual void Update() {}

    // ----- Framework side

    /// <summary>
    /// Whether the entry has finished (OnBootFinish ran) and the menu takes input.
    /// </summary>
    internal bool IsBootFinish() {
        return mIsBootFinish;
    }

    /// <summary>
    /// Whether a press may reach this menu now.
    /// </summary>
    internal bool IsInputReady() {
        return mIsBoot && mIsBootFinish && !mIsTerminate && mIsEnable;
    }

    /// <summary>
    /// Whether the menu at or above iObject takes input now; true when there is none.
    /// </summary>
    internal static bool IsInputReadyAt(Transform iObject) {
        for (Transform aTransform = iObject; aTransform != null; aTransform = aTransform.parent) {
            STEZ_Menu aMenu = aTransform.GetComponent<STEZ_Menu>();
            if (aMenu != null) {
                return aMenu.IsInputReady();
            }
        }
        return true;
    }

    internal void SetReturnMenu(STEZ_Menu iMenu) {
        mPendingReturnMenu = iMenu;
    }

    internal bool ReceiveEscape() {
        if (!IsInputReady() || !mIsEscape) {
            return false;
        }
        return OnEscape();
    }

    /// <summary>
    /// Runs a boot or close step on the UI manager, so hiding the menu cannot cut it off.
    /// </summary>
    private void StartStep(IEnumerator iStep) {
        ST_UIManager aManager = ST_UIManager.GetInstance();
        if (aManager != null && aManager.gameObject.activeInHierarchy) {
            aManager.StartCoroutine(iStep);
        } else {
            StartCoroutine(iStep);
        }
    }

    private IEnumerator BootProcess(int iPhase) {
        yield return null;
        // A close (or another boot) since then drops this entry.
        if (this != null && mPhase == iPhase && mIsBoot && !mIsTerminate) {
            mIsBootFinish = true;
            OnBootFinish();
        }
    }

    private IEnumerator TerminateProcess(int iPhase) {
        yield return null;
        if (this != null && mPhase == iPhase && mIsTerminate) {
            // Closed before the subclass hears of it, so a boot from a finish handler can succeed.
            mIsBoot = false;
            mIsBootFinish = false;
            mIsTerminate = false;
            ST_UIManager aManager = ST_UIManager.GetInstance();
            if (aManager != null) {
                aManager.OnMenuClose(this);
            }
            OnTerminateFinish();
        }
    }

    /// <summary>
    /// SetEnable on this menu and on each menu it was booted for as a sub menu (for its object,
    /// with no caller menu), up to the top one; the blind is shown while off.
    /// </summary>
    private void SetEnableUpward(bool iEnable) {
        for (STEZ_Menu aMenu = this; aMenu != null; aMenu = aMenu.GetUpperMenu()) {
            aMenu.SetEnable(iEnable, true);
        }
    }

    private STEZ_Menu GetUpperMenu() {
        if (mReturnMenu != null || mResumeObject == null) {
            return null;
        }
        return mResumeObject.GetComponent<STEZ_Menu>();
    }

    private void ShowBlind(bool iIs) {
        Transform aBlind = transform.Find(NAME_BLIND);
        if (aBlind != null) {
            aBlind.gameObject.SetActive(iIs);
        }
    }
}
