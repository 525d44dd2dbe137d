/*
 * Sends an energy present request through Facebook to the given IDs, records each recipient in
 * RequestManager, and saves that data under "RM". Input is blocked at the start of Process, and
 * Finish sets it back to false.
 */
using UnityEngine;
using System;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class SendEnergy : SocialAPI {
private string[] mSendIDs;
private string[] mSentIDs;
public SendEnergy() : this(null, null) {
}
public SendEnergy(ST_Event<SocialAPI> iCallback) : this(null, iCallback) {
}
public SendEnergy(string[] iIDs) : this(iIDs, null) {
}
/// <summary>
/// A null ID list is passed to MakeSendRequest as is.
/// </summary>
public SendEnergy(string[] iIDs, ST_Event<SocialAPI> iCallback) : base("SocialAPI.SendEnergy", iCallback) {
mSendIDs = iIDs;
mSentIDs = null;
}
protected override IEnumerator Process() {
UIManager.instance.blockInput = true;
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
RequestManager lRequest = ST_Singleton<RequestManager>.GetInstance();
if (lRequest == null) {
Cancel();
yield break;
}
FacebookAPIs.SendRequest lSendRequest = Request.MakeSendRequest(RequestKind.ENERGY_PRESENT, mSendIDs);
lFacebook.Request(lSendRequest);
while (!lSendRequest.IsDone()) {
yield return null;
}
if (lSendRequest.IsError()) {
Cancel();
yield break;
}
mSentIDs = lSendRequest.GetSentIDs();
// A null recipient list cancels. An empty list still passes through and triggers a save.
if (mSentIDs == null) {
Cancel();
yield break;
}
foreach (string lSentID in mSentIDs) {
lRequest.AddRequest(lSentID, RequestKind.ENERGY_PRESENT);
}
ST_Singleton<ST_GameData>.GetInstance().Save("RM");
}
override protected void Finish()
{
UIManager.instance.blockInput = false;
}
}
}
