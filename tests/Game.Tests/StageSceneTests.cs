/*
 * Drives the stage-select scene through Program taps, drags and waits. It checks the open menus,
 * the screen text, whether UI objects are active, and the saved GameData.json. Enter builds a Run
 * from the given save sections, fills in defaults for a player past the first-run questions unless
 * the case supplies that section, then goes from the title into the stages. Helpers open Ready for
 * level 1, list the open menus, test whether a UI path is active, read the save file and simulate
 * a two-finger pinch through Input.Touches and Engine.Step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageSceneTests {
    /// <summary>
    /// Language and review questions both answered, so reaching stage 2 brings no review dialog.
    /// </summary>
    private const string REVIEWED = "{\"LanguageQuestion\":\"True\",\"ReviewQuestion\":\"True\"}";
    /// <summary>
    /// Stage 2 and its first level unlocked; without REVIEWED in GAME, this is what brings up the
    /// review question.
    /// </summary>
    private const string STAGE_2 = "{\"Stage_002.Unlocked\":\"True\",\"Stage_002_Level_001.Unlocked\":\"True\"}";
    // Levels 1-1 and 1-2 cleared with three stars each.
    private const string SIX_STARS = "{\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Score\":\"2000\","
        + "\"Stage_001_Level_002.Unlocked\":\"True\",\"Stage_001_Level_002.Clear\":\"True\",\"Stage_001_Level_002.Score\":\"4000\"}";

    private static string Bonus(int iDaysAgo, int iIndex) {
        // LastDate is iDaysAgo days back: 0 means today's bonus was taken, and 1 makes entry a new
        // day. Concatenation formats the date with the current culture.
        return "{\"LastDate\":\"" + DateTime.Now.Date.AddDays(-iDaysAgo) + "\",\"Count\":\"0\",\"Index\":\"" + iIndex + "\"}";
    }

    /// <summary>
    /// Enters the stage scene from the title with the given save sections (name, JSON, ...) over a
    /// player who has answered the language and tutorial questions, seen the first-visit message
    /// and had today's bonus.
    /// </summary>
    private static Run Enter(params string[] iSections) {
        Run aRun = new Run();
        string[] aDone = { "GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"False\",\"Flag_013\":\"True\"}", "DB", Bonus(0, 0) };
        List<string> aSaved = new List<string>(iSections);
        // Steps over name/JSON pairs and adds a default pair only when the caller has not named
        // that section. For example, Enter("GAME", REVIEWED) keeps REVIEWED and adds only TTR and
        // DB.
        for (int i = 0; i < aDone.Length; i += 2) {
            if (!aSaved.Contains(aDone[i])) {
                aSaved.AddRange(new[] { aDone[i], aDone[i + 1] });
            }
        }
        aRun.Saved(aSaved.ToArray());
        Restart(aRun);
        return aRun;
    }

    private static void Restart(Run iRun) {
        iRun.StartTitle();
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(1.5f);
    }

    /// <summary>
    /// Opens Ready for level 1 of the current stage, then the Ready button named, if any.
    /// </summary>
    private static void Ready(string iButton = null) {
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Program.Wait(1.0f);
        if (iButton != null) {
            Assert.True(Program.Tap("Menu_Ready/Center/" + iButton));
            Program.Wait(1.0f);
        }
    }

    private static string[] Menus() {
        // Keeps lines starting with "menu " and cuts those five characters, giving the open menus
        // in screen order.
        return Program.Look().Split('\n').Where(iLine => iLine.StartsWith("menu ")).Select(iLine => iLine.Substring(5).Trim()).ToArray();
    }

    private static bool Shown(string iPath) {
        // Find takes a path relative to the UI manager. activeInHierarchy is false if the object
        // or any parent is inactive, so a hidden parent hides the child too.
        Transform aObject = ST_Singleton<ST_UIManager>.GetInstance().transform.Find(iPath);
        return aObject != null && aObject.gameObject.activeInHierarchy;
    }

    private static string SaveFile(Run iRun) {
        // Checks on this text depend on the exact key and value strings the save writes.
        return File.ReadAllText(Path.Combine(iRun.Folder, "GameData.json"));
    }

    private static Menu_Stage StageMenu() {
        return ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage");
    }

    /// <summary>
    /// Two fingers at height iY close from 280 to 80 pixels apart.
    /// </summary>
    private static void Pinch(float iY) {
        // Twenty-one frames: frame 0 Began, frame 20 Ended, the rest Moved. Finger 0 goes from x
        // 100 to 200 and finger 1 from 380 to 280, so the gap shrinks by 10 pixels a frame, from
        // 280 to 80.
        for (int i = 0; i <= 20; ++i) {
            TouchPhase aPhase = (i == 0) ? TouchPhase.Began : (i == 20) ? TouchPhase.Ended : TouchPhase.Moved;
            Input.Touches.Clear();
            Input.Touches.Add(new Touch { fingerId = 0, position = new Vector2(100 + 5 * i, iY), phase = aPhase });
            Input.Touches.Add(new Touch { fingerId = 1, position = new Vector2(380 - 5 * i, iY), phase = aPhase });
            Engine.Step();
        }
        // One more step with no touches, so the next input starts with no fingers down.
        Input.Touches.Clear();
        Engine.Step();
    }

    [Fact]
    public void FirstEntryShowsTheMapTheMenusEnergyAndStars() {
        Run aRun = new Run();
        // No GAME, TTR or DB sections: a first run, so the language menu and the title's dialog
        // come before the stages.
        aRun.Saved("STG", "{\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Score\":\"1500\"}");
        aRun.StartTitle();
        Program.Tap("Menu_Language/OK");
        Program.Wait(1.0f);
        Program.Tap("Menu_Title/Start");
        Program.Wait(0.5f);
        // Declines the dialog the first Start brings up; the second Start then enters the stages.
        Program.Tap("Dialog_Common/No");
        Program.Wait(0.5f);
        Program.Tap("Menu_Title/Start");
        Program.Wait(2.0f);
        Assert.Contains("Dialog_Common/Message: Meteors are closing in on the planets!", Program.Look());
        Assert.True(Program.Tap("Dialog_Common/OK"));
        Program.Wait(1.0f);
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Stage", aScreen);
        // Exactly these two menus, in this order, so no bonus or other menu is open.
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
        // Energy is full at 5, which the counter's centre shows as MAX.
        Assert.Contains("UI_Energy/Energy/5: 5", aScreen);
        Assert.Contains("UI_Energy/Center: MAX", aScreen);
        Assert.Contains("Menu_Stage/StageList/Contents/UI_Stage/Number: 4", aScreen);
        Assert.NotNull(ST_Singleton<StageSelectController>.GetInstance());
        // 1500 points earn level 1 two of its three stars.
        Assert.True(Shown("Menu_Stage/Levels/Level1/Star2"));
        // Level 2 has no stars, since only level 1 is cleared.
        Assert.False(Shown("Menu_Stage/Levels/Level1/Star3") || Shown("Menu_Stage/Levels/Level2/Star1"));
    }

    [Fact]
    public void SwipeMovesTheCameraToTheNextStageAndPinchZoomsIt() {
        Enter();
        // The camera animation's time tracks which stage the camera shows.
        AnimationState aPath = ST_Singleton<StageSelectController>.GetInstance().CameraTransform.GetComponent<Animation>()["Select_CameraAnimation"];
        // The camera's path holds a sixth of a second per stage.
        Assert.Equal(1.0f / 6.0f, aPath.time, 3);
        // A leftward drag of 300 pixels in 0.3 seconds swipes to the next page, index 1, moving
        // the camera path from 1/6 to 2/6.
        Program.Drag(400.0f, 400.0f, 100.0f, 400.0f, 0.3f);
        Program.Wait(1.0f);
        Assert.Equal(1, StageMenu().StageList.GetCurrentPage());
        Assert.Equal(2.0f / 6.0f, aPath.time, 3);
        Transform aCamera = Camera.main.transform;
        Vector3 aFrom = aCamera.position;
        // Below the stage list: 200 pixels closer tilt the camera and pull it back.
        Pinch(120.0f);
        // Relative to the position before the pinch, z rises by 50 to 150 units and the x angle
        // ends between 3 and 9 degrees.
        Assert.InRange(aCamera.position.z - aFrom.z, 50.0f, 150.0f);
        Assert.InRange(aCamera.eulerAngles.x, 3.0f, 9.0f);
    }

    [Fact]
    public void AnUnlockedStageThenLevelOpensReadyWithItsMissions() {
        Enter("GAME", REVIEWED, "STG", STAGE_2);
        // The second stage card ([1]), unlocked by STAGE_2, moves the list to page 1.
        Assert.True(Program.Tap("Menu_Stage/StageList/Contents/UI_Stage[1]"));
        Program.Wait(1.0f);
        Assert.Equal(1, StageMenu().StageList.GetCurrentPage());
        Ready();
        string aScreen = Program.Look();
        Assert.Contains("Menu_Ready/Center/StageName: Red Desert", aScreen);
        Assert.Contains("Menu_Ready/Center/Level: 1", aScreen);
        Assert.Contains("Menu_Ready/Center/Missions/Mission1/Text: Survive for 1:30", aScreen);
    }

    [Fact]
    public void ItemListsCountsAndTogglesAnOwnedOneForTheNextPlay() {
        Run aRun = Enter("ITEM", "{\"Item_002.PossessCount\":\"2\"}");
        Ready("Item");
        string aScreen = Program.Look();
        Assert.Contains("Menu_ItemSelect/Center/Item1/Label: Color Cut", aScreen);
        // Two Item_002 owned show a count on Item2; Item1, with none owned, shows none.
        Assert.Contains("Menu_ItemSelect/Center/Item2/Count/Value: 2", aScreen);
        Assert.DoesNotContain("Menu_ItemSelect/Center/Item1/Count", aScreen);
        Assert.True(Program.Tap("Menu_ItemSelect/Center/Item2"));
        Assert.True(Shown("Menu_ItemSelect/Center/Item2/Check"));
        Program.Back();
        Program.Wait(1.0f);
        // Back leaves item select for Ready, whose own Item2 check mirrors the choice, and the
        // choice is saved as Item_002.Use.
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage", "Menu_Ready" }, Menus());
        Assert.True(Shown("Menu_Ready/Center/Items/Item2/Check"));
        Assert.Contains("\"Item_002.Use\":\"True\"", SaveFile(aRun));
    }

    [Fact]
    public void UFOSettingsSwitchPickColourAndFriendAndKeepThemAfterARestart() {
        const string UFO1 = "Menu_UFOSettings/Center/UFO1/Settings/";
        Run aRun = Enter("PR", "{\"BuyUFO_000.Unlocked\":\"True\"}");
        Ready("UFO");
        // Defaults are UFO1 on, red, and the friend UFO on. The taps below turn UFO1 off, pick
        // blue from the colour list and turn the friend UFO off.
        Assert.True(Shown(UFO1 + "Active/On") && Shown(UFO1 + "Color/RED") && Shown("Menu_UFOSettings/Center/FriendUFO/On"));
        Assert.True(Program.Tap(UFO1 + "Active"));
        Assert.True(Program.Tap(UFO1 + "Color"));
        Program.Wait(0.5f);
        Assert.True(Program.Tap("Menu_UFOSettings/Center/ColorSelect/BLUE"));
        Program.Wait(0.5f);
        Assert.True(Program.Tap("Menu_UFOSettings/Center/FriendUFO"));
        Program.Back();
        Program.Wait(1.0f);

        Restart(aRun);
        Ready("UFO");
        Assert.True(Shown(UFO1 + "Active/Off") && Shown(UFO1 + "Color/BLUE") && Shown("Menu_UFOSettings/Center/FriendUFO/Off"));
        // Red must be hidden, not just blue shown, so only one colour marker is active.
        Assert.False(Shown(UFO1 + "Color/RED"));
    }

    [Fact]
    public void UFOMenuPicksAUFOAndSetsItsLevelWithinTheStars() {
        Enter("STG", SIX_STARS, "PR", "{\"BuyUFO_000.Unlocked\":\"True\",\"BuyUFO_001.Unlocked\":\"True\"}");
        Assert.True(Program.Tap("Menu_Universe/Top/UFO"));
        Program.Wait(1.0f);
        Assert.Contains("Menu_UFO/Top/Stars/Current: 6", Program.Look());
        Assert.Contains("Menu_UFO/Top/Stars/Total: 6", Program.Look());
        Assert.True(Program.Tap("Menu_UFO/LevelList/Contents/UI_UFO[1]"));
        Program.Wait(1.0f);
        // The second UFO level ([1]) needs 3 stars; setting it commits 3 of the 6, and the speed
        // reads 9.
        Assert.Contains("Menu_UFO/Info/Need/Value: 3", Program.Look());
        Assert.True(Program.Tap("Menu_UFO/Info/Set"));
        Assert.Contains("Menu_UFO/Info/Speed/Now: 9", Program.Look());
        // The other UFO has the stars that level 2 of the first leaves.
        Assert.True(Program.Tap("Menu_UFO/UFO2"));
        Program.Wait(0.5f);
        // 6 stars less the 3 committed to UFO1 leaves 3.
        Assert.Contains("Menu_UFO/Top/Stars/Current: 3", Program.Look());
        Assert.Contains("Menu_UFO/Info/Speed/Now: 10", Program.Look());
    }

    [Fact]
    public void NewDayShowsTheDaysBonusAndPaysIt() {
        Run aRun = Enter("DB", Bonus(1, 4));
        Assert.Equal(new[] { "Menu_DailyBonus" }, Menus());
        // Index 4 is the fifth day, so the message reads Day 5.
        Assert.Contains("Menu_DailyBonus/Center/Message: Day 5 bonus: 1 Meteor Sweeper and 3 energy!", Program.Look());
        Assert.True(Program.Tap("Menu_DailyBonus/Center/OK"));
        Program.Wait(3.0f);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
        // 5 energy plus the bonus 3 makes 8, saved as Value 8 along with one Item_004.
        Assert.Contains("UI_Energy/Energy/8: 8", Program.Look());
        string aSave = SaveFile(aRun);
        Assert.Contains("\"Item_004.PossessCount\":\"1\"", aSave);
        Assert.Contains("\"Value\":\"8\"", aSave);
    }

    [Fact]
    public void FirstClearPaysItsRewardThroughClearReward() {
        // Level 3 is cleared with no Reward flag yet, so entry opens the clear reward.
        Run aRun = Enter("STG", "{\"Stage_001_Level_003.Unlocked\":\"True\",\"Stage_001_Level_003.Clear\":\"True\",\"Stage_001_Level_003.Score\":\"5000\"}");
        string aScreen = Program.Look();
        Assert.Contains("Menu_ClearReward/Center/Name: Color Cut", aScreen);
        Assert.Contains("Menu_ClearReward/Center/Count: 3", aScreen);
        Assert.True(Program.Tap("Menu_ClearReward/Center/OK"));
        Program.Wait(1.0f);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
        string aSave = SaveFile(aRun);
        Assert.Contains("\"Stage_001_Level_003.Reward\":\"True\"", aSave);
        // The reward is marked paid on the level, and the three Color Cut go to Item_001.
        Assert.Contains("\"Item_001.PossessCount\":\"3\"", aSave);
        // Paid once: the next visit shows no reward.
        Restart(aRun);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
    }

    [Fact]
    public void NewlyUnlockedLevelThenStagePlayTheirProductionsAndAreSaved() {
        // UnlockRequest flags mark pending unlocks for level 1-2 and stage 2; entry plays their
        // productions.
        Run aRun = Enter("GAME", REVIEWED, "STG", "{\"Stage_001_Level_002.UnlockRequest\":\"True\",\"Stage_002.UnlockRequest\":\"True\"}");
        Func<string, bool> aPlaying = iName => Engine.GetObjects().Any(iObject => iObject.name == iName && iObject.activeInHierarchy);
        Assert.True(StageMenu().IsUnlocking());
        Assert.True(aPlaying("UI_Production_LevelUnlock") && aPlaying("UI_Production_LevelUnLockPlanet") && aPlaying("UnlockLevel(Clone)"));
        // Nothing answers while it plays.
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1.5f);
        Assert.DoesNotContain("Menu_Ready", Menus());
        // The stage production follows the level one, and a level tap during them opens no Ready.
        Assert.True(aPlaying("UI_Production_StageClear"));
        Program.Wait(3.0f);
        Assert.False(StageMenu().IsUnlocking());
        // When both finish, the list has moved to the newly unlocked stage 2.
        Assert.Equal(1, StageMenu().StageList.GetCurrentPage());
        string aSave = SaveFile(aRun);
        // Each request is cleared and the unlock recorded; unlocking stage 2 also unlocks its
        // level 1.
        Assert.Contains("\"Stage_001_Level_002.UnlockRequest\":\"False\",\"Stage_001_Level_002.Unlocked\":\"True\"", aSave);
        Assert.Contains("\"Stage_002.UnlockRequest\":\"False\",\"Stage_002.Unlocked\":\"True\",\"Stage_002_Level_001.UnlockRequest\":\"False\",\"Stage_002_Level_001.Unlocked\":\"True\"", aSave);
    }

    [Fact]
    public void AfterStageTwoTheReviewIsAskedOnceAndYesOpensIt() {
        Run aRun = Enter("STG", STAGE_2);
        Assert.Contains("Dialog_Common/Message: Enjoying the game? Would you rate it in the store?", Program.Look());
        Assert.True(Program.Tap("Dialog_Common/Yes"));
        Program.Wait(1.0f);
        // Activity.Calls records platform calls; Yes must call OpenReview.
        Assert.Contains("OpenReview()", Activity.Calls);
        Assert.Contains("\"ReviewQuestion\":\"True\"", SaveFile(aRun));
        // The saved answer keeps the dialog from coming back after the restart.
        Restart(aRun);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
    }

    [Fact]
    public void EnergyCounterShowsTheTimeToTheNextPoint() {
        // 25 minutes of healing: one point came 5 minutes ago, the next is 15 minutes away.
        Enter("ENG", "{\"Value\":\"3\",\"IsHealing\":\"True\",\"Time\":\"" + (DateTime.Now - TimeSpan.FromMinutes(25)) + "\"}");
        string aScreen = Program.Look();
        Assert.Contains("UI_Energy/Energy/4: 4", aScreen);
        // The next point is 15 minutes away and counting down, so the display reads 14 minutes and
        // fifty-odd seconds; Contains matches the leading 5 of those seconds.
        Assert.Contains("UI_Energy/Minutes: 14", aScreen);
        Assert.Contains("UI_Energy/Center: :", aScreen);
        Assert.Contains("UI_Energy/Seconds: 5", aScreen);
    }

    [Fact]
    public void PlayOnReadyLeavesForThePuzzle() {
        Enter();
        Ready("Play");
        Program.Wait(3.0f);
        Assert.Contains("scene Scene_Puzzle", Program.Look());
        Assert.Contains("Menu_Puzzle", Menus());
    }

    [Fact]
    public void BackClosesReadyThenTheUFOMenuThenReturnsToTheTitle() {
        Enter();
        Ready("Back");
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
        Program.Tap("Menu_Universe/Top/UFO");
        Program.Wait(1.0f);
        Program.Back();
        Program.Wait(1.0f);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
        // Back on the map itself returns to the title scene after the transition.
        Program.Back();
        Program.Wait(3.0f);
        Assert.Contains("scene Scene_Title", Program.Look());
        Assert.Equal(new[] { "Menu_Title" }, Menus());
    }

    [Fact]
    public void LockedStagesAndLevelsDoNothing() {
        Enter();
        // Stage 2 is locked here, so its card leaves the list on page 0.
        Program.Tap("Menu_Stage/StageList/Contents/UI_Stage[1]");
        Program.Wait(1.0f);
        Assert.Equal(0, StageMenu().StageList.GetCurrentPage());
        Program.Tap("Menu_Stage/Levels/Level2");
        // The swipe still reaches the locked stage 2 page, as in the swipe case, but its level 1
        // then opens nothing.
        Program.Drag(400.0f, 400.0f, 100.0f, 400.0f, 0.3f);
        Program.Wait(1.0f);
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1.0f);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage" }, Menus());
    }

    [Fact]
    public void TwoFingersOnTheStageListDoNotZoomAndReadyFreezesTheMap() {
        Enter();
        Vector3 aFrom = Camera.main.transform.position;
        // Y 400 lies on the stage list, where two fingers leave the camera as it was.
        Pinch(400.0f);
        Assert.Equal(aFrom, Camera.main.transform.position);
        Ready();
        // With Ready open, neither a swipe nor a pinch below the list changes the page or the
        // camera.
        Program.Drag(400.0f, 400.0f, 100.0f, 400.0f, 0.3f);
        Program.Wait(1.0f);
        Pinch(120.0f);
        Assert.Equal(0, StageMenu().StageList.GetCurrentPage());
        Assert.Equal(aFrom, Camera.main.transform.position);
    }

    [Fact]
    public void UnderTheStoreTheMapAndReadyTakeNoInputUntilItsBack() {
        Enter("GAME", REVIEWED, "STG", STAGE_2);
        Assert.True(Program.Tap("Menu_Universe/Top/Store"));
        Program.Wait(1.0f);
        // With the store open, the swipe leaves the list on page 0 even though stage 2 is
        // unlocked.
        Program.Drag(400.0f, 400.0f, 100.0f, 400.0f, 0.3f);
        Program.Wait(1.0f);
        Assert.Equal(0, StageMenu().StageList.GetCurrentPage());
        Assert.True(Program.Tap("Menu_Store/Top/Back"));
        Program.Wait(1.0f);
        Ready();
        Assert.True(Program.Tap("Menu_Universe/Top/Store"));
        Program.Wait(1.0f);
        // Tap returns false: Ready's Play takes no tap while the store is open, and takes it again
        // once the store is closed.
        Assert.False(Program.Tap("Menu_Ready/Center/Play"));
        Assert.True(Program.Tap("Menu_Store/Top/Back"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Program.Wait(3.0f);
        Assert.Contains("scene Scene_Puzzle", Program.Look());
    }

    [Fact]
    public void AnItemWithNoneOwnedOffersItsPurchaseInstead() {
        Enter();
        Ready("Item");
        // Item1 (Color Cut, ItemID.SUBTRUCT_COLOR) has none owned, so the tap opens the purchase
        // menu and does not mark the item for use.
        Assert.True(Program.Tap("Menu_ItemSelect/Center/Item1"));
        Program.Wait(1.0f);
        Assert.Contains("Menu_PurchaseItem", Menus());
        Assert.False(ST_Singleton<Items>.GetInstance().GetItem(ItemID.SUBTRUCT_COLOR).IsUse());
    }

    [Fact]
    public void ALockedUFOLeadsToTheUFOMenuAndBackToReady() {
        Enter();
        Ready("UFO");
        // With no UFO owned, UFO1's settings are hidden and an unlock button shows instead.
        Assert.False(Shown("Menu_UFOSettings/Center/UFO1/Settings"));
        Assert.True(Program.Tap("Menu_UFOSettings/Center/UFO1/Unlock"));
        Program.Wait(1.0f);
        // The UFO menu takes the stage menu's place; Back restores the stage menu with Ready over
        // it.
        Assert.Equal(new[] { "Menu_Universe", "Menu_UFO" }, Menus());
        Assert.Contains("Menu_UFO/Locked/PurchaseMessage: Invite 5 friends or buy it to get this UFO.", Program.Look());
        Program.Back();
        Program.Wait(1.0f);
        Assert.Equal(new[] { "Menu_Universe", "Menu_Stage", "Menu_Ready" }, Menus());
    }

    [Fact]
    public void UFOLevelsPastTheThirdAreChosenAndSetWithinTheStars() {
        // Twelve stars: levels 1-1, 1-2, 2-1 and 2-2 with three each.
        const string LEVEL = "\"Stage_002_Level_00{0}.Unlocked\":\"True\",\"Stage_002_Level_00{0}.Clear\":\"True\",\"Stage_002_Level_00{0}.Score\":\"4000\"";
        // TrimEnd removes SIX_STARS' closing brace so stage 2's pairs can be appended before a new
        // one; LEVEL's {0} takes the level number.
        string aStars = SIX_STARS.TrimEnd('}') + ",\"Stage_002.Unlocked\":\"True\"," + string.Format(LEVEL, 1) + "," + string.Format(LEVEL, 2) + "}";
        Enter("GAME", REVIEWED, "STG", aStars, "PR", "{\"BuyUFO_000.Unlocked\":\"True\"}");
        Program.Tap("Menu_Universe/Top/UFO");
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_UFO/LevelList/Contents/UI_UFO[4]"));
        Program.Wait(1.0f);
        // The fifth UFO level ([4]) needs 18, more than the 12 stars held, so Set takes no tap.
        // The fourth needs exactly 12 and is set, giving a speed of 7.
        Assert.Contains("Menu_UFO/Info/Need/Value: 18", Program.Look());
        Assert.False(Program.Tap("Menu_UFO/Info/Set"));
        Assert.True(Program.Tap("Menu_UFO/LevelList/Contents/UI_UFO[3]"));
        Program.Wait(1.0f);
        Assert.Contains("Menu_UFO/Info/Need/Value: 12", Program.Look());
        Assert.True(Program.Tap("Menu_UFO/Info/Set"));
        Assert.Contains("Menu_UFO/Info/Speed/Now: 7", Program.Look());
    }

    [Fact]
    public void NoToTheReviewOpensNothingAndIsNotAskedAgain() {
        Run aRun = Enter("STG", STAGE_2);
        Assert.True(Program.Tap("Dialog_Common/No"));
        Program.Wait(1.0f);
        Assert.DoesNotContain("OpenReview()", Activity.Calls);
        // No opens nothing, yet the question is still saved as answered.
        Assert.Contains("\"ReviewQuestion\":\"True\"", SaveFile(aRun));
    }

    [Fact]
    public void PlayWithoutEnergyOffersEnergyInstead() {
        // Zero energy with healing only just begun, so no point has been earned at entry.
        Enter("ENG", "{\"Value\":\"0\",\"IsHealing\":\"True\",\"Time\":\"" + DateTime.Now + "\"}");
        Ready("Play");
        Assert.Contains("scene Scene_Stage", Program.Look());
        // Play stays in the stage scene and opens the energy purchase menu instead of the puzzle.
        Assert.Contains("Menu_PurchaseEnergy", Menus());
    }
}
