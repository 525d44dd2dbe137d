/*
 * Refreshes the player's social state. It registers Facebook friends, recounts cleared stages,
 * uploads the last stage ID, reads it back, and stores the server's invite count on the player.
 */
using UnityEngine;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class Update : SocialAPI {
public Update() : this(null) {
}
public Update(ST_Event<SocialAPI> iCallback) : base("SocialAPI.Update", iCallback) {
}
protected override IEnumerator Process() {
// A cancel from the friend step is not checked here. Only the connected state decides whether to
// continue.
yield return SubProcess(UpdateFacebookFriends(true));
SocialManager lSocial = ST_Singleton<SocialManager>.GetInstance();
if (!lSocial.IsConnected()) {
Cancel();
yield break;
}
Stages lStages = ST_Singleton<Stages>.GetInstance();
lStages.UpdateClearAndStarCount();
ServerData lMyServer = new ServerData();
lMyServer.SetUserID(lSocial.GetUserID());
lMyServer.SetStageID(lStages.GetLast().ID);
lMyServer.Upload();
while (lMyServer.IsUploading()) {
yield return null;
}
lMyServer.Update();
while (lMyServer.IsUpdating()) {
yield return null;
}
Player lMyself = Player.GetMyself();
lMyself.SetInviteCount(lMyServer.GetInvited());
}
}
}
