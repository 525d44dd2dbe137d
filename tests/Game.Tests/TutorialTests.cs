using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : System.IDisposable {
    /// <summary>
    /// What the screen showed with the last message.
    /// </summary>
    private static string sScreen;

    public void Dispose() {
        System.Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", null);
    }

    private static string Text(string iKey) {
        return ST_Singleton<ST_GameStrings>.GetInstance().GetString(iKey);
    }

    private static TutorialManager Tutorial() {
        return ST_Singleton<TutorialManager>.GetInstance();
    }

    private static T Menu<T>(string iName) where T : STEZ_Menu {
        T aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<T>(iName);
        return (aMenu != null && aMenu.IsBoot()) ? aMenu : null;
    }

    /// <summary>
    /// Lets the game run until iIs holds, for at most iSeconds; whether it came to hold.
    /// </summary>
    private static bool Until(System.Func<bool> iIs, float iSeconds) {
        for (float aSeconds = 0.0f; aSeconds < iSeconds && !iIs(); aSeconds += Engine.FrameSeconds) {
            Engine.Step();
        }
        return iIs();
    }

    private static bool IsPlaying() {
        PuzzleManager aPuzzle = ST_Singleton<PuzzleManager>.GetInstance();
        return aPuzzle != null && aPuzzle.IsPlaying();
    }

    private static void Touch() {
        Program.Drag(20.0f, 780.0f, 20.0f, 780.0f, 0.1f);
    }

    /// <summary>
    /// The title, over the given save sections (name, JSON, ...).
    /// </summary>
    private static void StartTitle(params string[] iSections) {
        // A new process's random numbers, so the meteors come as they do at a fresh start.
        Random.seed = 0;
        Run aRun = new Run();
        if (iSections.Length > 0) {
            aRun.Saved(iSections);
        }
        aRun.StartTitle();
    }

    /// <summary>
    /// A new player's title, through the language question, with the tutorial question answered.
    /// </summary>
    private static void Answer(string iAnswer) {
        StartTitle();
        Program.Tap("Menu_Language/OK");
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(0.5f);
        Assert.True(Program.Tap("Dialog_Common/" + iAnswer));
        Program.Wait(1.0f);
    }

    /// <summary>
    /// From the title to the stage screen, past the first visit's message.
    /// </summary>
    private static void EnterStages() {
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(4.0f);
        Assert.True(Program.Tap("Dialog_Common/OK"));
        Program.Wait(1.0f);
    }

    /// <summary>
    /// The tutorial's messages iFrom to iTo, each waited for and touched away in turn.
    /// </summary>
    private static void Messages(string iTutorial, int iFrom, int iTo, float iSeconds = 10.0f) {
        for (int i = iFrom; i <= iTo; ++i) {
            Assert.True(Until(() => Menu<Dialog_Tutorial>("Dialog_Tutorial") != null, iSeconds), "no message " + i);
            Dialog_Tutorial aDialog = Menu<Dialog_Tutorial>("Dialog_Tutorial");
            sScreen = Program.Look();
            Assert.Equal(Text(string.Format("Tutorial_{0}_Message{1:000}", iTutorial, i)), aDialog.Message.Text + aDialog.ImageMessage.Text);
            Program.Wait(0.6f);
            Touch();
            Assert.True(Until(() => Menu<Dialog_Tutorial>("Dialog_Tutorial") == null, 0.5f));
            Program.Wait(0.2f);
        }
    }

    /// <summary>
    /// The names of the feature pages shown before play starts, each touched away.
    /// </summary>
    private static List<string> Pages() {
        List<string> aNames = new List<string>();
        while (Until(() => Menu<UI_TutorialPage>("UI_TutorialPage") != null || IsPlaying(), 15.0f) && !IsPlaying()) {
            aNames.Add(Menu<UI_TutorialPage>("UI_TutorialPage").Name.Text);
            Program.Wait(1.2f);
            Touch();
            Program.Wait(0.5f);
        }
        return aNames;
    }

    /// <summary>
    /// A stroke over three meteors of one colour, each within reach of the last, aimed as a player
    /// aims it: through a point of each where it is the first thing a touch meets. It waits (up to
    /// ten seconds) for three such meteors to be in view.
    /// </summary>
    private static void Link() {
        Vector2[] aPoints = null;
        Assert.True(Until(() => (aPoints = Aim()) != null, 10.0f), "no three meteors of one colour to link");
        // One finger through the three, ten frames a leg.
        for (int i = 0; i <= 20; ++i) {
            Vector2 aPosition = (i == 20) ? aPoints[2] : Vector2.Lerp(aPoints[i / 10], aPoints[i / 10 + 1], (i % 10) / 10.0f);
            Input.Touches.Clear();
            Input.Touches.Add(new Touch { fingerId = 0, position = aPosition, phase = (i == 0) ? TouchPhase.Began : (i == 20) ? TouchPhase.Ended : TouchPhase.Moved });
            Engine.Step();
        }
        Input.Touches.Clear();
        Engine.Step();
    }

    private static Vector2[] Aim() {
        Camera aCamera = ST_Singleton<CameraController>.GetInstance().GetCamera();
        int aMask = ST_Unity.GetLayerMask(Layer.PLANET, Layer.METEOR);
        Dictionary<MeteorController, Vector2> aSeen = new Dictionary<MeteorController, Vector2>();
        foreach (MeteorController aMeteor in ST_Singleton<PuzzleManager>.GetInstance().GetMeteorManager().GetMeteors().Where(iMeteor => iMeteor.IsFloating())) {
            for (int aTurn = 0; aTurn < 9 && !aSeen.ContainsKey(aMeteor); ++aTurn) {
                Vector2 aPoint = (Vector2)aCamera.WorldToScreenPoint(aMeteor.transform.position) + new Vector2(Mathf.Cos(aTurn), Mathf.Sin(aTurn)) * ((aTurn == 0) ? 0.0f : 20.0f);
                RaycastHit aHit;
                if (Physics.Raycast(aCamera.ScreenPointToRay(aPoint), out aHit, 1000.0f, aMask) && aHit.rigidbody != null && aHit.rigidbody.GetComponent<MeteorController>() == aMeteor) {
                    aSeen[aMeteor] = aPoint;
                }
            }
        }
        // The stroke's reach from a linked meteor, less a little for the meteors' drift.
        float aReach = ST_Singleton<PuzzleManager>.GetInstance().GetStroke().SelectableRadius - 0.05f;
        foreach (MeteorController aMiddle in aSeen.Keys) {
            MeteorController[] aEnds = aSeen.Keys.Where(iMeteor => iMeteor != aMiddle && iMeteor.Color == aMiddle.Color
                && (iMeteor.transform.position - aMiddle.transform.position).magnitude < aReach + aMiddle.GetRadius()).ToArray();
            if (aEnds.Length >= 2) {
                return new[] { aSeen[aEnds[0]], aSeen[aMiddle], aSeen[aEnds[1]] };
            }
        }
        return null;
    }

    [Fact]
    public void YesGuidesANewPlayerThroughTheTitleTheStagesAndTheFirstPuzzle() {
        Answer("Yes");
        // Title: only Start answers, under the tap guide.
        Assert.Contains("ui UI_Tutorial_Tap", Program.Look());
        Assert.False(Program.Tap("Menu_Title/Credit"));
        EnterStages();
        // Stage 1: the screen's parts one by one, then each step waits for the tap it guides to.
        Messages("Stage1", 0, 1);
        Assert.True(Until(() => Program.Look().Contains("ui UI_Tutorial_SwipeLeft"), 1.0f));
        Messages("Stage1", 2, 5);
        Assert.True(Until(() => Program.Look().Contains("ui UI_Tutorial_Tap"), 1.0f));
        Assert.False(Program.Tap("Menu_Universe/Top/Store"));
        Assert.False(Program.Tap("Menu_Stage/Top/EnergyLocator/UI_Energy"));
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Messages("Stage1", 6, 12);
        Assert.False(Program.Tap("Menu_Ready/Center/Play"));
        Assert.True(Program.Tap("Menu_Ready/Center/Item"));
        Program.Wait(1.0f);
        Assert.False(Program.Tap("Menu_ItemSelect/Center/Item2"));
        Assert.True(Program.Tap("Menu_ItemSelect/Center/Item1"));
        Messages("Stage1", 13, 13);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        // Puzzle: the tutorial waits for a stroke, then for the sweeper, then plays a round.
        Messages("Puzzle", 0, 1);
        Assert.Contains("ui UI_Tutorial_SwipeRight01", sScreen);
        Assert.False(Until(() => Menu<Dialog_Tutorial>("Dialog_Tutorial") != null, 3.0f));
        Link();
        Messages("Puzzle", 2, 5);
        Assert.Contains("(off)", Program.Look().Split('\n').First(iLine => iLine.Contains("Menu_Puzzle/Pause")));
        Assert.True(Program.Tap("Menu_Puzzle/VanishMeteor"));
        Messages("Puzzle", 6, 10);
        Messages("Puzzle", 11, 12, 90.0f);
        Assert.NotNull(Menu<Menu_Result>("Menu_Result"));
        Assert.False(Program.Tap("Menu_Result/Retry"));
        Assert.True(Program.Tap("Menu_Result/Stage"));
        // Stage 2: one of each item, and the tutorial is over.
        Messages("Stage2", 0, 1);
        Program.Wait(1.0f);
        Assert.All(ST_Singleton<Items>.GetInstance().GetItems(), iItem => Assert.Equal(1, iItem.GetPossessCount()));
        Assert.True(Tutorial().IsFinishDirect(TutorialPhase.FINISH));
        Assert.DoesNotContain("(off)", Program.Look());
    }

    [Fact]
    public void NoTurnsTheTutorialOff() {
        Answer("No");
        Assert.False(Tutorial().IsEnabled());
        EnterStages();
        Program.Wait(2.0f);
        string aScreen = Program.Look();
        Assert.DoesNotContain("Dialog_Tutorial", aScreen);
        Assert.DoesNotContain("(off)", aScreen);
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Assert.True(Until(IsPlaying, 15.0f));
        Assert.Null(Menu<Dialog_Tutorial>("Dialog_Tutorial"));
    }

    [Fact]
    public void FeaturePagesShowOnceBeforeTheLevelThatBringsThem() {
        // The debug menu is there in a development build only.
        System.Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", "1");
        Answer("No");
        EnterStages();
        // Level 2-2, opened with the debug menu's unlock-all, brings hard meteors.
        Program.Drag(25.0f, 25.0f, 25.0f, 25.0f, 0.1f);
        Assert.True(Program.Tap("Menu_Debug/PageList/Contents/Debug/UnlockAll"));
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Stage/StageList/Contents/UI_Stage[1]"));
        Program.Wait(2.0f);
        Assert.True(Program.Tap("Menu_Stage/Levels/Level2"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Assert.Equal(new[] { Text("Tutorial_Name_000") }, Pages().ToArray());
        // Failed on purpose from the debug menu and retried, the level starts without it.
        Program.Drag(25.0f, 25.0f, 25.0f, 25.0f, 0.1f);
        Assert.True(Program.Tap("Menu_Debug/PageList/Contents/Stage/ForceFinish/Failed"));
        Assert.True(Program.Tap("Menu_Debug/Top/Close"));
        Assert.True(Until(() => Menu<Menu_Result>("Menu_Result") != null, 15.0f));
        Program.Wait(3.0f);
        Assert.True(Program.Tap("Menu_Result/Retry"));
        Assert.Empty(Pages());
        Assert.True(IsPlaying());
    }

    [Fact]
    public void EachFeaturePageFollowsTheLevelData() {
        Answer("No");
        Stages aStages = ST_Singleton<Stages>.GetInstance();
        // Hard meteors come first with 3-2's waves, so 4-1 shows only its volcano.
        var aExpected = new[] {
            new { Stage = 2, Level = 3, Pages = new[] { 1, 4 } },
            new { Stage = 3, Level = 1, Pages = new[] { 3, 2 } },
            new { Stage = 3, Level = 2, Pages = new[] { 0, 5 } },
            new { Stage = 4, Level = 1, Pages = new[] { 6 } },
            new { Stage = 4, Level = 3, Pages = new int[0] },
        };
        foreach (var aCase in aExpected) {
            Stage aStage = aStages.GetStages().First(iStage => iStage.ID == aCase.Stage);
            aStages.SetCurrent(aStage);
            aStage.SetCurrent(aStage.GetLevel(aCase.Level));
            ST_Singleton<ST_SceneManager>.GetInstance().RequestScene(Scene.PUZZLE, true);
            Program.Wait(1.0f);
            Assert.Equal(aCase.Pages.Select(iPage => Text(string.Format("Tutorial_Name_{0:000}", iPage))).ToArray(), Pages().ToArray());
        }
    }

    [Fact]
    public void AnUnfinishedTutorialGoesOnFromItsPhaseAfterARestart() {
        // Question, title, stage 1 and the first visit's message done: the first puzzle is next.
        StartTitle("GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"True\",\"Flag_000\":\"True\",\"Flag_001\":\"True\",\"Flag_002\":\"True\",\"Flag_013\":\"True\"}");
        Assert.DoesNotContain("(off)", Program.Look().Replace("Menu_Title/GameGroup/Game (off)", ""));
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(4.0f);
        Assert.DoesNotContain("Dialog_Tutorial", Program.Look());
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Messages("Puzzle", 0, 1);
    }

    [Fact]
    public void NoStrokeStartsWhileStrokesAreSwitchedOff() {
        StartTitle("GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"False\"}");
        EnterStages();
        Assert.True(Program.Tap("Menu_Stage/Levels/Level1"));
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Ready/Center/Play"));
        Assert.True(Until(IsPlaying, 15.0f));
        // The meteors close in on the planet first.
        Program.Wait(6.0f);
        PuzzleManager aPuzzle = ST_Singleton<PuzzleManager>.GetInstance();
        aPuzzle.GetStroke().SetEnabled(false);
        Link();
        Program.Wait(2.0f);
        Assert.Equal(0, aPuzzle.GetScore());
        aPuzzle.GetStroke().SetEnabled(true);
        Link();
        Program.Wait(2.0f);
        Assert.True(aPuzzle.GetScore() > 0);
    }
}
