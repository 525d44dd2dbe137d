using UnityEngine;

/// <summary>
/// What a button does when pressed: it reports itself to the nearest STEZ_IController above it,
/// through the STEZ_ButtonGroups on the way (each records its pressed child and reports itself).
/// The controller is found when the button wakes, on SetUp, and again when it is moved under
/// another parent. It can carry one parameter object for the controller to read.
/// </summary>
public class STEZ_ButtonAction : MonoBehaviour {
    private STEZ_IController mController;
    private STEZ_ButtonGroup mGroup;
    private Transform mBoundParent;
    private object mParameter;
    private int mPressedFrame = -1;

    /// <summary>
    /// Binds the button to the controller and group above it now; for buttons placed after they
    /// were made (list rows, icons).
    /// </summary>
    public void SetUp() {
        Bind();
    }

    /// <summary>
    /// Whether a press went through this button in the current frame.
    /// </summary>
    public bool IsSelected() {
        return mPressedFrame == Time.frameCount;
    }

    public bool IsParameter<T>() {
        return mParameter is T;
    }

    /// <summary>
    /// The parameter as T; the default (null) when there is none of that type.
    /// </summary>
    public T GetParameter<T>() {
        return (mParameter is T) ? (T)mParameter : default(T);
    }

    public void SetParameter<T>(T iParameter) {
        mParameter = iParameter;
    }

    protected virtual void Awake() {
        mParameter = null;
        Bind();
    }

    /// <summary>
    /// Follows a move under another parent.
    /// </summary>
    protected virtual void Update() {
        if (transform.parent != mBoundParent) {
            Bind();
        }
    }

    /// <summary>
    /// Delivers a press of this button. False when this button or a group it goes through is
    /// switched off (STEZ_Button), when it reaches no controller, or when the controller's menu
    /// does not take input now; otherwise what the controller returns.
    /// </summary>
    internal bool Press() {
        STEZ_ButtonAction aButton = this;
        if (!aButton.IsPressable()) {
            return false;
        }
        STEZ_ButtonGroup aSelf = this as STEZ_ButtonGroup;
        if (aSelf != null) {
            // A group pressed on itself is its own caller.
            aSelf.SetCaller(this);
        }
        while (aButton.mGroup != null) {
            STEZ_ButtonGroup aGroup = aButton.mGroup;
            if (!aGroup.IsPressable()) {
                return false;
            }
            aGroup.SetCaller(aButton);
            aButton = aGroup;
        }
        STEZ_IController aController = aButton.mController;
        Component aComponent = aController as Component;
        if (aController == null || aComponent == null) {
            return false;
        }
        if (!STEZ_Menu.IsInputReadyAt(aComponent.transform)) {
            return false;
        }
        for (STEZ_ButtonAction aPressed = this; aPressed != null; aPressed = aPressed.mGroup) {
            aPressed.mPressedFrame = Time.frameCount;
        }
        return aController.OnButtonPressed(aButton);
    }

    /// <summary>
    /// Active, and not switched off by a STEZ_Button on it.
    /// </summary>
    private bool IsPressable() {
        if (!gameObject.activeInHierarchy) {
            return false;
        }
        STEZ_Button aButton = GetComponent<STEZ_Button>();
        return aButton == null || aButton.IsEnable();
    }

    /// <summary>
    /// Finds the nearest group and the nearest controller above (the group's own binding carries
    /// the press further up).
    /// </summary>
    private void Bind() {
        mBoundParent = transform.parent;
        mGroup = null;
        mController = null;
        for (Transform aTransform = transform.parent; aTransform != null; aTransform = aTransform.parent) {
            STEZ_IController aController = aTransform.GetComponent(typeof(STEZ_IController)) as STEZ_IController;
            if (aController != null) {
                mController = aController;
                return;
            }
            if (mGroup == null) {
                mGroup = aTransform.GetComponent<STEZ_ButtonGroup>();
            }
        }
    }
}
