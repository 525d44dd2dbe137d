/*
 * A debug menu that shows live game, stage, level, item, energy, daily-bonus and UFO-purchase
 * state as labels, and lets buttons change those values. BringIn refills the paging list with the
 * configured pages and calls UpdateStatus. UpdateStatus moves the top anchors below the ad bar,
 * writes every label from the game singletons, tints the true/false labels, and asks the UI
 * manager to refresh all menus. OnButtonPressed matches on the button's GameObject name: plain
 * buttons flip a flag, and STEZ_ButtonGroup buttons use the name of the pressed child action to
 * step a value. Each change is followed by UpdateStatus. The selected item and UFO product ID are
 * static, so they outlive any one instance of the menu.
 */
using UnityEngine;

public class Menu_Debug : STEZ_Menu
{
	public Transform[] AnchorTops;
	public STEZ_PagingList PageList;
	public STEZ_ScrollListItem[] Pages;
	public Renderer Background;
	public SpriteText HideDebugButton;
	public SpriteText DebugMenuBG;
	public SpriteText DebugRender;
	public SpriteText GameClear;
	public SpriteText GameClearProduction;
	public SpriteText UnlockAll;
	public SpriteText DisableAds;
	public SpriteText ShapeChange;
	public SpriteText DebugWaveRender;
	public SpriteText TimeScale;
	public SpriteText CurrentStage;
	public SpriteText StageUnlock;
	public SpriteText CurrentLevel;
	public SpriteText LevelUnlock;
	public SpriteText StarCount;
	public SpriteText Energy;
	public SpriteText ItemID;
	public SpriteText ItemCount;
	public SpriteText DailyBonusPayable;
	public SpriteText DailyBonusDay;
	public SpriteText RemoveAllMode;
	public SpriteText UFOProductID;
	public SpriteText UFOPurchased;
	public GameObject ForceFinish;

	// アイテム切り替え用
	private static ItemID sItemID = global::ItemID.SUBTRUCT_COLOR;

    /// <summary>
    /// Re-entrancy guard. UpdateStatus calls ST_UIManager.UpdateStatusAll, and if that call leads
    /// back here, the nested call returns at once instead of recursing.
    /// </summary>
    private static bool sIsUpdating;
    /// <summary>
    /// The product ID whose purchase flag is shown and toggled. Awake fills it with the first entry
    /// of Player.GetUFOProductIDs while it is still null, and the UFOProductID group steps it
    /// through that same array.
    /// </summary>
    private static string sUFOProductID;
    public override void UpdateStatus()
    {
        if (sIsUpdating == true) return;
        sIsUpdating = true;
        
		Vector3 aPosition;
        ST_UIManager.Parameters aUIManagerParameters = ST_Core.Instance.UIManagerParameters;
		bool 	aDisableAds = Game.Instance.IsDisableAds();

		float aTop;
		// The top edge is half the based resolution height, lowered by the ad view height while
		// ads are shown. Example: a based height of 960 with a 100-unit ad view gives 480 - 100 =
		// 380; with ads disabled it stays 480.
		aTop = aUIManagerParameters.BasedResolution.y * 0.5f;
		aTop -= aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y;
		// Only y is replaced, so each anchor keeps its own local x and z.
		foreach (Transform aAnchor in AnchorTops)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aTop;
			aAnchor.localPosition = aPosition;
		}

		ST_DebugManager 	aDebugManager = ST_DebugManager.Instance;
		Game 				aGame = Game.Instance;
		EnergyManager 		aEnergyManager = EnergyManager.Instance;
		DailyBonuses 		aDailyBonuses = DailyBonuses.Instance;

		Stage 			aStage = Stages.Instance.GetCurrent();
		Item 			aItem = Items.Instance.GetItem(sItemID);
		Player 			aPlayer = Player.GetMyself();

		// Shown as true when at least one bonus is payable. The DailyBonusPayable toggle writes
		// the count back as exactly 0 or 1.
		bool 			aDailyBonusPayable = aDailyBonuses.GetPayableBonusCount() > 0;

