/*
 * Keeps one user's stage ID on the server by encoding it as a JSON parameter string, then UTF-8
 * bytes, then Base64, and decoding it back the same way. Upload and Update each start one request
 * through the ServerManager singleton and hold it in a field. The matching callback clears that
 * field, so IsUploading and IsUpdating report whether a request is pending. Only one request of
 * either kind can be pending at a time.
 */
using UnityEngine;
using System;
using PlatformDependant;

public class ServerData {
private const string KEY_STAGE_ID = "StageID";
private ServerAPIs.Save mSave;
private ServerAPIs.Load mLoad;
private int mUserID;
private int mStageID;
private int mInvited;
public ServerData() {
mSave = null;
mLoad = null;
mUserID = 0;
mStageID = 0;
mInvited = 0;
}
public bool IsUploading() {
return mSave != null;
}
public bool IsUpdating() {
return mLoad != null;
}
public void SetUserID(int iID) {
mUserID = iID;
}
public int GetUserID() {
return mUserID;
}
public void SetStageID(int iID) {
mStageID = iID;
}
public int GetStageID() {
return mStageID;
}
public int GetInvited() {
return mInvited;
}
/// <summary>
/// Returns false without sending while either request is pending, and true once the save has been
/// queued.
/// </summary>
public bool Upload() {
if (IsUploading()) {
return false;
}
if (IsUpdating()) {
return false;
}
ST_JSONParameters lParameters = new ST_JSONParameters();
lParameters.Clear();
lParameters.AddInt(KEY_STAGE_ID, mStageID);
string lString = lParameters.GetParameters();
ST_Debug.Log("Serialize String = " + lString);
byte[] lBinary = System.Text.Encoding.UTF8.GetBytes(lString);
string lData = System.Convert.ToBase64String(lBinary);
mSave = new ServerAPIs.Save(mUserID, lData, new ST_Event<ServerAPI>(OnUpload));
ST_Singleton<ServerManager>.GetInstance().Request(mSave);
return true;
}
public bool Update() {
if (IsUploading()) {
return false;
}
if (IsUpdating()) {
return false;
}
mLoad = new ServerAPIs.Load(mUserID, new ST_Event<ServerAPI>(OnUpdate));
ST_Singleton<ServerManager>.GetInstance().Request(mLoad);
return true;
}
private void OnUpload(ServerAPI iAPI) {
// Callbacks from any request other than the current one are ignored.
if (iAPI != mSave) {
return;
}
mSave = null;
}
private void OnUpdate(ServerAPI iAPI) {
if (iAPI != mLoad) {
return;
}
if (!iAPI.IsCancel() && !iAPI.IsError()) {
mInvited = mLoad.GetInvited();
string lData = mLoad.GetData();
// An empty or missing payload means nothing was saved yet, so the stage ID is left as it was.
if (!string.IsNullOrEmpty(lData)) {
byte[] lBinary = System.Convert.FromBase64String(lData);
string lString = System.Text.Encoding.UTF8.GetString(lBinary);
ST_JSONParameters lParameters = new ST_JSONParameters(lString);
mStageID = lParameters.GetInt(KEY_STAGE_ID);
}
}
// Cleared even after a cancel or error, so a failed load still ends IsUpdating and leaves the old
// stage ID in place.
mLoad = null;
}
}
