using UnityEngine;

/// <summary>
/// The loading screen that ST_UIManager.ShowLoading brings in while scenes change. It lays
/// itself out when it comes in, keeps its indicator animation running, and swallows the back key.
/// </summary>
public class STEZ_Loading : STEZ_Menu {
    /// <summary>
    /// Restarts the indicator: the first Animation under the screen plays again if it has stopped.
    /// </summary>
    public override void UpdateStatus() {
        Animation aAnimation = GetComponentInChildren<Animation>();
        if (aAnimation != null && !aAnimation.isPlaying) {
            aAnimation.Play();
        }
    }

    protected override void BringIn(GameObject iResumeObject) {
        base.BringIn(iResumeObject);
        UpdateStatus();
    }

    /// <summary>
    /// Nothing goes back from a loading screen.
    /// </summary>
    protected override void OnBack() {}

    protected override bool OnEscape() {
        return true;
    }
}
