/*
 * Drives the debug menu row by row, at the title and over a running puzzle, and checks the game's
 * singletons and the screen listing against what each row names. The constructor sets
 * DEVELOPMENT_BUILD to 1 and Dispose clears it, so each test starts as a development build unless
 * it clears the setting itself before starting. Open builds a run whose GAME section has the
 * language question answered, starts the title and touches the corner where the debug button is
 * hit. Tap and Value address rows under one shared path prefix, and the puzzle tests reach play
 * through Open, the title and the stage map first.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug menu, run as a development build (DEVELOPMENT_BUILD=1) unless a test says otherwise.
/// </summary>
public class DebugTests : IDisposable {
    /// <summary>
    /// Every row path starts here: Tap adds the row name, and Value adds the row name and its
    /// /Value child.
    /// </summary>
    private const string ROWS = "Menu_Debug/PageList/Contents/";

    /// <summary>
    /// xUnit makes a new instance of the class for each test, so the setting is made again before
    /// every test.
    /// </summary>
    public DebugTests() {
        Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", "1");
    }

    /// <summary>
    /// The setting belongs to the whole process, so it is cleared after each test to keep it from
    /// reaching tests of other classes.
    /// </summary>
    public void Dispose() {
        Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", null);
    }

    private static ST_DebugManager Manager() {
        return ST_Singleton<ST_DebugManager>.GetInstance();
    }

    /// <summary>
    /// Null both when the menu does not exist and when it has not booted, so the tests treat a
    /// closed menu and one still starting alike.
    /// </summary>
    private static T Menu<T>(string iName) where T : STEZ_Menu {
        T aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<T>(iName);
        return (aMenu != null && aMenu.IsBoot()) ? aMenu : null;
    }

    /// <summary>
    /// A drag that starts and ends at the same point over a tenth of a second, which the tests use
    /// as a single touch.
    /// </summary>
    private static void Touch(float iX, float iY) {
        Program.Drag(iX, iY, iX, iY, 0.1f);
    }

    /// <summary>
    /// A row of the debug menu pressed.
    /// </summary>
    private static bool Tap(string iRow) {
        return Program.Tap(ROWS + iRow);
    }

    /// <summary>
    /// The readout of a row.
    /// </summary>
    private static string Value(string iRow) {
        // Reads the SpriteText of the row's Value child, the text that the menu shows beside the
        // row.
        return ST_Singleton<ST_UIManager>.GetInstance().transform.Find(ROWS + iRow + "/Value").GetComponent<SpriteText>().Text;
    }

    /// <summary>
    /// The title (over the given save sections: name, JSON, ...) with the debug menu opened from
    /// its button in the bottom left corner.
    /// </summary>
    private static void Open(params string[] iSections) {
        Run aRun = new Run();
        // The GAME section is added after the caller's sections, which come as alternating name
        // and JSON strings, so the language question is always answered and never opens over the
        // title.
        aRun.Saved(iSections.Concat(new[] { "GAME", "{\"LanguageQuestion\":\"True\"}" }).ToArray());
        aRun.StartTitle();
        // (25, 25) is where the debug button is touched, both here and over the puzzle.
        Touch(25.0f, 25.0f);
    }

    /// <summary>
    /// Level 1-1 played with the tutorial off, then the debug menu opened over it.
    /// </summary>
    private static void OpenInPuzzle() {
        // With the TTR section's Enabled set to False the path through Start, the dialog, the
        // stage map and Ready is fixed; the waits add up to 16 seconds of game time.
        Open("TTR", "{\"Enabled\":\"False\"}");
        // Open leaves the debug menu open over the title, so it has to be closed before the
        // title's Start can be tapped.
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(4.0f);
        Assert.True(Program.Tap("Dialog_Common/OK"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Program.Wait(10.0f);
        // The debug menu is reopened over the puzzle only once play has started.
        Assert.True(ST_Singleton<PuzzleManager>.GetInstance().IsPlaying());
        Touch(25.0f, 25.0f);
    }

    [Fact]
    public void AReleaseHasNoDebugButton() {
        // Cleared again after the constructor set it, so this run starts as a release build.
        Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", null);
        Open();
        Assert.DoesNotContain("UI_DebugButton", Program.Look());
        Assert.False(Manager().IsDebugMenu());
    }

    [Fact]
    public void TheDebugButtonOpensTheDebugMenu() {
        Open();
        Assert.Contains("menu Menu_Debug", Program.Look());
        Assert.True(Manager().IsDebugMenu());
        // One tap sets the readout to True and unlocks every stage at once.
        Assert.True(Tap("Debug/UnlockAll"));
        Assert.Equal("True", Value("Debug/UnlockAll"));
        Assert.True(ST_Singleton<Stages>.GetInstance().GetStages().All(iStage => iStage.IsUnlocked()));
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Program.Wait(0.5f);
        Assert.False(Manager().IsDebugMenu());
        Assert.DoesNotContain("menu Menu_Debug", Program.Look());
        // Closing the menu keeps the unlock it made.
        Assert.True(ST_Singleton<Stages>.GetInstance().GetStages().All(iStage => iStage.IsUnlocked()));
    }

    [Fact]
    public void EachSwitchAndStepperChangesWhatItNames() {
        Open();
        Game aGame = ST_Singleton<Game>.GetInstance();
        Stages aStages = ST_Singleton<Stages>.GetInstance();
        DailyBonuses aBonuses = ST_Singleton<DailyBonuses>.GetInstance();
        Menu_Debug aMenu = Menu<Menu_Debug>("Menu_Debug");
        // Readers are lambdas rather than values, so each read after a tap sees the state at that
        // moment, even after the current stage or level has changed.
        Func<Stage.Level> aLevel = () => aStages.GetCurrent().GetCurrent();
        // The item and the UFO product that the menu has chosen, read from its readouts.
        Func<Item> aItem = () => ST_Singleton<Items>.GetInstance().GetItem((ItemID)int.Parse(Value("Player/ItemID").Substring(1, 3)));
        // The product checked is the one that the menu's readout names at the moment of reading.
        Func<bool> aPurchased = () => Player.GetMyself().IsPurchaseUFO(Value("Player/UFOProductID"));
        // Steppers go up and back down again, so nothing is left for the next run.
        var aRows = new (string, Func<object>)[] {
            ("Debug/UnlockAll", () => aStages.GetStages()[1].IsUnlocked()),
            ("Debug/DisableAds", () => aGame.IsDisableAds()),
            ("Debug/ShapeChange", () => aGame.IsShapeChange()),
            ("Debug/DebugMenuBG", () => aMenu.Background.enabled),
            ("Stage/StageUnlock", () => aStages.GetCurrent().IsUnlockRequest()),
            ("Stage/LevelUnlock", () => aLevel().IsUnlockRequest()),
            ("Stage/CurrentStage/Add", () => aStages.GetCurrent().ID),
            ("Stage/CurrentStage/Sub", () => aStages.GetCurrent().ID),
            ("Stage/CurrentLevel/Add", () => aLevel().GetLevel()),
            ("Stage/CurrentLevel/Sub", () => aLevel().GetLevel()),
            ("Stage/StarCount/Add", () => aLevel().GetStar()),
            ("Stage/StarCount/Add", () => aLevel().GetStar()),
            ("Stage/StarCount/Sub", () => aLevel().GetStar()),
            ("Stage/StarCount/Sub", () => aLevel().IsClear()),
            ("Stage/RemoveAllMode/Add", () => StrokeController.GetRemoveAllMode()),
            ("Stage/RemoveAllMode/Sub", () => StrokeController.GetRemoveAllMode()),
            ("Player/Energy/Add", () => ST_Singleton<EnergyManager>.GetInstance().GetEnergy()),
            ("Player/Energy/Sub", () => ST_Singleton<EnergyManager>.GetInstance().GetEnergy()),
            ("Player/ItemCount/Add", () => aItem().GetPossessCount()),
            ("Player/ItemID/Add", () => aItem()),
            ("Player/ItemID/Sub", () => aItem()),
            ("Player/DailyBonusPayable", () => aBonuses.GetPayableBonusCount()),
            ("Player/DailyBonusDay/Add", () => aBonuses.GetPayableBonusIndex()),
            ("Player/DailyBonusDay/Sub", () => aBonuses.GetPayableBonusIndex()),
            ("Player/GameClear", () => aGame.IsClear()),
            ("Player/GameClearProduction", () => aGame.IsClearProduction()),
            ("Player/UFOPurchased", () => aPurchased()),
            ("Player/UFOProductID/Add", () => Value("Player/UFOProductID")),
            ("Player/UFOProductID/Sub", () => Value("Player/UFOProductID")),
        };
        // Each row is tapped once and its reading must differ from the one before the tap. The
        // rows run in order, so a Sub after an Add brings the value back. For StarCount, two Adds
        // and a Sub each change the stars; the last Sub is read through IsClear, which must flip
        // as the stars fall from 1 to 0.
        foreach ((string aRow, Func<object> aRead) in aRows) {
            object aBefore = aRead();
            Assert.True(Tap(aRow), aRow);
            // Equals on the boxed readings compares ints, bools and strings by value; the row name
            // is the failure message.
            Assert.False(Equals(aBefore, aRead()), aRow);
        }
        // The stars went up twice and down twice, back to 0, while GameClear was tapped once and
        // stays True.
        Assert.Equal("0", Value("Stage/StarCount"));
        Assert.Equal("True", Value("Player/GameClear"));
        // The last two change what shows.
        Assert.True(Tap("Debug/DebugRender"));
        // DebugRender and HideDebugButton are checked on the screen listing rather than through
        // state.
        Assert.True(Tap("Debug/HideDebugButton"));
        // Half a second lets the overlay menu boot and the button leave the listing before it is
        // read.
        Program.Wait(0.5f);
        string aScreen = Program.Look();
        Assert.Contains("menu Menu_DebugRender", aScreen);
        Assert.DoesNotContain("ui UI_DebugButton", aScreen);
    }

    [Fact]
    public void ForceClearAndForceFailEndThePuzzle() {
        OpenInPuzzle();
        // The forced clear stops play at once, while the debug menu is still open over the puzzle.
        Assert.True(Tap("Stage/ForceFinish/Clear"));
        Assert.False(ST_Singleton<PuzzleManager>.GetInstance().IsPlaying());
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        // Eight seconds covers the end of the puzzle up to the result menu.
        Program.Wait(8.0f);
        Assert.NotNull(Menu<Menu_Result>("Menu_Result"));
        Assert.True(ST_Singleton<PuzzleManager>.GetInstance().GetMission().IsClear());

        Assert.True(Program.Tap("Menu_Result/Retry"));
        Program.Wait(10.0f);
        // Ten seconds lets Retry reach play again before the debug menu is reopened over it.
        Touch(25.0f, 25.0f);
        // The forced clear before this spent no energy, so the failure alone takes a fresh save's
        // 5 down to 4.
        Assert.True(Tap("Stage/ForceFinish/Failed"));
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Program.Wait(8.0f);
        Assert.NotNull(Menu<Menu_Result>("Menu_Result"));
        Assert.False(ST_Singleton<PuzzleManager>.GetInstance().GetMission().IsClear());
        // A failure costs one energy.
        Assert.Equal(4, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
    }

    [Fact]
    public void ResetGameStartsOverAtTheTitleFromEmptySaveData() {
        // The TTR flag and an ENG value of 9 are saved state that the reset must throw away; each
        // is checked back at its default afterwards.
        Open("TTR", "{\"Enabled\":\"False\",\"Flag_000\":\"True\"}", "ENG", "{\"Value\":\"9\"}");
        Assert.True(Tap("Debug/ResetGame"));
        // Five seconds covers the reset's return to the title scene.
        Program.Wait(5.0f);
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Title", aScreen);
        // The language is asked again, the energy is full and the tutorial is asked for again.
        Assert.Contains("menu Menu_Language", aScreen);
        // The debug menu is gone after the reset, from the screen and from the manager alike.
        Assert.DoesNotContain("menu Menu_Debug", aScreen);
        Assert.False(Manager().IsDebugMenu());
        Assert.Equal(5, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Assert.True(ST_Singleton<TutorialManager>.GetInstance().IsEnabled());
        Assert.False(ST_Singleton<TutorialManager>.GetInstance().IsFinish(TutorialPhase.START_QUESTION));
    }

    [Fact]
    public void AllStarsClearsEveryLevelWithThreeStars() {
        Open();
        // One tap gives every level of every stage three stars, and each stage then counts as
        // perfect.
        Assert.True(Tap("Debug/GetAllStars"));
        Stage[] aStages = ST_Singleton<Stages>.GetInstance().GetStages();
        Assert.All(aStages.SelectMany(iStage => iStage.Levels), iLevel => Assert.Equal(3, iLevel.GetStar()));
        Assert.All(aStages, iStage => Assert.True(iStage.IsPerfect()));
    }

    [Fact]
    public void TheRenderOverlayShowsTheFrameRateAndTheTouches() {
        Open();
        Assert.True(Tap("Debug/DebugRender"));
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Program.Wait(1.0f);
        Menu_DebugRender aRender = Menu<Menu_DebugRender>("Menu_DebugRender");
        // The test expects both the set and the measured frame rate at 60.00, since frames are
        // stepped at a fixed length.
        Assert.Equal("60.00", aRender.FPSDefine.Text);
        Assert.Equal("60.00", aRender.FPSReal.Text);
        // A finger held down over a refresh.
        for (int i = 0; i < 40; ++i) {
            // The touch list is rebuilt every frame: Began on the first of the 40 frames,
            // Stationary on the others, so the overlay sees one finger held down.
            Input.Touches.Clear();
            Input.Touches.Add(new UnityEngine.Touch { fingerId = 0, position = new Vector2(300.0f, 500.0f), phase = (i == 0) ? TouchPhase.Began : TouchPhase.Stationary });
            Engine.Step();
        }
        Assert.Equal("1", aRender.TouchCount.Text);
        Assert.StartsWith("FingerID[0] Phase[Stationary]", aRender.Touches[0].Text);
        // With the finger lifted, a second of frames lets the overlay refresh to no touches.
        Input.Touches.Clear();
        Program.Wait(1.0f);
        Assert.Equal("0", aRender.TouchCount.Text);
        // The debug button is still reached through the overlay, and tapping DebugRender again
        // takes the overlay menu away.
        Touch(25.0f, 25.0f);
        Assert.True(Tap("Debug/DebugRender"));
        Program.Wait(0.5f);
        Assert.Null(Menu<Menu_DebugRender>("Menu_DebugRender"));
    }
}
