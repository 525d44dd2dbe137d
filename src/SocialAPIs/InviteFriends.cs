/*
 * Opens a Facebook friend-invite request, then reports the recipients it reached to the server
 * under the player's social user ID and the Facebook platform name.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class InviteFriends : SocialAPI {
private SocialUser[] mUsers;
public InviteFriends() : this(null) {
}
public InviteFriends(ST_Event<SocialAPI> iCallback) : base("SocialAPI.InviteFriends", iCallback) {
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
ServerManager lServer = ST_Singleton<ServerManager>.GetInstance();
if (lServer == null) {
Cancel();
yield break;
}
FacebookAPIs.SendRequest lSendRequest = Request.MakeSendRequest(RequestKind.FRIEND_INVITE);
lFacebook.Request(lSendRequest);
while (!lSendRequest.IsDone()) {
yield return null;
}
if (lSendRequest.IsError()) {
Cancel();
yield break;
}
string[] lSentIDs = lSendRequest.GetSentIDs();
// When no recipient IDs come back, the request cancels without contacting the server.
if (lSentIDs == null || lSentIDs.Length == 0) {
Cancel();
yield break;
}
int lUserID = lSocial.GetUserID();
string lPlatform = SocialPlatform.FACEBOOK.ToString();
ServerAPIs.InviteFriends lInviteFriends = new ServerAPIs.InviteFriends(lUserID, lPlatform, lSentIDs);
lServer.Request(lInviteFriends);
while (!lInviteFriends.IsDone()) {
yield return null;
}
// Every failure in this routine cancels without setting the error flag.
if (lInviteFriends.IsError() || lInviteFriends.GetStatus() != 200) {
Cancel();
yield break;
}
}
}
}
