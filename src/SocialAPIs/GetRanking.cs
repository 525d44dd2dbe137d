/*
 * Fetches the server ranking for one stage and level, records the player's own rank and the total
 * entry count, and fills up to Game.RANKING_MAX top entries with Facebook IDs. The player's own
 * entry takes the ID of the logged-in Facebook user. Other top entries without an ID look it up
 * from their server bindings.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class GetRanking : SocialAPI {
private int mStage;
private int mLevel;
private int mRank;
private int mTotal;
private HighScoreUser[] mUsers;
public GetRanking(int iStage, int iLevel) : this(iStage, iLevel, null) {
}
public GetRanking(int iStage, int iLevel, ST_Event<SocialAPI> iCallback) : base("SocialAPI.GetRanking", iCallback) {
mStage = iStage;
mLevel = iLevel;
mRank = 0;
mTotal = 0;
// Slots beyond the number of returned entries stay null.
mUsers = new HighScoreUser[Game.RANKING_MAX];
}
public int GetStage() {
return mStage;
}
public int GetLevel() {
return mLevel;
}
public int GetRank() {
return mRank;
}
public int GetTotal() {
return mTotal;
}
public HighScoreUser[] GetUsers() {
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
int lUserID = lSocial.GetUserID();
ServerAPIs.GetRanking lGetRanking = new ServerAPIs.GetRanking(lUserID, mStage, mLevel);
lServer.Request(lGetRanking);
while (!lGetRanking.IsDone()) {
yield return null;
}
if (lGetRanking.IsError() || lGetRanking.GetStatus() != 200) {
Cancel();
yield break;
}
string lPlatform = SocialPlatform.FACEBOOK.ToString();
HighScoreUser[] lUsers = lGetRanking.GetUsers();
mTotal = lUsers.Length;
for (int i = 0; i < mTotal; ++i) {
HighScoreUser lUser = lUsers[i];
if (lUser.UserID == lUserID) {
mRank = lUser.Rank;
if (lFacebook.GetMyself() != null) {
lUser.FacebookID = lFacebook.GetMyself().GetID();
}
}
// Entries past RANKING_MAX are only scanned for the player's rank, and the loop stops once a rank
// above 0 is known. Example: if RANKING_MAX were 10 and the player sat at index 14, indices 0 to 9
// are filled, 10 to 14 are scanned, and the loop breaks at 14. If the player's rank is 0 or the
// player is missing, every entry is scanned.
if (i < Game.RANKING_MAX) {
if (lUser.FacebookID == null) {
ServerAPIs.ListBounds lListBounds = new ServerAPIs.ListBounds(lUser.UserID);
lServer.Request(lListBounds);
while (!lListBounds.IsDone()) {
yield return null;
}
if (!lListBounds.IsError() && lListBounds.GetStatus() == 200) {
foreach (ServerAPIs.ListBounds.Bound lBound in lListBounds.GetBounds()) {
if (lBound.Platform == lPlatform) {
lUser.FacebookID = lBound.UserID;
break;
}
}
}
}
mUsers[i] = lUser;
}
else {
if (mRank > 0) {
break;
}
}
}
}
}
}
