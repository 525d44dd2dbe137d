/*
 * Hands each message straight to Unity's Debug.Log, adding no formatting.
 */
using UnityEngine;

public static class ST_Debug {
    public static void Log(string iMessage) {
        Debug.Log(iMessage);
    }
}
