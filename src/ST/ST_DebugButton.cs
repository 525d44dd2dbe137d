using UnityEngine;

/// <summary>
/// The controller of the debug button's view (UIs/UI_DebugButton): the button sits under the UI
/// root, away from ST_DebugManager, so its presses are handed on to the manager.
/// </summary>
public class ST_DebugButton : MonoBehaviour, STEZ_IController {
    public bool OnButtonPressed(STEZ_ButtonAction iButton) {
        ST_DebugManager aManager = ST_Singleton<ST_DebugManager>.GetInstance();
        return aManager != null && aManager.OnButtonPressed(iButton);
    }
}
