/*
 * Logs in to Facebook, loads the player's profile, binds it to a server user ID, registers
 * friends, and deletes pending friend invites. The social layer is marked connected only after all
 * of these steps succeed. The connected flag and the stored Facebook user are cleared first, so
 * any early exit leaves the player disconnected. The user ID is saved before the friend step, so
 * it persists even if later steps cancel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class FacebookLogin : SocialAPI {
public FacebookLogin() : this(null) {
}
public FacebookLogin(ST_Event<SocialAPI> iCallback) : base("SocialAPI.FacebookLogin", iCallback) {
SetShowConnecting(false);
}
protected override IEnumerator Process() {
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
lSocial.SetConnected(false);
lFacebook.SetMyself(null);
FacebookAPIs.Login lLogin = new FacebookAPIs.Login(lFacebook.Permissions);
lFacebook.Request(lLogin);
while (!lLogin.IsDone()) {
yield return null;
}
if (lLogin.IsError()) {
SetError(true);
Cancel();
yield break;
}
// A finished login without a logged-in session cancels without setting the error flag.
if (!lLogin.IsLoggedIn()) {
Cancel();
yield break;
}
FacebookAPIs.GetUser lGetUser = new FacebookAPIs.GetUser();
lFacebook.Request(lGetUser);
while (!lGetUser.IsDone()) {
yield return null;
}
if (lGetUser.IsError()) {
SetError(true);
Cancel();
yield break;
}
FacebookUser lMyself = lGetUser.GetFacebookUser();
lFacebook.SetMyself(lMyself);
ServerAPIs.Bind lBind = new ServerAPIs.Bind(SocialPlatform.FACEBOOK.ToString(), lMyself.GetID(), lMyself.GetFirstName(), lSocial.GetUserID());
lServer.Request(lBind);
while (!lBind.IsDone()) {
yield return null;
}
if (lBind.IsError() || lBind.GetStatus() != 200) {
SetError(true);
Cancel();
yield break;
}
int lUserID = lBind.GetUserID();
// A zero user ID from the bind cancels without setting the error flag.
if (lUserID == 0) {
Cancel();
yield break;
}
lSocial.SetUserID(lUserID);
ST_Singleton<ST_GameData>.GetInstance().Save("Social");
yield return SubProcess(UpdateFacebookFriends(false));
// The friend routine cancels this same request on failure, so its result is checked here.
if (IsCancel()) {
yield break;
}
FacebookAPIs.GetRequests<Request> lGetRequests = new FacebookAPIs.GetRequests<Request>();
lFacebook.Request(lGetRequests);
while (!lGetRequests.IsDone()) {
yield return null;
}
if (lGetRequests.IsError()) {
SetError(true);
Cancel();
yield break;
}
foreach (Request lRequest in lGetRequests.GetFacebookRequests()) {
if (lRequest.GetKind() != RequestKind.FRIEND_INVITE) {
continue;
}
FacebookAPIs.DeleteRequest lDeleteRequest = new FacebookAPIs.DeleteRequest(lRequest.GetID());
lFacebook.Request(lDeleteRequest);
while (!lDeleteRequest.IsDone()) {
yield return null;
}
}
lSocial.SetConnected(true);
ST_Singleton<ST_GameData>.GetInstance().Save("Social");
}
}
}
