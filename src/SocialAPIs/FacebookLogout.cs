/*
 * Logs out of Facebook when connected, then clears the stored Facebook user, the connected flag
 * and the invite count, and saves the social data.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class FacebookLogout : SocialAPI {
public FacebookLogout() : this(null) {
}
public FacebookLogout(ST_Event<SocialAPI> iCallback) : base("SocialAPI.FacebookLogout", iCallback) {
}
protected override IEnumerator Process() {
SocialManager lSocial = GetManager<SocialManager>();
if (!lSocial.IsConnected()) {
Cancel();
yield break;
}
FacebookManager lFacebook = ST_Singleton<FacebookManager>.GetInstance();
if (lFacebook == null) {
Cancel();
yield break;
}
FacebookAPIs.Logout lLogout = new FacebookAPIs.Logout();
lFacebook.Request(lLogout);
while (!lLogout.IsDone()) {
yield return null;
}
// A failed logout cancels without setting the error flag and leaves the connected state unchanged.
if (lLogout.IsError()) {
Cancel();
yield break;
}
lFacebook.SetMyself(null);
lSocial.SetConnected(false);
Player.GetMyself().SetInviteCount(0);
ST_Singleton<ST_GameData>.GetInstance().Save("Social");
}
}
}
