using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the UI: its transform is the UI root, with an orthographic UI camera on which one unit is
/// one pixel of the base resolution, the base area fitted into the screen and centred. Menus are
/// kept by name: "UIs/&lt;name&gt;" is instantiated under the root and the instance is named exactly
/// the name. Button presses and the back key come in through Press and Escape.
/// </summary>
public class ST_UIManager : ST_Singleton<ST_UIManager> {
    /// <summary>
    /// Layout values the menus read through ST_Core.UIManagerParameters.
    /// </summary>
    public class Parameters {
        /// <summary>
        /// The screen size the UI is laid out for, in UI units.
        /// </summary>
        public Vector2 BasedResolution = new Vector2(480.0f, 800.0f);
        /// <summary>
        /// The ad banner at the top of the screen, in UI units.
        /// </summary>
        public Vector2 AdViewSize = new Vector2(480.0f, 72.0f);
        /// <summary>
        /// The name of the common OK and Yes/No dialog (a view under UIs/).
        /// </summary>
        public string Name_CommonDialog = "Dialog_Common";
    }

    /// <summary>
    /// Folder of every view the UI loads.
    /// </summary>
    private const string FOLDER = "UIs/";
    /// <summary>
    /// The dialog that reports purchase results (a view under UIs/).
    /// </summary>
    private const string NAME_PURCHASE_DIALOG = "Dialog_Purchase";
    /// <summary>
    /// The loading screen shown while scenes change (a view under UIs/ carrying a STEZ_Loading).
    /// </summary>
    private const string NAME_LOADING = "UI_Loading";
    private const float CAMERA_DISTANCE = 1000.0f;
    /// <summary>
    /// Unity's UI layer: everything under the UI root is on it, and it collides with no other
    /// layer, so the buttons' colliders (STEZ_Button) never touch the meteors and planets.
    /// </summary>
    public const int LAYER = 5;
    private Dictionary<string, STEZ_Menu> mMenus;
    /// <summary>
    /// Booted menus in boot order; the last one is on top.
    /// </summary>
    private List<STEZ_Menu> mBooted;
    private Camera mCamera;
    private bool mIsUpdatingAll;

    // ----- Menus

    /// <summary>
    /// The menu named iName, as T; null when there is none (or it is no T). With iIsCreate it is
    /// made from its view when absent, and stays hidden until it is booted.
    /// </summary>
    public T GetMenu<T>(string iName, bool iIsCreate = false) where T : STEZ_Menu {
        STEZ_Menu aMenu = FindMenu(iName);
        if (aMenu == null && iIsCreate) {
            aMenu = CreateMenu(iName);
        }
        return aMenu as T;
    }

    /// <summary>
    /// Boots the menu named iName (made when needed) with no object to return to. False when it
    /// cannot open: no such view, or the menu is already booted or still closing.
    /// </summary>
    public bool BootMenu(string iName) {
        return BootMenu(iName, null, null);
    }

    /// <summary>
    /// Boots the menu named iName for iCaller: the caller (with the menus it is a sub menu of)
    /// takes no press while it is open, is told when it closes and, unless the booted one is a
    /// dialog, is brought in again then.
    /// </summary>
    public bool BootMenu(string iName, STEZ_Menu iCaller) {
        return BootMenu(iName, (iCaller != null) ? iCaller.gameObject : null, iCaller);
    }

    /// <summary>
    /// Boots the menu named iName; iCaller only gets the closing message (OnDismissFinish, and
    /// OnDialogFinish for a dialog).
    /// </summary>
    public bool BootMenu(string iName, GameObject iCaller) {
        return BootMenu(iName, iCaller, null);
    }

    /// <summary>
    /// A routine on this manager that closes the menu named iName if it is booted and ends once
    /// it has closed.
    /// </summary>
    public Coroutine TerminateAndWaitMenu(string iName) {
        return StartCoroutine(TerminateAndWaitProcess(iName));
    }

    /// <summary>
    /// Destroys every menu that is not booted.
    /// </summary>
    public void DestroyUnusedMenus() {
        List<string> aNames = new List<string>(mMenus.Keys);
        foreach (string aName in aNames) {
            STEZ_Menu aMenu = mMenus[aName];
            if (aMenu != null && aMenu.IsBoot()) {
                continue;
            }
            mMenus.Remove(aName);
            if (aMenu != null) {
                Destroy(aMenu.gameObject);
            }
        }
    }

