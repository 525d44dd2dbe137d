/*
 * Tutorial message dialog that can also show a numbered image. It closes when a touch begins and
 * ends on the same finger, after a minimum wait that starts only once the boot animation has
 * finished.
 */
using UnityEngine;

public class Dialog_Tutorial : STEZ_Dialog
{
    public Transform ImageLocator;
    public SpriteText ImageMessage;

    private float mWaitSeconds;
    private bool mIsBootFinish;
    private float mSeconds;
    private int mFingerID;

    public void SetUp(string iMessage, int iImageID, float iWaitSeconds)
    {
        ST_Unity.DestroyChildren(this.ImageLocator);

        // With an image, the text goes in ImageMessage beside the image; otherwise it goes in the
        // plain message field. Example: ID 7 loads TutorialImages/Image_007.
        if (0 <= iImageID)
        {
            this.Message.Text = string.Empty;
            this.ImageMessage.Text = iMessage;
            string imagePath = string.Format("TutorialImages/Image_{0:000}", iImageID);
            ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(imagePath, this.ImageLocator, true);
        }else{
            this.Message.Text = iMessage;
            this.ImageMessage.Text = string.Empty;
        }

        this.mWaitSeconds = iWaitSeconds;
    }

    public override void Boot(GameObject iResumeObject)
    {
        base.Boot(iResumeObject);

        this.mIsBootFinish = false;
        this.mSeconds = 0f;
        this.mFingerID = -1;
    }

    public override bool OnButtonPressed(STEZ_ButtonAction iButton)
    {
        return base.OnButtonPressed(iButton);
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        this.mIsBootFinish = true;
        this.mSeconds = 0f;
        this.mFingerID = -1;
    }

    protected override void Update()
    {
        base.Update();

        if(!this.IsBoot()){
            return;
        }

        if(!this.IsEnable()){
            return;
        }

        // The wait only starts counting after OnBootFinish, which resets the timer.
        if(!this.mIsBootFinish){
            return;
        }

        if(this.mWaitSeconds <= this.mSeconds){
            ST_InputManager input = ST_Singleton<ST_InputManager>.GetInstance();
            ST_InputManager.Touch touch = new ST_InputManager.Touch();
            // Tracks one finger. Until a touch begins, any touch is checked; after that, only that
            // finger is. Losing the finger resets tracking, so a fresh touch has to begin.
            bool isGetTouch = (this.mFingerID != -1) ? input.GetTouchFromFingerID(ref touch, this.mFingerID) : input.GetTouch(ref touch);

            if(isGetTouch){
                if(this.mFingerID != -1){
                    if(touch.Phase == TouchPhase.Ended){
                        this.Terminate();
                    }
                }else{
                    if(touch.Phase == TouchPhase.Began){
                        this.mFingerID = touch.FingerID;
                    }
                }
            }else{
                this.mFingerID = -1;
            }
        }

        this.mSeconds += Time.deltaTime;
    }
}
