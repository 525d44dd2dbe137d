using UnityEngine;

/// <summary>
/// A two-finger pinch as a number: while enabled, its menu takes input and two fingers are down,
/// the scale changes by as much as the distance between them does (in UI units, times
/// Sensitivity), kept between the minimum and the maximum.
/// </summary>
public class STEZ_PinchScale : MonoBehaviour {
    public float Sensitivity = 1.0f;
    private bool mIsEnabled = true;
    private float mScale = 1.0f;
    private float mScaleMin = 0.0f;
    private float mScaleMax = 1.0f;
    private int mFingerA = -1;
    private int mFingerB = -1;
    private float mDistance;

    /// <summary>
    /// Turning it off drops a pinch in progress.
    /// </summary>
    public void SetEnabled(bool iIs) {
        mIsEnabled = iIs;
        if (!mIsEnabled) {
            mFingerA = -1;
            mFingerB = -1;
        }
    }

    public void SetScaleMin(float iScale) {
        mScaleMin = iScale;
        mScale = Mathf.Max(mScale, mScaleMin);
    }

    public void SetScaleMax(float iScale) {
        mScaleMax = iScale;
        mScale = Mathf.Min(mScale, mScaleMax);
    }

    public void SetScale(float iScale) {
        mScale = Mathf.Clamp(iScale, mScaleMin, mScaleMax);
    }

    public float GetScale() {
        return mScale;
    }

    public float GetScaleMin() {
        return mScaleMin;
    }

    public float GetScaleMax() {
        return mScaleMax;
    }

    private void Update() {
        ST_InputManager aInput = ST_Singleton<ST_InputManager>.GetInstance();
        // As with a scroll list, no touch is taken while the menu takes no input.
        if (!mIsEnabled || aInput == null || aInput.GetTouchCount() < 2 || !STEZ_Menu.IsInputReadyAt(transform)) {
            mFingerA = -1;
            mFingerB = -1;
            return;
        }
        ST_InputManager.Touch aTouchA = ST_InputManager.Touch.DEFAULT;
        ST_InputManager.Touch aTouchB = ST_InputManager.Touch.DEFAULT;
        aInput.GetTouch(ref aTouchA, 0);
        aInput.GetTouch(ref aTouchB, 1);
        float aDistance = (aTouchA.Position - aTouchB.Position).magnitude * ST_UIManager.GetScreenScale();
        // A new pair of fingers starts a new pinch from where the scale is.
        if (aTouchA.FingerID == mFingerA && aTouchB.FingerID == mFingerB) {
            SetScale(mScale + (aDistance - mDistance) * Sensitivity);
        }
        mFingerA = aTouchA.FingerID;
        mFingerB = aTouchB.FingerID;
        mDistance = aDistance;
    }
}