		HideDebugButton.Text 			= aDebugManager.IsHideDebugButton().ToString();
		DebugMenuBG.Text 				= aDebugManager.IsDebugMenuBG().ToString();
		DebugRender.Text 				= aDebugManager.IsDebugRender().ToString();
		UnlockAll.Text 					= aDebugManager.IsUnlockAll().ToString();
		DisableAds.Text 				= aGame.IsDisableAds().ToString();
		ShapeChange.Text 				= aGame.IsShapeChange().ToString();
		// {0:000} pads to three digits, so stage ID 7 shows as "[007]". Level numbers use the same
		// format.
		CurrentStage.Text 				= string.Format("[{0:000}]", aStage.ID);
		StageUnlock.Text 				= aStage.IsUnlockRequest().ToString();
		CurrentLevel.Text 				= string.Format("[{0:000}]", aStage.GetCurrent().GetLevel());
		LevelUnlock.Text 				= aStage.GetCurrent().IsUnlockRequest().ToString();
		StarCount.Text 					= aStage.GetCurrent().GetStar().ToString();
		Energy.Text 					= aEnergyManager.GetEnergy().ToString();
		ItemID.Text 					= string.Format("[{0:000}]\n{1}", (int)aItem.ID, aItem.GetName());
		ItemCount.Text 					= aItem.GetPossessCount().ToString();
		DailyBonusPayable.Text 			= aDailyBonusPayable.ToString();
		// The displayed day is the payable index plus one, so index 0 shows as 1.
		DailyBonusDay.Text 				= (aDailyBonuses.GetPayableBonusIndex() + 1).ToString();
		GameClear.Text 					= aGame.IsClear().ToString();
		GameClearProduction.Text 		= aGame.IsClearProduction().ToString();
		RemoveAllMode.Text 				= StrokeController.GetRemoveAllMode().ToString();
		UFOProductID.Text				= sUFOProductID;
		UFOPurchased.Text				= Player.GetMyself().IsPurchaseUFO(sUFOProductID).ToString();


		// True values are drawn in gray and false values in half that gray. Multiplying a Color
		// also halves its alpha (gray becomes 0.25, 0.25, 0.25, 0.5), so alpha is set back to 1 to
		// keep off labels opaque.
		Color aOnColor = Color.gray;
		Color aOffColor = Color.gray * 0.5f; aOffColor.a = 1.0f;

		HideDebugButton.SetColor(aDebugManager.IsHideDebugButton() 	? aOnColor : aOffColor);
		DebugMenuBG.SetColor(aDebugManager.IsDebugMenuBG() 			? aOnColor : aOffColor);
		DebugRender.SetColor(aDebugManager.IsDebugRender() 			? aOnColor : aOffColor);
		UnlockAll.SetColor(aDebugManager.IsUnlockAll() 				? aOnColor : aOffColor);
		DisableAds.SetColor(aGame.IsDisableAds() 					? aOnColor : aOffColor); 
		ShapeChange.SetColor(aGame.IsShapeChange() 					? aOnColor : aOffColor); 
		StageUnlock.SetColor(aStage.IsUnlockRequest() 					? aOnColor : aOffColor);
		LevelUnlock.SetColor(aStage.GetCurrent().IsUnlockRequest() 		? aOnColor : aOffColor);
		DailyBonusPayable.SetColor(aDailyBonusPayable 				? aOnColor : aOffColor);
		GameClear.SetColor(aGame.IsClear() 							? aOnColor : aOffColor);
		GameClearProduction.SetColor(aGame.IsClearProduction() 		? aOnColor : aOffColor);
		UFOPurchased.SetColor(aPlayer.IsPurchaseUFO(sUFOProductID) 	? aOnColor : aOffColor);


		// Runs after this menu's own labels are written. It is covered by the sIsUpdating guard
		// above.
		ST_UIManager.Instance.UpdateStatusAll();
        
		// The background renderer is shown only while the DebugMenuBG flag is on.
		Background.enabled = aDebugManager.IsDebugMenuBG();

