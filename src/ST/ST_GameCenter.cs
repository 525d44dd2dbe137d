/// <summary>
/// The game service account (shown as "Google+" on the title): sign-in, sign-out and the
/// achievements screen. Sign-in reports through the static events.
/// </summary>
public class ST_GameCenter : ST_Singleton<ST_GameCenter> {
    public static event ST_Event SignInSucceededEvent;
    public static event ST_Event SignInFailedEvent;
    private bool mIsSigningIn;

    public bool IsLogin() {
        return GameService.IsSignedIn();
    }

    /// <summary>
    /// Starts a sign-in unless one is running; SignInSucceededEvent or SignInFailedEvent follows.
    /// </summary>
    public void Login() {
        if (mIsSigningIn) {
            return;
        }
        mIsSigningIn = true;
        GameService.SignIn(OnSignIn);
    }

    public void Logout() {
        GameService.SignOut();
    }

    /// <summary>
    /// Opens the achievements screen; needs a signed-in player.
    /// </summary>
    public void ShowAchievements() {
        if (IsLogin()) {
            GameService.ShowAchievements();
        }
    }

    private void OnSignIn(bool iIsSucceeded) {
        mIsSigningIn = false;
        ST_Event aEvent = iIsSucceeded ? SignInSucceededEvent : SignInFailedEvent;
        if (aEvent != null) {
            aEvent();
        }
    }
}
