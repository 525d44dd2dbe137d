/*
 * Runs social requests as the API manager, persists the social user ID and connected flag under
 * the "Social" save key, and shows a connecting indicator while a request that asks for it is
 * running. Initialize builds an anchor under the UI manager at half the based resolution, places a
 * locator offset by half ConnectingSize, and then registers for save and load.
 */
using UnityEngine;
using PlatformDependant;

public class SocialManager : APIManager<SocialManager>, ST_ISaveLoad {
private const string KEY = "Social";
private const string KEY_USER_ID = "UserID";
private const string KEY_CONNECTED = "Connected";
public string ConnectingPath;
public Vector2 ConnectingSize;
private bool mIsConnected;
private bool mIsRegistFriends;
private int mUserID;
private Transform mLocator;
private Transform mConnecting;
public SocialManager() {
}
#region  ST_ISaveLoad
/// <summary>
/// When keys are missing, the defaults are user ID 0 and disconnected.
/// </summary>
void ST_ISaveLoad.Load(ST_GameData iGameData) {
mUserID = iGameData.GetInt(SocialManager.KEY_USER_ID, 0);
mIsConnected = iGameData.GetBool(SocialManager.KEY_CONNECTED, false);
}
void ST_ISaveLoad.Save(ST_GameData iGameData) {
iGameData.SetInt(SocialManager.KEY_USER_ID, mUserID);
iGameData.SetBool(SocialManager.KEY_CONNECTED, mIsConnected);
}
void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {
}
void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {
}
#endregion
public void SetConnected(bool iIs) {
mIsConnected = iIs;
}
public bool IsConnected() {
return mIsConnected;
}
public void SetRegistFriends(bool iIs) {
mIsRegistFriends = iIs;
}
public bool IsRegistFriends() {
return mIsRegistFriends;
}
public void SetUserID(int iID) {
mUserID = iID;
}
public int GetUserID() {
return mUserID;
}
#region Manager
protected override void Initialize() {
base.Initialize();
mIsConnected = false;
mUserID = 0;
mLocator = null;
mConnecting = null;
ST_UIManager.Parameters lUIManagerParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
// Example: with a based resolution of 1280 by 720, the anchor sits at (640, -360, -510).
Vector3 lPosition = new Vector3(lUIManagerParameters.BasedResolution.x * 0.5f, -lUIManagerParameters.BasedResolution.y * 0.5f, -510.0f);
ST_UIManager lUIManager = ST_Singleton<ST_UIManager>.GetInstance();
Transform lAnchor = new GameObject("ConnectingAnchor").transform;
lAnchor.parent = lUIManager.transform;
lAnchor.localPosition = lPosition;
lAnchor.localRotation = Quaternion.identity;
lAnchor.localScale = Vector3.one;
mLocator = new GameObject("ConnectingLocator").transform;
mLocator.gameObject.AddComponent<STEZ_ResolutionAdjustment>();
mLocator.parent = lAnchor;
// Example: a ConnectingSize of 200 by 100 puts the locator at (-100, 50, 0) relative to the
// anchor.
mLocator.localPosition = new Vector3(-ConnectingSize.x * 0.5f, ConnectingSize.y * 0.5f, 0.0f);
mLocator.localRotation = Quaternion.identity;
mLocator.localScale = Vector3.one;
ST_Singleton<ST_GameData>.GetInstance().Register(SocialManager.KEY, this);
}
void Update() {
SocialAPI lSocialAPI = GetCurrent<SocialAPI>();
// The indicator is created once and kept while the current request wants it. In every other frame
// it is destroyed through the reference, so a later request creates a new one.
if (IsRunning() && lSocialAPI != null && lSocialAPI.IsShowConnecting()) {
if (mConnecting == null) {
mConnecting = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(ConnectingPath, mLocator);
}
}
else {
ST_Unity.DestroyGameObject<Transform>(ref mConnecting);
}
}
#endregion
}