    /// <summary>
    /// Calls UpdateStatus on every booted menu. A call made while this runs (a menu refreshing
    /// everything from its own UpdateStatus) does nothing.
    /// </summary>
    public void UpdateStatusAll() {
        if (mIsUpdatingAll) {
            return;
        }
        mIsUpdatingAll = true;
        try {
            foreach (STEZ_Menu aMenu in GetBootedMenus()) {
                if (aMenu != null && aMenu.IsBoot()) {
                    aMenu.UpdateStatus();
                }
            }
        } finally {
            mIsUpdatingAll = false;
        }
    }

    // ----- Dialogs

    /// <summary>
    /// Opens the common dialog with iMessage and an OK button. False when it cannot open now (it
    /// is already open or still closing).
    /// </summary>
    public bool BootCommonDialogOK(GameObject iCaller, string iMessage) {
        return BootDialog(GetCommonDialogName(), iCaller, iMessage, false);
    }

    /// <summary>
    /// Opens the common dialog with iMessage and Yes and No buttons; false when it cannot open now.
    /// </summary>
    public bool BootCommonDialogYesNo(GameObject iCaller, string iMessage) {
        return BootDialog(GetCommonDialogName(), iCaller, iMessage, true);
    }

    /// <summary>
    /// Whether the common dialog is open (closing counts).
    /// </summary>
    public bool IsBootCommonDialog() {
        return IsBootMenu(GetCommonDialogName());
    }

    /// <summary>
    /// Opens the purchase result dialog with iMessage and an OK button; false when it cannot open
    /// now.
    /// </summary>
    public bool BootPurchaseDialog(GameObject iCaller, string iMessage) {
        return BootDialog(NAME_PURCHASE_DIALOG, iCaller, iMessage, false);
    }

    public bool IsBootPurchaseDialog() {
        return IsBootMenu(NAME_PURCHASE_DIALOG);
    }

    // ----- UI objects

    /// <summary>
    /// A new "UIs/&lt;iPath&gt;" under the UI root, as its Transform.
    /// </summary>
    public Transform Create(string iPath) {
        return Create<Transform>(iPath);
    }

    /// <summary>
    /// A new "UIs/&lt;iPath&gt;" under iParent (the UI root when null), as its component T; null when
    /// the view has no T. A path registered with ST_ResourcePoolManager is taken from its pool.
    /// With iIsLocalize the copy for the current language, "&lt;iPath&gt;_&lt;Language&gt;", is used when
    /// there is one.
    /// </summary>
    public T Create<T>(string iPath, Transform iParent = null, bool iIsLocalize = false) where T : Component {
        Transform aParent = (iParent != null) ? iParent : transform;
        string aPath = FOLDER + iPath;
        if (iIsLocalize) {
            aPath = GetLocalizedPath(aPath);
        }
        Transform aObject = null;
        ST_ResourcePoolManager aPools = ST_Singleton<ST_ResourcePoolManager>.GetInstance();
        if (aPools != null) {
            aObject = aPools.Take(aPath, aParent);
        }
        if (aObject == null) {
            GameObject aResource = LoadView(aPath);
            if (aResource == null) {
                return null;
            }
            aObject = ST_Unity.Instantiate(aResource.transform, aParent);
            aObject.name = aResource.name;
        }
        SetLayer(aObject);
        if (typeof(T) == typeof(Transform)) {
            return aObject as T;
        }
        T aComponent = aObject.GetComponent<T>();
        if (aComponent == null) {
            Debug.LogWarning("ST_UIManager: " + aPath + " has no " + typeof(T).Name + ".");
            Destroy(aObject.gameObject);
        }
        return aComponent;
    }

    /// <summary>
    /// The UI camera.
    /// </summary>
    public Camera GetCamera() {
        return mCamera;
    }

    /// <summary>
    /// A screen position in pixels as a local position under the UI root, on the UI plane (z 0).
    /// </summary>
    public Vector3 ConvertPositionByAspect(Vector3 iScreenPosition) {
        float aScale = GetUnitsPerPixel();
        return new Vector3((iScreenPosition.x - Screen.width * 0.5f) * aScale, (iScreenPosition.y - Screen.height * 0.5f) * aScale, 0.0f);
    }

