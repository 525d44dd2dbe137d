/*
 * Base class for social requests that SocialManager runs as coroutines. It records whether a
 * connecting indicator should show and provides a shared routine that pushes the Facebook friend
 * list to the server.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

[System.Serializable]
public abstract class SocialAPI : AsyncAPI<SocialManager> {
private bool mIsShowConnecting;
public SocialAPI(string iName) : this(iName, null) {
}
/// <summary>
/// The indicator is shown by default, and subclasses turn it off with SetShowConnecting.
/// </summary>
public SocialAPI(string iName, ST_Event<SocialAPI> iCallback) : base(iName, Connect<SocialAPI>(iCallback)) {
mIsShowConnecting = true;
}
public void SetShowConnecting(bool iIs) {
mIsShowConnecting = iIs;
}
public bool IsShowConnecting() {
return mIsShowConnecting;
}
/// <summary>
/// Runs a nested routine on the manager, so Process can wait for it with yield return.
/// </summary>
protected YieldInstruction SubProcess(IEnumerator iSubProcess) {
return GetManager().StartCoroutine(iSubProcess);
}
/// <summary>
/// Fetches the player's Facebook friends and registers their IDs on the server under the social
/// user ID. Every failure cancels this request, and only errors or a non-200 status also set the
/// error flag. When iIsConnectCheck is true, it first cancels if the player is not connected.
/// </summary>
protected IEnumerator UpdateFacebookFriends(bool iIsConnectCheck) {
FacebookManager lFacebook = ST_Singleton<FacebookManager>.GetInstance();
if (lFacebook == null) {
Cancel();
yield break;
}
ServerManager lServer = ST_Singleton<ServerManager>.GetInstance();
if (lServer == null) {
Cancel();
yield break;
}
SocialManager lSocial = GetManager<SocialManager>();
if (iIsConnectCheck) {
if (!lSocial.IsConnected()) {
Cancel();
yield break;
}
}
FacebookUser lMyself = lFacebook.GetMyself();
FacebookAPIs.GetFriends lGetFriends = new FacebookAPIs.GetFriends(lMyself.GetID());
lFacebook.Request(lGetFriends);
while (!lGetFriends.IsDone()) {
yield return null;
}
if (lGetFriends.IsError()) {
SetError(true);
Cancel();
yield break;
}
FacebookUser[] lFriends = lGetFriends.GetFacebookUsers();
string[] lFriendIDs = new string[lFriends.Length];
for (int i = 0; i < lFriendIDs.Length; ++i) {
lFriendIDs[i] = lFriends[i].GetID();
}
ServerAPIs.RegistFriends lRegistFriends = new ServerAPIs.RegistFriends(lSocial.GetUserID(), SocialPlatform.FACEBOOK.ToString(), lFriendIDs);
lServer.Request(lRegistFriends);
while (!lRegistFriends.IsDone()) {
yield return null;
}
if (lRegistFriends.IsError() || lRegistFriends.GetStatus() != 200) {
SetError(true);
Cancel();
yield break;
}
}
}
