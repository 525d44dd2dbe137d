using UnityEngine;

/// <summary>
/// Keeps what is under it at the same size in screen pixels as on a screen of the base
/// resolution: the UI fits the base area into the screen, and this scales its object by the UI
/// units per screen pixel (1 on a screen of the base size).
/// </summary>
public class STEZ_ResolutionAdjustment : MonoBehaviour {
    private Vector3 mScale;

    private void Awake() {
        mScale = transform.localScale;
    }

    private void Update() {
        transform.localScale = mScale * ST_UIManager.GetScreenScale();
    }
}
