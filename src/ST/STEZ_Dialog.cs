using UnityEngine;

/// <summary>
/// A menu that asks for an answer. Its buttons named "Yes", "No" and "OK" set the result and
/// close it; the back key answers NO when the No button is shown, else OK. The resume object
/// gets OnDialogFinish(dialog) and reads the answer with GetResult.
/// </summary>
public class STEZ_Dialog : STEZ_Menu {
    private const string NAME_YES = "Yes";
    private const string NAME_NO = "No";
    private const string NAME_OK = "OK";
    public SpriteText Message;
    private Button mResult;

    /// <summary>
    /// The answer given; NONE while open and when closed without one.
    /// </summary>
    public Button GetResult() {
        return mResult;
    }

    public override void Boot(GameObject iResumeObject) {
        mResult = Button.NONE;
        base.Boot(iResumeObject);
    }

    public override bool OnButtonPressed(STEZ_ButtonAction iButton) {
        if (IsTerminate() || !IsEnable()) {
            return false;
        }
        if (iButton.name == NAME_YES) {
            return Answer(Button.YES);
        }
        if (iButton.name == NAME_NO) {
            return Answer(Button.NO);
        }
        if (iButton.name == NAME_OK) {
            return Answer(Button.OK);
        }
        return base.OnButtonPressed(iButton);
    }

    protected override void OnBack() {
        GameObject aNo = FindButton(NAME_NO);
        Answer((aNo != null && aNo.activeSelf) ? Button.NO : Button.OK);
    }

    protected override void Awake() {
        base.Awake();
        mResult = Button.NONE;
    }

    /// <summary>
    /// Puts iMessage in and shows Yes and No (iIsYesNo) or OK only; for the common dialogs.
    /// </summary>
    internal void SetUp(string iMessage, bool iIsYesNo) {
        if (Message != null) {
            Message.Text = iMessage;
        }
        SetButton(NAME_YES, iIsYesNo);
        SetButton(NAME_NO, iIsYesNo);
        SetButton(NAME_OK, !iIsYesNo);
    }

    private bool Answer(Button iResult) {
        mResult = iResult;
        Terminate();
        return true;
    }

    private void SetButton(string iName, bool iIs) {
        GameObject aButton = FindButton(iName);
        if (aButton != null) {
            aButton.SetActive(iIs);
        }
    }

    /// <summary>
    /// The descendant named iName, inactive ones included.
    /// </summary>
    private GameObject FindButton(string iName) {
        foreach (Transform aChild in GetComponentsInChildren<Transform>(true)) {
            if (aChild.name == iName && aChild != transform) {
                return aChild.gameObject;
            }
        }
        return null;
    }
}
