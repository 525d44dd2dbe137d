/*
 * Builds the player's friend list from the server. For each friend it loads their saved stage ID
 * through ServerData and looks up the Facebook ID bound to their server user. The requests run one
 * after another, which means two server requests per friend after the list itself.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class GetFriends : SocialAPI {
private SocialUser[] mUsers;
public GetFriends() : this(null) {
}
public GetFriends(ST_Event<SocialAPI> iCallback) : base("SocialAPI.GetFriends", iCallback) {
mUsers = null;
}
public SocialUser[] GetUsers() {
return mUsers;
}
protected override IEnumerator Process() {
SocialManager lSocial = GetManager<SocialManager>();
if (!lSocial.IsConnected()) {
Cancel();
yield break;
}
ServerManager lServer = ST_Singleton<ServerManager>.GetInstance();
if (lServer == null) {
Cancel();
yield break;
}
int lUserID = lSocial.GetUserID();
ServerAPIs.ListFriends lListFriends = new ServerAPIs.ListFriends(lUserID);
lServer.Request(lListFriends);
while (!lListFriends.IsDone()) {
yield return null;
}
// Failures here cancel without setting the error flag, and GetUsers then stays null.
if (lListFriends.IsError() || lListFriends.GetStatus() != 200) {
Cancel();
yield break;
}
ServerAPIs.ListFriends.Friend[] lFriends = lListFriends.GetFriends();
ServerData lFriendServer = new ServerData();
string lPlatform = SocialPlatform.FACEBOOK.ToString();
int lCount = lFriends.Length;
mUsers = new SocialUser[lCount];
for (int i = 0; i < lCount; ++i) {
SocialUser lUser = new SocialUser();
lUser.UserID = lFriends[i].UserID;
lUser.Name = lFriends[i].Name;
lUser.FacebookID = null;
mUsers[i] = lUser;
lFriendServer.SetUserID(lUser.UserID);
// Resetting to 0 means a friend with no saved data, or whose load fails, gets 0 rather than the
// previous friend's stage ID.
lFriendServer.SetStageID(0);
if (lFriendServer.Update()) {
while (lFriendServer.IsUpdating()) {
yield return null;
}
lUser.StageID = lFriendServer.GetStageID();
}
ServerAPIs.ListBounds lListBounds = new ServerAPIs.ListBounds(lUser.UserID);
lServer.Request(lListBounds);
while (!lListBounds.IsDone()) {
yield return null;
}
// FacebookID stays null when the lookup fails or the friend has no Facebook binding.
if (!lListBounds.IsError() && lListBounds.GetStatus() == 200) {
foreach (ServerAPIs.ListBounds.Bound lBound in lListBounds.GetBounds()) {
if (lBound.Platform == lPlatform) {
lUser.FacebookID = lBound.UserID;
break;
}
}
}
}
}
}
}
