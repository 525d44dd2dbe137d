using UnityEngine;

/// <summary>
/// Ready screen of the level chosen on the stage menu, which opens it as its sub menu: the
/// level's mode, name, stars, items and missions, the friends' ranking, and the way into the
/// puzzle. The item and UFO settings menus open as its own sub menus.
/// </summary>
public class Menu_Ready : Menu_Shared
{
	public Transform[] AnchorCenters;
	public GameObject ModeIcon;
	public GameObject PlanetMode;
	public GameObject StreamMode;
	public SpriteText StageName;
	public SpriteText Description;
	public SpriteText LevelValue;
	public GameObject[] Stars;
	public UI_Missions Missions;
	public UI_Ranking Ranking;
	public UI_Item[] ItemUIs;
	public GameObject Back;
	public GameObject Item;
	public GameObject UFO;
	public GameObject Play;
	public STEZ_Switch Movie;

	private Stage.Level mLevel;
	private bool mIsPressedInFrame;

	public void SetBack(bool iIs)
	{
		TutorialManager.SetButtons(Back, iIs);
	}

	public void SetItem(bool iIs)
	{
		// The item icons open the item select too.
		TutorialManager.SetButtons(Item, iIs);
		TutorialManager.SetButtons(ItemUIs, iIs);
	}

	public void SetUFO(bool iIs)
	{
		TutorialManager.SetButtons(UFO, iIs);
	}

	public void SetPlay(bool iIs)
	{
		TutorialManager.SetButtons(Play, iIs);
	}

	public void SetFacebook(bool iIs)
	{
		Ranking.SetFacebook(iIs);
	}

	public void SetMovie(bool iIs)
	{
		TutorialManager.SetButtons(Movie, iIs);
	}

	public Vector3 GetModeIconPosition()
	{
		return ModeIcon.transform.position;
	}

	public Vector3 GetMissionPosition()
	{
		return Missions.transform.position;
	}

	public Vector3 GetUFOPosition()
	{
		return UFO.transform.position;
	}

	public Vector3 GetItemPosition()
	{
		return Item.transform.position;
	}

	public Vector3 GetPlayPosition()
	{
		return Play.transform.position;
	}

	public override void UpdateStatus()
	{
		Vector3 aPosition;
		ST_UIManager.Parameters aUIManagerParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool aDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// Center anchors move down by half the ad banner, e.g. -36 for a 72 high banner.
		float aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}

		Movie.SetValue(ST_Singleton<Game>.GetInstance().IsRecording());

		foreach (UI_Item aItem in ItemUIs)
		{
			aItem.UpdateStatus();
		}

		// The level is known only from the first BringIn on.
		if (mLevel == null) return;

		Stage aStage = mLevel.GetStage();
		PlanetMode.SetActive(!mLevel.IsMeteorStream);
		StreamMode.SetActive(mLevel.IsMeteorStream);
		StageName.Text = Stages.GetName(aStage.ID);
		Description.Text = Stages.GetDescription(aStage.ID);
		LevelValue.Text = mLevel.GetLevel().ToString();

		int aStar = mLevel.GetStar();
		for (int aIndex = 0; aIndex < Stars.Length; aIndex++)
		{
			Stars[aIndex].SetActive(aIndex < aStar);
		}

		Missions.UpdateStatus();
		Ranking.UpdateStatus();
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;

		// Sub menus get the first chance at the press.
		if (DispachToSubMenu(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}

		// The parent menus pass their own presses on to this menu, so its buttons are told
		// apart by object, not by name (the universe and stage menus have a "UFO" button too).
		GameObject aButton = iButton.gameObject;
		if (aButton == Item || iButton is UI_Item)
		{
			BootSubMenu("Menu_ItemSelect", true);
			mIsPressedInFrame = true;
			return true;
		}
		if (aButton == UFO)
		{
			BootSubMenu("Menu_UFOSettings", true);
			mIsPressedInFrame = true;
			return true;
		}
		if (aButton == Play)
		{
			// Energy is spent only when a round is failed or quit (PuzzleManager, Menu_Pause). With
			// none left no round starts, and the energy purchase menu opens instead.
			if (ST_Singleton<EnergyManager>.GetInstance().GetEnergy() <= 0)
			{
				ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_PurchaseEnergy", this);
			}
			else
			{
				ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.START_PLAY);
				aSceneManager.RequestScene(Scene.PUZZLE);
				// The first stage tutorial waits for this press.
				ST_Singleton<TutorialManager>.GetInstance().Feedback();
			}
			mIsPressedInFrame = true;
			return true;
		}
		if (aButton == Movie.gameObject)
		{
			// Recording starts with the next round (Scene_Puzzle reads the flag).
			Game aGame = ST_Singleton<Game>.GetInstance();
			aGame.SetRecording(!aGame.IsRecording());
			ST_Singleton<ST_GameData>.GetInstance().Save();
			UpdateStatus();
			mIsPressedInFrame = true;
			return true;
		}

		// The ranking panel handles its connect button and the rows' send buttons.
		if (Ranking.OnButtonPressed(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}


	// Protected Methods ---------------------------------------------


	protected override void OnBack()
	{
		base.OnBack();
		mIsPressedInFrame = true;
	}

	protected override void OnTerminateSubMenu(STEZ_Menu iSubMenu)
	{
		// The choices made in the closed menu (items to use, UFO settings and colours) are kept
		// over a restart: neither menu saves them itself.
		ST_Singleton<ST_GameData>.GetInstance().Save();
		// Items chosen in the closed menu show here.
		if (IsBoot())
		{
			UpdateStatus();
		}
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsPressedInFrame = false;

		mLevel = ST_Singleton<Stages>.GetInstance().GetCurrent().GetCurrent();
		Missions.SetMission(mLevel.Mission);

		// The panel keeps its first level until it is terminated, so it is started again for
		// this one.
		Ranking.Terminate();
		Ranking.Initialize(this, mLevel);
		Ranking.UpdateRanking();

		// A jump from the UFO settings to the UFO menu comes back to this menu once; that jump
		// is used up now.
		Menu_Universe aUniverseMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Universe>("Menu_Universe", false);
		if (aUniverseMenu != null)
		{
			aUniverseMenu.SetJumpUFO(false);
		}

		UpdateStatus();
	}

	protected override void OnTerminateFinish()
	{
		base.OnTerminateFinish();

		// A ranking request still running is dropped.
		Ranking.Terminate();
	}

	protected override void Awake()
	{
		base.Awake();

		mLevel = null;
		mIsPressedInFrame = false;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
