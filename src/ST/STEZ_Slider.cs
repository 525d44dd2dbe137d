using UnityEngine;

/// <summary>
/// A 0..1 slider along its local x axis: a track of Length centred on the object, with a child
/// "Cursor" placed at the value and a STEZ_Gauge under it filled to the value. While sampling it
/// follows the finger that was on the screen when sampling started, until that finger lifts.
/// The press that starts sampling comes through the STEZ_ButtonGroup on the same object.
/// </summary>
public class STEZ_Slider : MonoBehaviour {
    private const string NAME_CURSOR = "Cursor";
    /// <summary>
    /// Track length in local units.
    /// </summary>
    public float Length = 200.0f;
    private float mValue;
    private bool mIsSampling;
    private bool mIsJump;
    private int mFingerID;
    /// <summary>
    /// Value minus the finger's track position, kept while the cursor itself is dragged.
    /// </summary>
    private float mGrabOffset;

    public void SetValue(float iValue) {
        mValue = Mathf.Clamp01(iValue);
        Apply();
    }

    public float GetValue() {
        return mValue;
    }

    /// <summary>
    /// Starts following the finger. With iIsJump the value goes to the finger at once; without
    /// (the cursor itself was grabbed) it moves by as much as the finger does.
    /// </summary>
    public void StartSampling(bool iIsJump) {
        mIsSampling = true;
        mIsJump = iIsJump;
        mFingerID = -1;
        ST_InputManager aInput = ST_Singleton<ST_InputManager>.GetInstance();
        ST_InputManager.Touch aTouch = ST_InputManager.Touch.DEFAULT;
        if (aInput != null && aInput.GetTouch(ref aTouch)) {
            mFingerID = aTouch.FingerID;
            float aRate = GetRate(aTouch.Position);
            mGrabOffset = mIsJump ? 0.0f : mValue - aRate;
            SetValue(aRate + mGrabOffset);
        }
    }

    public bool IsSampling() {
        return mIsSampling;
    }

    private void Update() {
        if (!mIsSampling) {
            return;
        }
        ST_InputManager aInput = ST_Singleton<ST_InputManager>.GetInstance();
        ST_InputManager.Touch aTouch = ST_InputManager.Touch.DEFAULT;
        // No finger (a press without a touch) or the finger gone: sampling ends.
        if (aInput == null || mFingerID < 0 || !aInput.GetTouchFromFingerID(ref aTouch, mFingerID)) {
            mIsSampling = false;
            return;
        }
        SetValue(GetRate(aTouch.Position) + mGrabOffset);
        if (aTouch.Phase == TouchPhase.Ended || aTouch.Phase == TouchPhase.Canceled) {
            mIsSampling = false;
        }
    }

    /// <summary>
    /// Where a screen position falls on the track, 0 at its left end and 1 at its right end.
    /// </summary>
    private float GetRate(Vector2 iScreenPosition) {
        if (Length <= 0.0f) {
            return mValue;
        }
        Vector3 aLocal = transform.InverseTransformPoint(ST_UIManager.ScreenToWorld(iScreenPosition));
        return aLocal.x / Length + 0.5f;
    }

    private void Apply() {
        Transform aCursor = transform.Find(NAME_CURSOR);
        if (aCursor == null) {
            foreach (Transform aChild in GetComponentsInChildren<Transform>(true)) {
                if (aChild.name == NAME_CURSOR) {
                    aCursor = aChild;
                    break;
                }
            }
        }
        if (aCursor != null) {
            Vector3 aPosition = aCursor.localPosition;
            aPosition.x = (mValue - 0.5f) * Length;
            aCursor.localPosition = aPosition;
        }
        STEZ_Gauge[] aGauges = GetComponentsInChildren<STEZ_Gauge>(true);
        if (aGauges.Length > 0) {
            aGauges[0].SetValue(mValue);
        }
    }
}
