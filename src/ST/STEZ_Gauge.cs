using UnityEngine;

/// <summary>
/// A bar filled from its left end (its pivot) by scaling along x; full at value 1, where it is
/// Length long at the scale it had on SetUp. Set up on its first frame if nobody did earlier; a
/// value set before that is applied then. SetUp tints its UIButton with GaugeColor.
/// </summary>
public class STEZ_Gauge : MonoBehaviour {
    public Color GaugeColor = Color.white;
    /// <summary>
    /// Full length in local units.
    /// </summary>
    public float Length = 100.0f;
    private bool mIsSetUp;
    private Vector3 mScale;
    private Vector3 mPosition;
    private float mValue = 1.0f;

    /// <summary>
    /// Takes the current pose as the full bar. Only the first call counts.
    /// </summary>
    public void SetUp() {
        if (mIsSetUp) {
            return;
        }
        mScale = transform.localScale;
        mPosition = transform.localPosition;
        UIButton aSprite = GetComponent<UIButton>();
        if (aSprite != null) {
            aSprite.SetColor(GaugeColor);
        }
        mIsSetUp = true;
        Apply();
    }

    public bool IsSetUp() {
        return mIsSetUp;
    }

    /// <summary>
    /// Fills the bar to iValue (0..1).
    /// </summary>
    public void SetValue(float iValue) {
        mValue = Mathf.Clamp01(iValue);
        Apply();
    }

    /// <summary>
    /// Where the fill ends at iRate (0..1), as a local position beside the gauge (in its parent).
    /// </summary>
    public Vector3 GetEnd(float iRate) {
        Vector3 aPosition = mIsSetUp ? mPosition : transform.localPosition;
        Vector3 aScale = mIsSetUp ? mScale : transform.localScale;
        return aPosition + transform.localRotation * new Vector3(Length * aScale.x * iRate, 0.0f, 0.0f);
    }

    private void Start() {
        SetUp();
    }

    private void Apply() {
        if (!mIsSetUp) {
            return;
        }
        Vector3 aScale = mScale;
        aScale.x = mScale.x * mValue;
        transform.localScale = aScale;
    }
}
