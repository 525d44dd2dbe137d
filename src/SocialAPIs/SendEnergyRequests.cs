/*
 * Sends an energy request through Facebook to the given IDs, records each recipient in
 * RequestManager, and saves that data under "RM". Input is blocked at the start of Process, and
 * Finish sets it back to false.
 */
using UnityEngine;
using System;
using System.Collections;
using PlatformDependant;

namespace SocialAPIs {
[System.Serializable]
public class SendEnergyRequests : SocialAPI {
private string[] mSendIDs;
private string[] mSentIDs;
public SendEnergyRequests() : this(null, null) {
}
public SendEnergyRequests(ST_Event<SocialAPI> iCallback) : this(null, iCallback) {
}
public SendEnergyRequests(string[] iIDs) : this(iIDs, null) {
}
public SendEnergyRequests(string[] iIDs, ST_Event<SocialAPI> iCallback) : base("SocialAPI.EnergyRequests", iCallback) {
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
FacebookAPIs.SendRequest lSendRequest = Request.MakeSendRequest(RequestKind.ENERGY_REQUEST, mSendIDs);
lFacebook.Request(lSendRequest);
while (!lSendRequest.IsDone()) {
yield return null;
}
if (lSendRequest.IsError()) {
Cancel();
yield break;
}
mSentIDs = lSendRequest.GetSentIDs();
// Unlike SendEnergy, a null recipient list does not cancel. The request completes without
// recording or saving anything.
if (mSentIDs != null) {
foreach (string lSentID in mSentIDs) {
lRequest.AddRequest(lSentID, RequestKind.ENERGY_REQUEST);
}
ST_Singleton<ST_GameData>.GetInstance().Save("RM");
}
}
override protected void Finish()
{
UIManager.instance.blockInput = false;
}
}
}
