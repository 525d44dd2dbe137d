using UnityEngine;

/// <summary>
/// The touchable part of a button: its BoxCollider. A button switched off (its collider
/// disabled) takes no presses, and neither do the children that press through it.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class STEZ_Button : MonoBehaviour {
    public void SetEnable(bool iEnable) {
        Collider aCollider = GetComponent<Collider>();
        if (aCollider != null) {
            aCollider.enabled = iEnable;
        }
    }

    internal bool IsEnable() {
        Collider aCollider = GetComponent<Collider>();
        return aCollider == null || aCollider.enabled;
    }
}