    // ----- Loading screen

    /// <summary>
    /// Shows (true) or takes away (false) the loading screen. The routine runs on this manager
    /// and ends once the screen is fully in, or fully gone.
    /// </summary>
    public Coroutine ShowLoading(bool iIsShow) {
        return StartCoroutine(iIsShow ? ShowLoadingProcess() : TerminateAndWaitProcess(NAME_LOADING));
    }

    // ----- Input

    /// <summary>
    /// Presses the button at iObject (or the button it belongs to, for a text or sprite on it):
    /// its groups record the pressed child, and the outermost one goes to the nearest
    /// STEZ_IController above. Refused while EZ GUI input is blocked, for an inactive or switched
    /// off button, and when the menu holding the controller is not booted, still booting, closing
    /// or disabled. True when the controller handled the press.
    /// </summary>
    public bool Press(GameObject iObject) {
        if (iObject == null || !iObject.activeInHierarchy) {
            return false;
        }
        if (UIManager.instance.blockInput) {
            return false;
        }
        STEZ_ButtonAction aButton = FindButton(iObject.transform);
        if (aButton == null) {
            return false;
        }
        return aButton.Press();
    }

    /// <summary>
    /// Press on the object at iPath under the UI root, e.g. "Menu_Title/Start". A part may end in
    /// [n] to take the n-th (from 0) of children with the same name; otherwise an active one is
    /// preferred. False when nothing is there.
    /// </summary>
    public bool Press(string iPath) {
        Transform aObject = FindPath(iPath);
        return (aObject != null) && Press(aObject.gameObject);
    }

    /// <summary>
    /// The back key: goes to the top booted menu (OnEscape, by default OnBack), unless escape is
    /// off for it, it is still booting, closing or disabled, or EZ GUI input is blocked. True when
    /// the menu handled it. Pressing the Escape key does the same.
    /// </summary>
    public bool Escape() {
        if (UIManager.instance.blockInput) {
            return false;
        }
        STEZ_Menu aTop = null;
        List<STEZ_Menu> aBooted = GetBootedMenus();
        for (int i = aBooted.Count - 1; i >= 0 && aTop == null; --i) {
            if (aBooted[i] != null && aBooted[i].IsBoot()) {
                aTop = aBooted[i];
            }
        }
        return (aTop != null) && aTop.ReceiveEscape();
    }

    // ----- Framework side

    /// <summary>
    /// Records a menu that has just booted as the top one (also for menus booted directly).
    /// </summary>
    internal void OnMenuBoot(STEZ_Menu iMenu) {
        if (!mMenus.ContainsKey(iMenu.name) || mMenus[iMenu.name] == null) {
            mMenus[iMenu.name] = iMenu;
        }
        mBooted.Remove(iMenu);
        mBooted.Add(iMenu);
    }

    internal void OnMenuClose(STEZ_Menu iMenu) {
        mBooted.Remove(iMenu);
    }

    /// <summary>
    /// UI units (base resolution pixels) per screen pixel: the base area fits inside the screen.
    /// </summary>
    internal float GetUnitsPerPixel() {
        Vector2 aBased = GetParameters().BasedResolution;
        float aWidth = Mathf.Max(Screen.width, 1);
        float aHeight = Mathf.Max(Screen.height, 1);
        return Mathf.Max(aBased.x / aWidth, aBased.y / aHeight);
    }

    /// <summary>
    /// A screen position as a world position on the UI plane; plain pixels from the screen
    /// centre when there is no UI manager.
    /// </summary>
    internal static Vector3 ScreenToWorld(Vector2 iScreenPosition) {
        ST_UIManager aManager = GetInstance();
        if (aManager == null) {
            return new Vector3(iScreenPosition.x - Screen.width * 0.5f, iScreenPosition.y - Screen.height * 0.5f, 0.0f);
        }
        return aManager.transform.TransformPoint(aManager.ConvertPositionByAspect(iScreenPosition));
    }

    /// <summary>
    /// Screen pixels as UI units (1 when there is no UI manager).
    /// </summary>
    internal static float GetScreenScale() {
        ST_UIManager aManager = GetInstance();
        return (aManager != null) ? aManager.GetUnitsPerPixel() : 1.0f;
    }

