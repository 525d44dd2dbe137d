// Stand-in for the Android game service (Google Play Games services: sign-in and the achievements screen) that
// ST_GameCenter talks to. Signing in succeeds at once with a local player; showing the achievements is only logged.
using System;
using UnityEngine;

/// <summary>
/// The game service's sign-in and achievements screen.
/// </summary>
public static class GameService {
    public const string LOCAL_PLAYER = "Local Player";
    private static string sPlayer;

    public static bool IsSignedIn() {
        return sPlayer != null;
    }

    /// <summary>
    /// Signs in the local player and reports success at once.
    /// </summary>
    public static void SignIn(Action<bool> iOnFinish) {
        sPlayer = LOCAL_PLAYER;
        Debug.Log("GameService: signed in " + sPlayer);
        if (iOnFinish != null) {
            iOnFinish(true);
        }
    }

    public static void SignOut() {
        if (sPlayer != null) {
            Debug.Log("GameService: signed out " + sPlayer);
        }
        sPlayer = null;
    }

    /// <summary>
    /// Would open the achievements screen over the game; logged only.
    /// </summary>
    public static void ShowAchievements() {
        Debug.Log("GameService: achievements shown to " + (sPlayer ?? "nobody"));
    }
}
