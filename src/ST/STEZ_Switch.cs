using UnityEngine;

/// <summary>
/// An on/off display: SetValue shows its child "On" or its child "Off". Pressing it is left to a
/// STEZ_ButtonAction on the same object; the controller decides the new value.
/// </summary>
public class STEZ_Switch : MonoBehaviour {
    private const string NAME_ON = "On";
    private const string NAME_OFF = "Off";

    public void SetValue(bool iValue) {
        Show(NAME_ON, iValue);
        Show(NAME_OFF, !iValue);
    }

    private void Show(string iName, bool iIs) {
        Transform aChild = transform.Find(iName);
        if (aChild != null) {
            aChild.gameObject.SetActive(iIs);
        }
    }
}
