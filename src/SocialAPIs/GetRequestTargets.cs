/*
 * Picks up to FRIEND_MAX Facebook friends to receive an energy request, skipping friends already
 * recorded as having one. Friends who are also friends on the game server come first, matched
 * through their Facebook bindings. The remaining slots are filled with other Facebook friends
 * chosen at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class GetRequestTargets : SocialAPI {
private const int FRIEND_MAX = 100;
private EnergyRequest[] mUsers;
public GetRequestTargets() : this(null) {
}
public GetRequestTargets(ST_Event<SocialAPI> iCallback) : base("SocialAPI.GetRequestTargets", iCallback) {
mUsers = null;
}
public EnergyRequest[] GetUsers() {
return mUsers;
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
FacebookAPIs.GetFriends lGetFriends = new FacebookAPIs.GetFriends();
lFacebook.Request(lGetFriends);
while (!lGetFriends.IsDone()) {
yield return null;
}
// All failures in this routine cancel without setting the error flag.
if (lGetFriends.IsError()) {
Cancel();
yield break;
}
List<FacebookUser> lFacebookUsers = new List<FacebookUser>();
RequestManager lRequestManager = ST_Singleton<RequestManager>.GetInstance();
foreach (FacebookUser lFriend in lGetFriends.GetFacebookUsers()) {
if (lRequestManager.IsRequest(lFriend.GetID(), RequestKind.ENERGY_REQUEST)) {
continue;
}
lFacebookUsers.Add(lFriend);
}
// The array size is fixed before the server lookup. Each match removes one candidate, so the
// random pass always has enough friends left to fill every slot.
int lCount = Mathf.Min(lFacebookUsers.Count, FRIEND_MAX);
mUsers = new EnergyRequest[lCount];
int lRequestIndex = 0;
int lUserID = lSocial.GetUserID();
string lPlatform = SocialPlatform.FACEBOOK.ToString();
ServerAPIs.ListFriends lListFriends = new ServerAPIs.ListFriends(lUserID);
lServer.Request(lListFriends);
while (!lListFriends.IsDone()) {
yield return null;
}
if (lListFriends.IsError() || lListFriends.GetStatus() != 200) {
Cancel();
yield break;
}
foreach (ServerAPIs.ListFriends.Friend lFriend in lListFriends.GetFriends()) {
ServerAPIs.ListBounds lListBounds = new ServerAPIs.ListBounds(lFriend.UserID);
lServer.Request(lListBounds);
while (!lListBounds.IsDone()) {
yield return null;
}
if (!lListBounds.IsError() && lListBounds.GetStatus() == 200) {
foreach (ServerAPIs.ListBounds.Bound lBound in lListBounds.GetBounds()) {
if (lBound.Platform == lPlatform) {
FacebookUser lFacebookUser = null;
foreach (FacebookUser lUser in lFacebookUsers) {
if (lUser.GetID() == lBound.UserID) {
mUsers[lRequestIndex] = new EnergyRequest(lUser, true);
lFacebookUser = lUser;
lRequestIndex++;
break;
}
}
// Removing the matched friend keeps the random pass from picking them again.
if (lFacebookUser != null) {
lFacebookUsers.Remove(lFacebookUser);
}
}
// These breaks, repeated at each level, leave all nested loops once every slot is filled.
if (lRequestIndex >= lCount) {
break;
}
}
if (lRequestIndex >= lCount) {
break;
}
}
if (lRequestIndex >= lCount) {
break;
}
}
// Example: with 5 eligible Facebook friends of whom 2 match, indices 0 and 1 hold the matched
// friends, and indices 2 to 4 hold the other 3 in random order.
while (lRequestIndex < lCount) {
FacebookUser lFacebookUser = lFacebookUsers[Random.Range(0, lFacebookUsers.Count)];
mUsers[lRequestIndex] = new EnergyRequest(lFacebookUser);
lFacebookUsers.Remove(lFacebookUser);
lRequestIndex++;
}
}
}
}
