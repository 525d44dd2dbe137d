/*
 * Static object helpers. Instantiate copies an object under a parent while keeping the original's
 * local position, rotation and scale; ST_UIManager builds its views and menus with it. The Destroy
 * helpers take the variable by ref so the caller's reference is cleared, and GetLayerMask builds a
 * bit mask from enum layer numbers.
 */
using System;
using UnityEngine;

/// <summary>
/// Object helpers shared by the game.
/// </summary>
public static class ST_Unity {
    /// <summary>
    /// Instantiates under the parent, keeping the original's local pose.
    /// </summary>
    public static T Instantiate<T>(T iOriginal, Transform iParent) where T : UnityEngine.Object {
        T aObject = (T)UnityEngine.Object.Instantiate(iOriginal);
        Transform aOriginal = GetTransform(iOriginal);
        Transform aTransform = GetTransform(aObject);
        // Setting parent keeps the world pose, so the local pose is copied from the original after
        // reparenting.
        aTransform.parent = iParent;
        aTransform.localPosition = aOriginal.localPosition;
        aTransform.localRotation = aOriginal.localRotation;
        aTransform.localScale = aOriginal.localScale;
        return aObject;
    }

    public static void DestroyGameObject<T>(ref T iObject) where T : Component {
        if (iObject != null) {
            UnityEngine.Object.Destroy(iObject.gameObject);
        }
        // Cleared even when already null.
        iObject = null;
    }

    public static void Destroy<T>(ref T iObject) where T : UnityEngine.Object {
        if (iObject != null) {
            UnityEngine.Object.Destroy(iObject);
        }
        iObject = null;
    }

    public static void DestroyChildren(Transform iParent) {
        foreach (Transform aChild in iParent) {
            UnityEngine.Object.Destroy(aChild.gameObject);
        }
    }

    public static LayerMask GetLayerMask(params Enum[] iLayers) {
        LayerMask aMask = new LayerMask();
        foreach (Enum aLayer in iLayers) {
            // Each enum value is a layer number: layers 5 and 8 give 32 | 256 = 288.
            aMask.value |= 1 << Convert.ToInt32(aLayer);
        }
        return aMask;
    }

    private static Transform GetTransform(UnityEngine.Object iObject) {
        GameObject aObject = iObject as GameObject;
        // Works only for a GameObject or a Component; any other object fails the cast.
        return (aObject != null) ? aObject.transform : ((Component)iObject).transform;
    }
}