        sIsUpdating = false;
    }

    public override bool OnButtonPressed(STEZ_ButtonAction iButton)
    {
        ST_DebugManager	aDebugManager = ST_DebugManager.Instance;
        Game			aGame = Game.Instance;

		// Plain toggles come first and are matched by GameObject name. Each one flips its flag,
		// refreshes the labels and reports the press as handled.
		if (iButton.name == "HideDebugButton")
		{
			aDebugManager.SetHideDebugButton(!aDebugManager.IsHideDebugButton());
			UpdateStatus();
			return true;
		}
		if (iButton.name == "DebugMenuBG")
		{
			aDebugManager.SetDebugMenuBG(!aDebugManager.IsDebugMenuBG());
			UpdateStatus();
			return true;
		}
		if (iButton.name == "DebugRender")
		{
			aDebugManager.SetDebugRender(!aDebugManager.IsDebugRender());
			UpdateStatus();
			return true;
		}
		if (iButton.name == "UnlockAll")
		{
			aDebugManager.SetUnlockAll(!aDebugManager.IsUnlockAll());
			UpdateStatus();
			return true;
		}
		if (iButton.name == "DisableAds")
		{
			aGame.SetDisableAds(!aGame.IsDisableAds());
			UpdateStatus();
			return true;
        }
        if(iButton.name == "ShapeChange")
        {
            aGame.SetShapeChange(!aGame.IsShapeChange());
            UpdateStatus();
            return true;
        }

		if (iButton.name == "StageUnlock")
		{
			Stage aStage = Stages.Instance.GetCurrent();
			// With no current stage the toggle is skipped, but the labels are still refreshed.
			if (aStage != null) aStage.SetUnlockRequest(!aStage.IsUnlockRequest());
			UpdateStatus();
			return true;
		}
		
		if (iButton.name == "LevelUnlock")
		{
			Stage aStage = Stages.Instance.GetCurrent();
			if (aStage != null)
			{
				Stage.Level aLevel = aStage.GetCurrent();
				if (aLevel != null) aLevel.SetUnlockRequest(!aLevel.IsUnlockRequest());
			}
			UpdateStatus();
			return true;
		}

		if (iButton.name == "DailyBonusPayable")
		{
			DailyBonuses aDailyBonuses = DailyBonuses.Instance;
			// Switches between nothing payable and exactly one payable bonus. Any earlier count
			// above one is not restored.
			aDailyBonuses.SetPayableBonusCount(aDailyBonuses.GetPayableBonusCount() > 0 ? 0 : 1);
			UpdateStatus();
			return true;
		}

		if (iButton.name == "GameClear")
		{
			Game.Instance.SetClear(!Game.Instance.IsClear());
			UpdateStatus();
			return true;
		}

		if (iButton.name == "GameClearProduction")
		{
			Game.Instance.SetClearProduction(!Game.Instance.IsClearProduction());
			UpdateStatus();
			return true;
		}


		if (iButton.name == "UFOPurchased")
		{
			Player aPlayer = Player.GetMyself();
			aPlayer.SetPurchaseUFO(sUFOProductID, !aPlayer.IsPurchaseUFO(sUFOProductID));
			UpdateStatus();
			return true;
		}

		// A group button holds several child actions. GetCaller returns the one pressed, and its
		// name ("Add", "Sub", "Clear", "Failed") picks the change. An unknown action name changes
		// nothing, and the press is still reported as handled.
		STEZ_ButtonGroup aGroupButton = iButton as STEZ_ButtonGroup;
		if (aGroupButton != null)
		{
			if (aGroupButton.name == "CurrentStage")
			{
				Stages aStages = Stages.Instance;
				Stage aStage = aStages.GetCurrent();
				if (aStage != null)
				{
					Stage.Level aLevel = aStage.GetCurrent();
					STEZ_ButtonAction aAction = aGroupButton.GetCaller();
					if (aAction.name == "Add")
					{
						aStage = aStage.GetNext();
						if (aStage != null)
						{
							aStages.SetCurrent(aStage);
							// Moving to another stage keeps the same level number: the new stage
							// is asked for the level whose number matches the old current level.
							aStage.SetCurrent(aStage.GetLevel(aLevel.GetLevel()));
							UpdateStatus();
						}
					}
					else
					if (aAction.name == "Sub")
					{
						aStage = aStage.GetPrevious();
						if (aStage != null)
						{
							aStages.SetCurrent(aStage);
							aStage.SetCurrent(aStage.GetLevel(aLevel.GetLevel()));
							UpdateStatus();
						}
					}
				}

				// Also returns true at the first or last stage, where GetPrevious or GetNext gives
				// null and nothing changes.
				return true;
			}

			if (aGroupButton.name == "CurrentLevel")
			{
				Stages aStages = Stages.Instance;
				Stage aStage = aStages.GetCurrent();
				if (aStage != null)
				{
					Stage.Level aLevel = aStage.GetCurrent();
					if (aLevel != null)
					{
						STEZ_ButtonAction aAction = aGroupButton.GetCaller();
						if (aAction.name == "Add")
						{
							aLevel = aLevel.GetNext();
							if (aLevel != null)
							{
								aStage.SetCurrent(aLevel);
								UpdateStatus();
							}
						}
						else
						if (aAction.name == "Sub")
						{
							aLevel = aLevel.GetPrevious();
							if (aLevel != null)
							{
								aStage.SetCurrent(aLevel);
								UpdateStatus();
							}
						}
					}
				}


				return true;
			}

			if (aGroupButton.name == "StarCount")
			{
				Stages aStages = Stages.Instance;
				Stage aStage = aStages.GetCurrent();
				if (aStage != null)
				{
					Stage.Level aLevel = aStage.GetCurrent();
					if (aLevel != null)
					{
						STEZ_ButtonAction aAction = aGroupButton.GetCaller();
						if (aAction.name == "Add")
						{
							// Zero stars counts as uncleared. Add from 0 calls SetClear(true)
							// instead of SetStar, and Sub from 1 calls SetClear(false), so the
							// step between 0 and 1 goes through the clear flag. No other bound is
							// checked here.
							if (aLevel.GetStar() == 0)
							{
								aLevel.SetClear(true);
							}
							else
							{
								aLevel.SetStar(aLevel.GetStar() + 1);
							}

							UpdateStatus();
						}
						else
						if (aAction.name == "Sub")
						{
							if (aLevel.GetStar() == 1)
							{
								aLevel.SetClear(false);
							}
							else
							{
								aLevel.SetStar(aLevel.GetStar() - 1);
							}

							UpdateStatus();
						}
					}
				}

				return true;
			}

			if (aGroupButton.name == "Energy")
			{
				EnergyManager aEnergyManager = EnergyManager.Instance;
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					// Energy moves by one per press. No range is checked in this menu.
					aEnergyManager.AddEnergy(1);
					UpdateStatus();
				}
				else
				if (aAction.name == "Sub")
				{
					aEnergyManager.AddEnergy(-1);
					UpdateStatus();
				}
				return true;
			}

			if (aGroupButton.name == "ItemID")
			{
				Item[] aItems = Items.Instance.GetItems();
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					// The loop stops one short of the end, so the last item has no successor.
					// Example: with items [A, B, C] and C selected, Add checks only A and B and
					// leaves C selected. Sub starts at index 1 for the same reason, so the first
					// item stays put. An ID not found in the array is never changed.
					for (int i = 0; i < aItems.Length - 1; i++)
					{
						if (aItems[i].ID == sItemID)
						{
							sItemID = aItems[i + 1].ID;
							UpdateStatus();
							break;
						}
					}
				}
				else
				if (aAction.name == "Sub")
				{
					for (int i = 1; i < aItems.Length; i++)
					{
						if (aItems[i].ID == sItemID)
						{
							sItemID = aItems[i - 1].ID;
							UpdateStatus();
							break;
						}
					}
				}
				return true;
			}

			if (aGroupButton.name == "ItemCount")
			{
				Item aItem = Items.Instance.GetItem(sItemID);
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					aItem.AddPossessCount(1);
					UpdateStatus();
				}
				else
				if (aAction.name == "Sub")
				{
					aItem.AddPossessCount(-1);
					UpdateStatus();
				}
				return true;
			}

			if (aGroupButton.name == "DailyBonusDay")
			{
				DailyBonuses aDailyBonuses = DailyBonuses.Instance;
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					// The index is clamped to 0 through Length - 1. With seven bonuses, Add at
					// index 6 stays at 6, and Sub at 0 stays at 0.
					aDailyBonuses.SetPayableBonusIndex(Mathf.Min(aDailyBonuses.GetPayableBonusIndex() + 1, aDailyBonuses.GetDailyBonuses().Length - 1));
					UpdateStatus();
				}
				else
				if (aAction.name == "Sub")
				{
					aDailyBonuses.SetPayableBonusIndex(Mathf.Max(aDailyBonuses.GetPayableBonusIndex() - 1, 0));
					UpdateStatus();
				}
				return true;
			}


			if (aGroupButton.name == "RemoveAllMode")
			{
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					// A static counter on StrokeController, stepped by one. No range is checked
					// here.
					StrokeController.AddRemoveAllMode(1);
					UpdateStatus();
				}
				else
				if (aAction.name == "Sub")
				{
					StrokeController.AddRemoveAllMode(-1);
					UpdateStatus();
				}
				return true;
			}

			if (aGroupButton.name == "ForceFinish")
			{
				PuzzleManager aPuzzleManager = PuzzleManager.Instance;
				// Forced finishes apply only while a puzzle is being played. The mission's clear
				// flag is set before MissionFinish is called, and each outcome passes its own flag
				// pattern.
				if (aPuzzleManager != null && aPuzzleManager.IsPlaying())
				{
					STEZ_ButtonAction aAction = aGroupButton.GetCaller();
					if (aAction.name == "Clear")
					{
						aPuzzleManager.GetMission().SetClear(true);
						aPuzzleManager.MissionFinish(false, true, false);
						UpdateStatus();
					}
					else
					if (aAction.name == "Failed")
					{
						aPuzzleManager.GetMission().SetClear(false);
						aPuzzleManager.MissionFinish(false, false, true);
						UpdateStatus();
					}
				}
				return true;
			}
			
			if (aGroupButton.name == "UFOProductID")
			{
				string[] aUFOProductIDs = Player.GetUFOProductIDs();
				STEZ_ButtonAction aAction = aGroupButton.GetCaller();
				if (aAction.name == "Add")
				{
					// Uses the same boundary handling as ItemID: the last ID has no successor and
					// the first has no predecessor. Strings are compared by value.
					for (int i = 0; i < aUFOProductIDs.Length - 1; i++)
					{
						if (aUFOProductIDs[i] == sUFOProductID)
						{
							sUFOProductID = aUFOProductIDs[i + 1];
							UpdateStatus();
							break;
						}
					}
				}
				else
				if (aAction.name == "Sub")
				{
					for (int i = 1; i < aUFOProductIDs.Length; i++)
					{
						if (aUFOProductIDs[i] == sUFOProductID)
						{
							sUFOProductID = aUFOProductIDs[i - 1];
							UpdateStatus();
							break;
						}
					}
				}
				return true;
			}
		}

        // Resets the saved game data, requests the title scene, then closes this menu.
        if (iButton.name == "ResetGame")
        {
            ST_GameData.Instance.Reset();
			ST_SceneManager.Instance.RequestScene<Scene>(Scene.TITLE, true);
			Terminate();

			return true;
		}
		if (iButton.name == "QuitGame")
		{
			Application.Quit();

			return true;
        }
        // Marks every level of every stage cleared with Game.STAR_MAX stars. It does not call
        // UpdateStatus, so the star label keeps its old value until the next refresh.
        if (iButton.name == "GetAllStars")
        {
            Stage[] aAllStages = Stages.Instance.GetStages();
            foreach (Stage aStage in aAllStages)
            {
                foreach(Stage.Level aLevel in aStage.Levels)
                {
                    aLevel.SetClear(true);
                    aLevel.SetStar(Game.STAR_MAX);
                }
            }
            return true;
        }
        // Any name not handled above goes to the base menu.
        return base.OnButtonPressed(iButton);
    }

 	protected override void Awake()
 	{
		base.Awake();
		
		// Filled only while null, so a later Awake keeps the product chosen earlier.
		if (sUFOProductID == null)
		{
			sUFOProductID = Player.GetUFOProductIDs()[0];
		}
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// The list is rebuilt on every open from Pages, in array order. Inactive pages are
		// activated before they are added.
		PageList.ClearItems(false);
		foreach (STEZ_ScrollListItem aPage in Pages)
		{
			if (!aPage.gameObject.activeSelf) aPage.gameObject.SetActive(true);
			PageList.AddItem(aPage);
		}
		
        UpdateStatus();
    }
}