    protected override void Initialize() {
        mMenus = new Dictionary<string, STEZ_Menu>();
        mBooted = new List<STEZ_Menu>();
        mIsUpdatingAll = false;
        for (int i = 0; i < 32; ++i) {
            Physics.IgnoreLayerCollision(LAYER, i);
        }

        GameObject aCamera = new GameObject("UICamera");
        aCamera.transform.parent = transform;
        aCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -CAMERA_DISTANCE);
        aCamera.transform.localRotation = Quaternion.identity;
        SetLayer(transform);
        mCamera = aCamera.AddComponent<Camera>();
        mCamera.orthographic = true;
        mCamera.nearClipPlane = 0.3f;
        mCamera.farClipPlane = CAMERA_DISTANCE * 2.0f;
        UpdateCamera();
    }

    private void Update() {
        UpdateCamera();
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Escape();
        }
        // A touch that begins on a button's collider presses it, as EZ GUI's input does.
        for (int i = 0; i < Input.touchCount; ++i) {
            Touch aTouch = Input.GetTouch(i);
            RaycastHit aHit;
            if (aTouch.phase == TouchPhase.Began
             && Physics.Raycast(mCamera.ScreenPointToRay(aTouch.position), out aHit, CAMERA_DISTANCE * 2.0f, 1 << LAYER)) {
                Press(aHit.collider.gameObject);
            }
        }
    }

    private static void SetLayer(Transform iObject) {
        iObject.gameObject.layer = LAYER;
        foreach (Transform aChild in iObject) {
            SetLayer(aChild);
        }
    }

    private void UpdateCamera() {
        if (mCamera != null) {
            mCamera.orthographicSize = Screen.height * GetUnitsPerPixel() * 0.5f;
        }
    }

    private bool BootMenu(string iName, GameObject iResumeObject, STEZ_Menu iReturnMenu) {
        STEZ_Menu aMenu = GetMenu<STEZ_Menu>(iName, true);
        if (aMenu == null || aMenu.IsBoot()) {
            return false;
        }
        aMenu.SetReturnMenu(iReturnMenu);
        aMenu.Boot(iResumeObject);
        return true;
    }

    private bool BootDialog(string iName, GameObject iCaller, string iMessage, bool iIsYesNo) {
        STEZ_Dialog aDialog = GetMenu<STEZ_Dialog>(iName, true);
        if (aDialog == null || aDialog.IsBoot()) {
            return false;
        }
        aDialog.SetUp(iMessage, iIsYesNo);
        // A caller that is a menu takes no press while the dialog is open.
        return BootMenu(iName, iCaller, (iCaller != null) ? iCaller.GetComponent<STEZ_Menu>() : null);
    }

    private bool IsBootMenu(string iName) {
        STEZ_Menu aMenu = FindMenu(iName);
        return aMenu != null && aMenu.IsBoot();
    }

    private IEnumerator TerminateAndWaitProcess(string iName) {
        STEZ_Menu aMenu = FindMenu(iName);
        if (aMenu == null || !aMenu.IsBoot()) {
            yield break;
        }
        if (!aMenu.IsTerminate()) {
            aMenu.Terminate();
        }
        while (aMenu != null && aMenu.IsBoot()) {
            yield return null;
        }
    }

    private IEnumerator ShowLoadingProcess() {
        STEZ_Loading aLoading = GetMenu<STEZ_Loading>(NAME_LOADING, true);
        if (aLoading == null) {
            yield break;
        }
        // A loading screen still going away is let go first.
        while (aLoading != null && aLoading.IsTerminate()) {
            yield return null;
        }
        if (aLoading == null) {
            yield break;
        }
        if (!aLoading.IsBoot()) {
            BootMenu(NAME_LOADING);
        }
        while (aLoading != null && aLoading.IsBoot() && !aLoading.IsBootFinish()) {
            yield return null;
        }
    }

    private STEZ_Menu FindMenu(string iName) {
        if (string.IsNullOrEmpty(iName)) {
            return null;
        }
        STEZ_Menu aMenu;
        if (!mMenus.TryGetValue(iName, out aMenu)) {
            return null;
        }
        if (aMenu == null) {
            // Destroyed by someone else.
            mMenus.Remove(iName);
            return null;
        }
        return aMenu;
    }

    private STEZ_Menu CreateMenu(string iName) {
        GameObject aResource = LoadView(FOLDER + iName);
        if (aResource == null) {
            return null;
        }
        if (aResource.GetComponent<STEZ_Menu>() == null) {
            Debug.LogWarning("ST_UIManager: " + FOLDER + iName + " is no menu.");
            return null;
        }
        Transform aObject = ST_Unity.Instantiate(aResource.transform, transform);
        aObject.name = iName;
        SetLayer(aObject);
        // Awake runs on every part before the menu is hidden until its boot.
        aObject.gameObject.SetActive(true);
        aObject.gameObject.SetActive(false);
        STEZ_Menu aMenu = aObject.GetComponent<STEZ_Menu>();
        mMenus[iName] = aMenu;
        return aMenu;
    }

    private GameObject LoadView(string iPath) {
        ST_Resources aResources = ST_Singleton<ST_Resources>.GetInstance();
        GameObject aView = (aResources != null) ? aResources.Get<GameObject>(iPath) : Resources.Load<GameObject>(iPath);
        if (aView == null) {
            Debug.LogWarning("ST_UIManager: nothing at " + iPath + ".");
        }
        return aView;
    }

    /// <summary>
    /// "&lt;iPath&gt;_&lt;Language&gt;" when that view exists, else iPath.
    /// </summary>
    private string GetLocalizedPath(string iPath) {
        ST_Localize aLocalize = ST_Singleton<ST_Localize>.GetInstance();
        if (aLocalize == null) {
            return iPath;
        }
        string aPath = iPath + "_" + aLocalize.GetLanguage();
        return (Resources.Load<TextAsset>(aPath) != null) ? aPath : iPath;
    }

    private List<STEZ_Menu> GetBootedMenus() {
        mBooted.RemoveAll(iMenu => iMenu == null);
        return new List<STEZ_Menu>(mBooted);
    }

    private static Parameters GetParameters() {
        ST_Core aCore = ST_Singleton<ST_Core>.GetInstance();
        return (aCore != null && aCore.UIManagerParameters != null) ? aCore.UIManagerParameters : new Parameters();
    }

    private static string GetCommonDialogName() {
        return GetParameters().Name_CommonDialog;
    }

    /// <summary>
    /// The nearest button at or above iObject, not looking past a controller.
    /// </summary>
    private static STEZ_ButtonAction FindButton(Transform iObject) {
        for (Transform aTransform = iObject; aTransform != null; aTransform = aTransform.parent) {
            STEZ_ButtonAction aButton = aTransform.GetComponent<STEZ_ButtonAction>();
            if (aButton != null) {
                return aButton;
            }
            if (aTransform.GetComponent(typeof(STEZ_IController)) != null) {
                return null;
            }
        }
        return null;
    }

    private Transform FindPath(string iPath) {
        if (string.IsNullOrEmpty(iPath)) {
            return null;
        }
        Transform aObject = transform;
        foreach (string aPart in iPath.Trim('/').Split('/')) {
            aObject = FindChild(aObject, aPart);
            if (aObject == null) {
                // Not under the UI root: any active object at that path.
                GameObject aFound = GameObject.Find(iPath);
                return (aFound != null) ? aFound.transform : null;
            }
        }
        return aObject;
    }

    private static Transform FindChild(Transform iParent, string iPart) {
        string aName = iPart;
        int aIndex = -1;
        int aOpen = iPart.LastIndexOf('[');
        if (aOpen > 0 && iPart.EndsWith("]") && int.TryParse(iPart.Substring(aOpen + 1, iPart.Length - aOpen - 2), out aIndex)) {
            aName = iPart.Substring(0, aOpen);
        } else {
            aIndex = -1;
        }
        Transform aFirst = null;
        int aCount = 0;
        foreach (Transform aChild in iParent) {
            if (aChild.name != aName) {
                continue;
            }
            if (aIndex >= 0) {
                if (aCount++ == aIndex) {
                    return aChild;
                }
                continue;
            }
            if (aChild.gameObject.activeInHierarchy) {
                return aChild;
            }
            if (aFirst == null) {
                aFirst = aChild;
            }
        }
        return aFirst;
    }
}
