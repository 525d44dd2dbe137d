/*
 * Shows a waiting dialog with a connecting indicator while a social login or logout request runs,
 * and reacts when the request completes. A cancelled request or any logout closes the dialog at
 * once. A completed login opens a common OK dialog with a success or failure message, and this
 * dialog closes when that one finishes.
 */
using UnityEngine;

public class Dialog_Facebook : STEZ_Dialog
{
    public Transform Locator;
    public string ConnectingPath;

    private SocialAPIs.FacebookLogin mLoginAPI = null;
    private SocialAPIs.FacebookLogout mLogoutAPI = null;
    private Transform mConnecting = null;

    public void SetUp(SocialAPIs.FacebookLogin iLoginAPI)
    {
        this.mLoginAPI = iLoginAPI;
    }

    public void SetUp(SocialAPIs.FacebookLogout iLogoutAPI)
    {
        this.mLogoutAPI = iLogoutAPI;
    }

    public override void Boot(GameObject iResumeObject)
    {
        base.Boot(iResumeObject);

        // The text key ends in In when a login request was given, and in Out otherwise.
        this.Message.Text = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Facebook_Logging" + ((this.mLoginAPI != null) ? "In" : "Out"));
        this.mConnecting = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(this.ConnectingPath, this.Locator);
    }

    protected override void OnTerminateFinish()
    {
        base.OnTerminateFinish();

        ST_Unity.DestroyGameObject(ref this.mConnecting);
    }

    protected override void Update()
    {
        base.Update();

        if(this.IsTerminate()){
            return;
        }

        if(!this.IsEnable()){
            return;
        }

        bool isCancel = false;
        bool isError  = false;

        if(this.mLoginAPI != null){
            if(!this.mLoginAPI.IsDone()){
                return;
            }

            isCancel = this.mLoginAPI.IsCancel();
            isError  = this.mLoginAPI.IsError();
        }else if(this.mLogoutAPI != null){
            if(!this.mLogoutAPI.IsDone()){
                return;
            }

            isCancel = this.mLogoutAPI.IsCancel();
            isError  = this.mLogoutAPI.IsError();
        }else{
            return;
        }

        // Only a completed, uncancelled login reaches the result message; logout errors close the
        // dialog without a message.
        if (isCancel || this.mLogoutAPI != null)
        {
            this.Terminate();
            return;
        }

        string messageKey = "Facebook_LogIn" + (isError ? "Failed" : "Finish");
        string message = ST_Singleton<ST_GameStrings>.GetInstance().GetString(messageKey);
        ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();

        // If the OK dialog cannot be opened, the requests stay set and the next frame tries again.
        // Clearing them afterwards stops Update from opening the dialog a second time.
        if(!uiManager.BootCommonDialogOK(this.gameObject, message)){
            return;
        }

        this.mLoginAPI = null;
        this.mLogoutAPI = null;
    }

    private void OnDialogFinish(STEZ_Dialog iDialog)
    {
        // Closes this dialog only when the dialog that finished carries the common dialog name.
        if((iDialog.name == ST_Singleton<ST_Core>.GetInstance().UIManagerParameters.Name_CommonDialog)){
            this.Terminate();
        }
    }
}
