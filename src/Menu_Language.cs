/*
 * A language picker. It shows localized labels for English, Japanese and Korean, and for each
 * language activates either its enabled or its disabled object, depending on the current
 * ST_Localize language. Group buttons with those names set the language and refresh the menu. OK
 * records the answer with SetLanguageQuestion(true), saves the game data and closes the menu. Back
 * is empty, so OK is the only exit shown here. Any handled press sets mIsPressedInFrame, which
 * blocks further presses until LateUpdate.
 */
using UnityEngine;

public class Menu_Language : STEZ_Menu
{
	public Transform[] AnchorCenters;
	public SpriteText EnglishLabel;
	public SpriteText JapaneseLabel;
	public SpriteText KoreanLabel;
	public GameObject EnglishEnabled;
	public GameObject EnglishDisabled;
	public GameObject JapaneseEnabled;
	public GameObject JapaneseDisabled;
	public GameObject KoreanEnabled;
	public GameObject KoreanDisabled;
	private bool mIsPressedInFrame;
	
    public override void UpdateStatus()
	{
		Vector3 aPosition;
        ST_UIManager.Parameters aUIManagerParameters = ST_Core.Instance.UIManagerParameters;
		bool 	aDisableAds = Game.Instance.IsDisableAds();

		float aCenter;
		aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}
		
		ST_Language   		aLanguage = ST_Localize.Instance.GetLanguage();
		ST_GameStrings		aGameStrings = ST_GameStrings.Instance;

		EnglishLabel.Text = aGameStrings.GetString("Language_English");
		JapaneseLabel.Text = aGameStrings.GetString("Language_Japanese");
		KoreanLabel.Text = aGameStrings.GetString("Language_Korean");

		// The current language gets its enabled object and every other language its disabled one.
		// A language outside these three leaves all three showing disabled.
		EnglishEnabled.SetActive(aLanguage == ST_Language.English);
		EnglishDisabled.SetActive(!(aLanguage == ST_Language.English));
		JapaneseEnabled.SetActive(aLanguage == ST_Language.Japanese);
		JapaneseDisabled.SetActive(!(aLanguage == ST_Language.Japanese));
		KoreanEnabled.SetActive(aLanguage == ST_Language.Korean);
		KoreanDisabled.SetActive(!(aLanguage == ST_Language.Korean));
	}
	
	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
        {
            ST_SceneManager aSceneManager = ST_SceneManager.Instance;
            if (aSceneManager.IsChangeScene()){ return false; }
		}

		if (IsTerminate()) { return false; }
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;
		
		// Language buttons are recognized only when they are STEZ_ButtonGroup instances. OK below
		// is matched by name whatever its type.
		if (iButton is STEZ_ButtonGroup)
		{
			ST_Localize   aLocalize = ST_Localize.Instance;
			if (iButton.name == "English")
			{
				aLocalize.SetLanguage(ST_Language.English);
				UpdateStatus();
				mIsPressedInFrame = true;
				return true;
			}
			else
			if (iButton.name == "Japanese")
			{
				aLocalize.SetLanguage(ST_Language.Japanese);
				UpdateStatus();
				mIsPressedInFrame = true;
				return true;
			}
			else
			if (iButton.name == "Korean")
			{
				aLocalize.SetLanguage(ST_Language.Korean);
				UpdateStatus();
				mIsPressedInFrame = true;
				return true;
			}
		}

		if (iButton.name == "OK")
		{
			Game.Instance.SetLanguageQuestion(true);
			// Saves after the flag is set, so the stored data includes the answered question.
			ST_GameData.Instance.Save();
			Terminate();

			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}
	
	protected override void OnBack()
	{
	}
	
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// Set on open, and in Awake, so the frame in which the menu appears ignores presses.
		// LateUpdate clears it.
		mIsPressedInFrame = true;
		UpdateStatus();
	}
	
	protected override void Awake()
	{
		base.Awake();

		mIsPressedInFrame = true;
	}
	
	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
