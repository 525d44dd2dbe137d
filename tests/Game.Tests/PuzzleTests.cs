/*
 * Plays puzzle levels through the real input path and checks the game's singletons, the screen
 * listing and the save file afterwards. Enter writes a save for a returning player, starts at the
 * title and taps Start; Opened and the item and UFO fragments extend that save, and LoggedIn
 * starts the local game server and sets the host map before calling Enter. Chain and Extend search
 * the current meteors for a sequence a finger can follow, and Stroke feeds it in one touch per
 * frame. Until and PlayUntil step frames in game time, and Dispose stops recording and the server
 * so neither reaches the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The puzzle scene played from the stage select: preparation, strokes and what they leave, the special meteors, the
/// UFOs, the missions and the result, pause, the remove-all item and recording. Strokes go through meteors picked from
/// the game's state (floating, in view, within linking reach of each other), so they do not hang on one layout.
/// </summary>
public class PuzzleTests : IDisposable {
    /// <summary>
    /// Read through Shown, which joins the texts of the score's characters.
    /// </summary>
    private const string SCORE = "Menu_Puzzle/Score";
    private const string CHAIN = "Menu_Puzzle/Chain/Value/UI_Production_Chain/Value";
    /// <summary>
    /// Fragments begin with a comma because Enter appends them after the DB section inside the
    /// save's outer object; ' stands for " until Enter replaces it.
    /// </summary>
    private const string COLOUR_CUT = ",'ITEM':{'Item_001.PossessCount':'1','Item_001.Use':'True'}";
    /// <summary>
    /// Unlocks the first UFO slot with a green UFO, which appears in the puzzle as UFO_001_GREEN.
    /// </summary>
    private const string GREEN_UFO = ",'PR':{'BuyUFO_000.Unlocked':'True','UFO_000.ID':'1','UFO_000.Color':'GREEN'}";

    /// <summary>
    /// Everyplay.StopRecording runs after every test; the server and the two settings pointing the
    /// game at it are reset only when LoggedIn started it.
    /// </summary>
    public void Dispose() {
        Everyplay.StopRecording();
        if (GameServer.IsRunning) {
            GameServer.Stop();
            Environment.SetEnvironmentVariable("FACEBOOK_WORLD", null);
            Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, null);
        }
    }

    /// <summary>
    /// A phone that has played before (language chosen, review answered, tutorial off and every puzzle page seen,
    /// first stage visit and today's bonus done) plus iSaved (more save sections, JSON with ' for "), started and
    /// taken from the title into the stages; iAtTitle runs at the title.
    /// </summary>
    private static Run Enter(string iSaved = "", Action iAtTitle = null) {
        Run aRun = new Run();
        // Flags 006 to 013: Range(6, 8) gives eight numbers from 6, each formatted to three
        // digits.
        string aFlags = string.Join(",", Enumerable.Range(6, 8).Select(i => "'Flag_" + i.ToString("000") + "':'True'"));
        // The DB date is today, so on start-up the bonus owes nothing (as DailyBonusTests shows
        // for the same day) and no bonus dialog stands in the way to the stages.
        string aSaved = "{'GAME':{'LanguageQuestion':'True','ReviewQuestion':'True'},'TTR':{'Enabled':'False'," + aFlags + "},"
            + "'DB':{'LastDate':'" + DateTime.Now.Date + "','Count':'0','Index':'0'}" + iSaved + "}";
        // Written straight to the run's folder, with every ' turned into ", before the title
        // starts.
        File.WriteAllText(Path.Combine(aRun.Folder, "GameData.json"), aSaved.Replace('\'', '"'));
        aRun.StartTitle();
        iAtTitle?.Invoke();
        // Three seconds after Start are waited to reach the stage map.
        Tap("Menu_Title/Start", 3.0f);
        return aRun;
    }

    /// <summary>
    /// The save section that opens stage iStage and its level iLevel and makes the stage the current one.
    /// </summary>
    private static string Opened(int iStage, int iLevel) {
        // {{ and }} are literal braces in the format; Opened(2, 1) gives
        // ,'STG':{'Current':'2','Stage_002.Unlocked':'True','Stage_002_Level_001.Unlocked':'True'}.
        return string.Format(",'STG':{{'Current':'{0}','Stage_{0:000}.Unlocked':'True','Stage_{0:000}_Level_{1:000}.Unlocked':'True'}}", iStage, iLevel);
    }

    /// <summary>
    /// With the game server and Facebook world of SocialTests (the friends Ann and Bob play), logged in at the title.
    /// </summary>
    private static Run LoggedIn(string iSaved = "") {
        // World.json is taken from the folder that the test binaries run from.
        Environment.SetEnvironmentVariable("FACEBOOK_WORLD", Path.Combine(AppContext.BaseDirectory, "World.json"));
        // The server starts before the host map is set, since the map comes from the running
        // server's HostMap.
        GameServer.Start(0, null);
        Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, GameServer.HostMap);
        // Both world ids are bound to player names in the server's store before the game logs in,
        // so they can be found as friends.
        GameServer.Store.Bind("FACEBOOK", "100000000000002", "Ann", 0);
        GameServer.Store.Bind("FACEBOOK", "100000000000003", "Bob", 0);
        // Log in runs at the title through Enter's iAtTitle, after the title has started and
        // before Start is tapped.
        return Enter(iSaved, () => {
            Tap("Menu_Title/Facebook/LogIn", 1.0f);
            Tap("Dialog_Common/OK", 1.0f);
        });
    }

    /// <summary>
    /// Ready for level iLevel of the current stage, Play, and the intro until play starts.
    /// </summary>
    private static void Play(int iLevel) {
        Tap("Menu_Stage/Levels/Level" + iLevel, 1.0f);
        Tap("Menu_Ready/Center/Play");
        // Puzzle() is checked for null before IsPlaying, as the puzzle may not exist yet while the
        // scene loads.
        Assert.True(Until(() => Puzzle() != null && Puzzle().IsPlaying(), 10.0f), "play starts");
    }

    private static void Tap(string iPath, float iSeconds = 0.5f) {
        // The path is the assertion's message, so a failed tap names its button.
        Assert.True(Program.Tap(iPath), iPath);
        Program.Wait(iSeconds);
    }

    /// <summary>
    /// Runs frames until the condition holds or iSeconds of game time have passed; whether it holds.
    /// </summary>
    private static bool Until(Func<bool> iCondition, float iSeconds) {
        // Time is counted as frames times Engine.FrameSeconds, not real time, so at most iSeconds
        // / FrameSeconds frames run; the condition is checked before each frame, and one already
        // true steps none.
        for (float aSeconds = 0.0f; aSeconds < iSeconds && !iCondition(); aSeconds += Engine.FrameSeconds) {
            Engine.Step();
        }
        // Checked once more after the loop, so a condition that became true on the last frame
        // still counts.
        return iCondition();
    }

    /// <summary>
    /// Plays on until play time reaches iSeconds.
    /// </summary>
    private static void PlayUntil(float iSeconds) {
        // The limit is iSeconds plus 10 seconds of frames, room for play time to catch up with any
        // intro or pause.
        Assert.True(Until(() => Puzzle().GetTime() >= iSeconds, iSeconds + 10.0f), "play time " + iSeconds);
    }

    /// <summary>
    /// The number or text that an STEZ_String shows: its characters' texts in order.
    /// </summary>
    private static string Shown(string iPath) {
        // Listing lines for texts start with two spaces, text and the path; each character's text
        // follows ": ".
        string aStart = "  text " + iPath + "/";
        // Characters are joined in listing order, so a chain of 3 reads 03 and a clock at one
        // minute reads 01 and 00.
        return string.Concat(Program.Look().Split('\n').Where(iLine => iLine.StartsWith(aStart)).Select(iLine => iLine.Substring(iLine.IndexOf(": ") + 2).Trim()));
    }

    /// <summary>
    /// Whether the screen shows the line within iSeconds of game time.
    /// </summary>
    private static bool Seen(string iLine, float iSeconds) {
        return Until(() => Program.Look().Contains(iLine), iSeconds);
    }

    private static bool IsResult() {
        Menu_Result aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Result>("Menu_Result", false);
        // The result counts as shown only once it has booted and its production, such as the score
        // counting up, is over.
        return aMenu != null && aMenu.IsBoot() && !aMenu.IsProduction();
    }

    private static PuzzleManager Puzzle() {
        return ST_Singleton<PuzzleManager>.GetInstance();
    }

    private static int Energy() {
        return ST_Singleton<EnergyManager>.GetInstance().GetEnergy();
    }

    private static List<MeteorController> Meteors() {
        // Null entries in the manager's list are dropped, so every helper can read the meteors'
        // members directly.
        return Puzzle().GetMeteorManager().GetMeteors().Where(iMeteor => iMeteor != null).ToList();
    }

    private static List<MeteorController> Floating(MeteorType iType) {
        return Meteors().Where(iMeteor => iMeteor.Type == iType && iMeteor.IsFloating()).ToList();
    }

    private static List<T> Objects<T>() where T : Component {
        // Only components whose game object is active in the hierarchy count.
        return Engine.GetObjects().Select(iObject => iObject.GetComponent<T>()).Where(iComponent => iComponent != null && iComponent.gameObject.activeInHierarchy).ToList();
    }

    private static Vector2 Screen(MeteorController iMeteor) {
        return Camera.main.WorldToScreenPoint(iMeteor.transform.position);
    }

    /// <summary>
    /// The meteor's radius on the screen.
    /// </summary>
    private static float Size(MeteorController iMeteor) {
        // A point one radius along the camera's up axis is projected; its screen distance from the
        // centre's projection is the radius in pixels.
        return ((Vector2)Camera.main.WorldToScreenPoint(iMeteor.transform.position + Camera.main.transform.up * iMeteor.GetRadius()) - Screen(iMeteor)).magnitude;
    }

    private static float Distance(MeteorController iA, MeteorController iB) {
        // Distance in world units, the same unit as GetRadius and the reach that Extend allows.
        return (iA.transform.position - iB.transform.position).magnitude;
    }

    /// <summary>
    /// On the screen (clear of the top and bottom bars) and the first thing a touch on its centre hits, as the
    /// stroke's ray does.
    /// </summary>
    private static bool InView(MeteorController iMeteor) {
        Vector3 aPoint = Camera.main.WorldToScreenPoint(iMeteor.transform.position);
        RaycastHit aHit;
        // z above 0 puts the meteor in front of the camera; 10 to 470 across and 60 to 640 up keep
        // it clear of the edges and the bars. The ray meets only the PLANET and METEOR layers, so
        // a meteor behind the planet or behind another meteor fails.
        return aPoint.z > 0.0f && aPoint.x > 10.0f && aPoint.x < 470.0f && aPoint.y > 60.0f && aPoint.y < 640.0f
            && Physics.Raycast(Camera.main.ScreenPointToRay(aPoint), out aHit, Mathf.Infinity, ST_Unity.GetLayerMask(Layer.PLANET, Layer.METEOR))
            && aHit.rigidbody != null && aHit.rigidbody.gameObject == iMeteor.gameObject;
    }

    /// <summary>
    /// iCount floating meteors in view that a stroke takes: the first accepted by iFirst (by default a normal one),
    /// each next within reach of the one before and a normal one of the first one's colour (after a black hole or a
    /// UFO request, one normal meteor of any colour), and placed so that the finger's way passes neither the meteor
    /// before the last (which takes the last link back) nor another that the last could link; all together accepted
    /// by iWhole. Null when there are none.
    /// </summary>
    private static List<MeteorController> Chain(int iCount, Func<MeteorController, bool> iFirst = null, Func<List<MeteorController>, bool> iWhole = null) {
        // Candidates are floating meteors in view, as InView decides, whose GetScore is 0.
        List<MeteorController> aMeteors = Meteors().Where(iMeteor => iMeteor.IsFloating() && iMeteor.GetScore() == 0 && InView(iMeteor)).ToList();
        // Each first meteor allowed by iFirst is tried in turn; the first whose chain Extend
        // completes is returned.
        foreach (MeteorController aFirst in aMeteors.Where(iFirst ?? (iMeteor => iMeteor.Type == MeteorType.NORMAL))) {
            List<MeteorController> aChain = new List<MeteorController> { aFirst };
            if (Extend(aChain, aMeteors, iCount, iWhole ?? (iChain => true))) {
                return aChain;
            }
        }
        return null;
    }

    private static bool Extend(List<MeteorController> iChain, List<MeteorController> iMeteors, int iCount, Func<List<MeteorController>, bool> iWhole) {
        // At iCount meteors iWhole decides, and a rejection sends the search back into the other
        // choices.
        if (iChain.Count == iCount) {
            return iWhole(iChain);
        }
        MeteorController aLast = iChain[iChain.Count - 1];
        MeteorController aBefore = (iChain.Count > 1) ? iChain[iChain.Count - 2] : null;
        // The first meteor's colour rules the whole chain; NONE, as for a black hole or a UFO
        // request, allows just one more meteor, of any colour.
        MeteorColor aColour = iChain[0].Color;
        // Reach is under 0.9 × (1.5 + the last meteor's radius): with a radius of 0.5 that is
        // under 1.8. Candidates come nearest first, so short links are tried before long ones, and
        // the list is copied so the chain can change inside the loop.
        foreach (MeteorController aNext in iMeteors.Where(iMeteor => !iChain.Contains(iMeteor) && iMeteor.Type == MeteorType.NORMAL
                && (aColour == MeteorColor.NONE ? iChain.Count == 1 : iMeteor.Color == aColour) && Distance(iMeteor, aLast) < (1.5f + aLast.GetRadius()) * 0.9f)
                .OrderBy(iMeteor => Distance(iMeteor, aLast)).ToList()) {
            // A candidate is skipped if the finger's screen way from the last meteor to it passes
            // within a meteor's screen radius plus 4 pixels of either the meteor before the last
            // or another meteor of the chain's colour, not hard or diamond, within 2.2 of the
            // last.
            if (iMeteors.Any(iOther => iOther != aNext && (iOther == aBefore || !iChain.Contains(iOther) && iOther.Color == aColour && Distance(iOther, aLast) < 2.2f
                    && iOther.Type != MeteorType.HARD && iOther.Type != MeteorType.DIAMOND)
                    && Off(Screen(iOther), Screen(aLast), Screen(aNext)) < Size(iOther) + 4.0f)) {
                continue;
            }
            // Taken, then the chain is extended from it; a dead end below returns false.
            iChain.Add(aNext);
            if (Extend(iChain, iMeteors, iCount, iWhole)) {
                return true;
            }
            // Backtracks: the candidate is removed and the next nearest one is tried.
            iChain.RemoveAt(iChain.Count - 1);
        }
        return false;
    }

    /// <summary>
    /// How far the point is from the segment.
    /// </summary>
    private static float Off(Vector2 iPoint, Vector2 iFrom, Vector2 iTo) {
        Vector2 aWay = iTo - iFrom;
        // The point's projection as a fraction of the segment, clamped to 0..1 so the nearest
        // point stays on the segment; the floor of 0.0001 keeps a zero-length segment from
        // dividing by zero. From (0,0) to (10,0), the point (5,3) projects at 0.5 and lies 3 away.
        float aAlong = Mathf.Clamp01(Vector3.Dot(iPoint - iFrom, aWay) / Mathf.Max(aWay.sqrMagnitude, 0.0001f));
        return (iFrom + aWay * aAlong - iPoint).magnitude;
    }

    /// <summary>
    /// A chain (see Chain) found now or within iSeconds of play, stroked; its meteors.
    /// </summary>
    private static List<MeteorController> Stroke(int iCount, Func<MeteorController, bool> iFirst = null, Func<List<MeteorController>, bool> iWhole = null, float iSeconds = 20.0f) {
        List<MeteorController> aChain = null;
        // The search runs again every frame until a chain exists, since the meteors move and land.
        Assert.True(Until(() => (aChain = Chain(iCount, iFirst, iWhole)) != null, iSeconds), "a chain of " + iCount + " in view");
        Stroke(aChain);
        return aChain;
    }

    /// <summary>
    /// One finger put on the first meteor, moved to each next in a tenth of a second (as Program.Drag moves it, a
    /// frame at a time) and lifted.
    /// </summary>
    private static void Stroke(List<MeteorController> iMeteors) {
        // The previous point is passed as iLast each time, so deltaPosition is the finger's move
        // since the frame before.
        Vector2 aLast = Screen(iMeteors[0]);
        Touch(aLast, aLast, TouchPhase.Began);
        foreach (MeteorController aMeteor in iMeteors.Skip(1)) {
            Vector2 aFrom = aLast;
            // Six frames a link, each a sixth more of the way, with the target's screen point read
            // again each frame as the meteor moves.
            for (int aFrame = 1; aFrame <= 6; ++aFrame) {
                Vector2 aPoint = Vector2.Lerp(aFrom, Screen(aMeteor), aFrame / 6.0f);
                Touch(aPoint, aLast, TouchPhase.Moved);
                aLast = aPoint;
            }
        }
        Touch(aLast, aLast, TouchPhase.Ended);
        // The list is cleared and one more frame stepped, so the game sees no finger after Ended.
        Input.Touches.Clear();
        Engine.Step();
    }

    private static void Touch(Vector2 iPoint, Vector2 iLast, TouchPhase iPhase) {
        Input.Touches.Clear();
        // One finger with id 0 on every frame, with the frame's length as deltaTime.
        Input.Touches.Add(new Touch { fingerId = 0, position = iPoint, deltaPosition = iPoint - iLast, deltaTime = Engine.FrameSeconds, tapCount = 1, phase = iPhase });
        Engine.Step();
    }

    private static string SaveFile(Run iRun) {
        return File.ReadAllText(Path.Combine(iRun.Folder, "GameData.json"));
    }

    // ---- Play on Ready prepares the level

    [Fact]
    public void PlayPreparesThePlanetTheMissionAndTheUFOAndTheMeteorsFallToFloat() {
        Enter(GREEN_UFO);
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        Tap("Menu_Ready/Center/Play");
        // Waits for the mission and the end of the scene change but not for play, so the level is
        // seen while its meteors still fall.
        Assert.True(Until(() => Puzzle() != null && Puzzle().GetMission() != null && !ST_Singleton<ST_SceneManager>.GetInstance().IsChangeScene(), 5.0f));
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Puzzle", aScreen);
        Assert.Contains("collider Planet_001(Clone)", aScreen);
        Assert.Contains("Menu_Puzzle/Capacity/Max: 120", aScreen);
        Assert.Equal("1:00", Shown("Menu_Puzzle/Missions/Center/UI_MissionKeep/KeepTime"));
        // Minutes and seconds join into four digits: 0100 is 1:00, and 0058 later is 0:58.
        Assert.Equal("0100", Shown("Menu_Puzzle/Time/Minutes") + Shown("Menu_Puzzle/Time/Seconds"));
        // 24 meteors, three colours of 8 each, grouped in key order.
        Assert.Equal(new[] { 8, 8, 8 }, Meteors().GroupBy(iMeteor => iMeteor.Color).OrderBy(iGroup => iGroup.Key).Select(iGroup => iGroup.Count()));
        // At least one meteor starts more than 5 from the centre and is not yet floating, that is,
        // still falling in.
        Assert.Contains(Meteors(), iMeteor => !iMeteor.IsFloating() && iMeteor.transform.position.magnitude > 5.0f);
        // Only the unlocked slot brings its UFO, of its colour.
        Assert.Equal("UFO_001_GREEN(Clone)", Assert.Single(Objects<UFOController>()).name);
        Assert.False(Puzzle().IsPlaying());

        Assert.True(Until(() => Puzzle().IsPlaying(), 5.0f));
        Assert.All(Meteors(), iMeteor => Assert.True(iMeteor.IsFloating()));
        // Once play starts all 24 float, and the capacity reading shows them out of 120.
        Assert.Contains("Menu_Puzzle/Capacity/Now: 24", Program.Look());
        Program.Wait(1.5f);
        Assert.Equal("0058", Shown("Menu_Puzzle/Time/Minutes") + Shown("Menu_Puzzle/Time/Seconds"));
    }

    [Fact]
    public void StreamLevelsHaveTheMeteorBoxNoUFOAndTheBoostsChosenOnReadyAreSpent() {
        // Stage 2 level 1 with items 001 to 003 set for use, two of Item_001 so that one is left.
        Run aRun = Enter(Opened(2, 1) + GREEN_UFO + ",'ITEM':{'Item_001.PossessCount':'2','Item_001.Use':'True','Item_002.PossessCount':'1','Item_002.Use':'True',"
            + "'Item_003.PossessCount':'1','Item_003.Use':'True'}");
        Play(1);
        Assert.Null(Puzzle().GetPlanet());
        Assert.Single(Objects<MeteorBox>());
        Assert.Empty(Objects<UFOController>());
        // Its capacity is 80, where the planet level shows 120.
        Assert.Contains("Menu_Puzzle/Capacity/Max: 80", Program.Look());
        // The colour cut leaves three of the four colours; three normal meteors became bombs; two black holes joined.
        Assert.Equal(3, Meteors().Where(iMeteor => iMeteor.Color != MeteorColor.NONE).Select(iMeteor => iMeteor.Color).Distinct().Count());
        Assert.Equal(3, Meteors().Count(iMeteor => iMeteor.Type == MeteorType.BOMB));
        Assert.Equal(2, Meteors().Count(iMeteor => iMeteor.Type == MeteorType.BLACK_HOLE));
        // 26 meteors: 24 plus the two black holes, since the bombs were made from normal meteors
        // and add none.
        Assert.Equal(26, Meteors().Count);
        Assert.All(Meteors(), iMeteor => Assert.True(iMeteor.IsFloating()));
        string aSaved = SaveFile(aRun);
        // Each used item is spent from the save at once: Item_001 from 2 to 1 with its Use flag
        // off, the others to 0.
        Assert.Contains("\"Item_001.PossessCount\":\"1\",\"Item_001.Use\":\"False\"", aSaved);
        Assert.Contains("\"Item_002.PossessCount\":\"0\"", aSaved);
        Assert.Contains("\"Item_003.PossessCount\":\"0\"", aSaved);
    }

    // ---- Strokes

    [Fact]
    public void AStrokeOverThreeOfOneColourVanishesThemAndScoresWithTheChainShown() {
        Enter(Opened(2, 1));
        Play(1);
        List<MeteorController> aChain = Stroke(3);
        Program.Wait(2.0f);
        // None of the three remains after two seconds; they give 90 points and the chain reads 03.
        Assert.Empty(Meteors().Intersect(aChain));
        Assert.Equal("90", Shown(SCORE));
        Assert.Equal("03", Shown(CHAIN));
        Assert.Contains("Menu_Puzzle/Capacity/Now: 21", Program.Look());

        // While a finger holds two, the tube between them is round: each ring the tube's radius from its meteor, across the way.
        List<MeteorController> aTwo = null;
        Assert.True(Until(() => (aTwo = Chain(2)) != null, 20.0f));
        Touch(Screen(aTwo[0]), Screen(aTwo[0]), TouchPhase.Began);
        Touch(Screen(aTwo[1]), Screen(aTwo[0]), TouchPhase.Moved);
        // The StrokeLocus mesh's 16 vertices are two rings of 8, one ring for each held meteor, so
        // vertex i belongs to meteor i / 8.
        Vector3[] aRings = GameObject.Find("StrokeLocus").GetComponent<MeshFilter>().mesh.vertices;
        Vector3 aWay = (aTwo[1].transform.position - aTwo[0].transform.position).normalized;
        Assert.Equal(16, aRings.Length);
        for (int i = 0; i < aRings.Length; ++i) {
            Vector3 aOff = aRings[i] - aTwo[i / 8].transform.position;
            // Each vertex lies 0.2 from its meteor's centre and at right angles to the way between
            // the two meteors, to two decimals.
            Assert.Equal(0.2f, aOff.magnitude, 2);
            Assert.Equal(0.0f, Vector3.Dot(aOff, aWay), 2);
        }
        // The finger is lifted and the list cleared, so no touch stays held.
        Touch(Screen(aTwo[1]), Screen(aTwo[1]), TouchPhase.Ended);
        Input.Touches.Clear();
    }

    [Fact]
    public void StrokesOfTwoOrStartingOnAHardMeteorVanishNothing() {
        Enter(Opened(2, 2));
        Play(2);
        // A chain of two is stroked; then a hard meteor in view starts a stroke to the nearest
        // normal meteor of its colour.
        List<MeteorController> aTwo = Stroke(2);
        MeteorController aHard = Floating(MeteorType.HARD).First(InView);
        MeteorController aNeighbour = Meteors().Where(iMeteor => iMeteor.Type == MeteorType.NORMAL && iMeteor.Color == aHard.Color).OrderBy(iMeteor => Distance(iMeteor, aHard)).First();
        Stroke(new List<MeteorController> { aHard, aNeighbour });
        Program.Wait(0.5f);
        Assert.Equal(28, Meteors().Count);
        // After the strokes end, none of the two is left selected.
        Assert.All(aTwo, iMeteor => Assert.False(iMeteor.IsSelected()));
        Assert.Equal(0, Puzzle().GetScore());
    }

    [Fact]
    public void FiveLeaveABombThatBlowsUpItsNeighboursOfAnyColour() {
        Enter(Opened(2, 1) + COLOUR_CUT);
        Play(1);
        List<MeteorController> aFive = Stroke(5);
        // The fifth meteor's place is taken before the vanish removes it, for the bomb's position
        // check.
        Vector3 aLast = aFive[4].transform.position;
        Program.Wait(0.5f);
        MeteorController aBomb = Assert.Single(Meteors(), iMeteor => iMeteor.Type == MeteorType.BOMB);
        Assert.Equal(aFive[0].Color, aBomb.Color);
        Assert.True((aBomb.transform.position - aLast).magnitude < 0.5f);
        Assert.Contains("ui UI_Production_PopUpBombMeteor", Program.Look());

        // The bomb starts a chain of three; the other meteors within 2 of it are listed before the
        // blast, and at least one of them has another colour.
        List<MeteorController> aThree = Stroke(3, iMeteor => iMeteor.Type == MeteorType.BOMB);
        List<MeteorController> aNear = Meteors().Where(iMeteor => !aThree.Contains(iMeteor) && Distance(iMeteor, aBomb) < 2.0f).ToList();
        Assert.Contains(aNear, iMeteor => iMeteor.Color != aBomb.Color);
        // After 0.3 seconds the chain and every listed neighbour, whatever its colour, are gone.
        Program.Wait(0.3f);
        Assert.Empty(Meteors().Intersect(aThree.Concat(aNear)));
    }

    [Fact]
    public void EightLeaveABlackHoleThatTakesEveryMeteorOfItsPartnersColour() {
        // COLOUR_CUT is in the save, so the field holds one colour fewer while a chain of eight is
        // searched.
        Enter(Opened(2, 1) + COLOUR_CUT);
        Play(1);
        Stroke(8);
        Program.Wait(0.5f);
        MeteorController aBlackHole = Assert.Single(Meteors(), iMeteor => iMeteor.Type == MeteorType.BLACK_HOLE);
        Assert.Equal(MeteorColor.NONE, aBlackHole.Color);
        Assert.Contains("ui UI_Production_PopUpBlackHole", Program.Look());
        Assert.Equal("08", Shown(CHAIN));

        // The black hole's NONE colour lets Chain add one partner of any colour; the partner's
        // floating colour mates and every other meteor are listed before the vanish.
        List<MeteorController> aTwo = Stroke(2, iMeteor => iMeteor.Type == MeteorType.BLACK_HOLE);
        List<MeteorController> aColour = Meteors().Where(iMeteor => iMeteor.Color == aTwo[1].Color && iMeteor.IsFloating()).ToList();
        List<MeteorController> aOthers = Meteors().Where(iMeteor => iMeteor.Color != aTwo[1].Color && iMeteor != aBlackHole).ToList();
        Program.Wait(0.1f);
        Assert.Empty(Meteors().Intersect(aColour));
        Assert.DoesNotContain(aBlackHole, Meteors());
        // Every meteor of another colour, the black hole aside, is still on the field after 0.1
        // seconds.
        Assert.Equal(aOthers.Count, Meteors().Intersect(aOthers).Count());
    }

    // ---- Special meteors, waves and volcanoes

    [Fact]
    public void WavesShownOnTheBarFallOntoThePlanet() {
        Enter();
        Play(1);
        // Each wave shown adds a child to the gauge, so the child count tells when a new one is on
        // the bar.
        Transform aBar = Puzzle().GetPuzzleMenu().WaveBar.Gauge;
        int aEmpty = aBar.childCount;
        PlayUntil(3.0f);
        // At 3 seconds one wave is on the bar and none has fallen, 24 meteors; by 12.5 seconds
        // five more have come.
        Assert.Equal(aEmpty + 1, aBar.childCount);
        Assert.Equal(24, Meteors().Count);
        PlayUntil(12.5f);
        Assert.Equal(29, Meteors().Count);
        Assert.True(Until(() => Meteors().All(iMeteor => iMeteor.IsFloating()), 5.0f));
        Assert.Contains("Menu_Puzzle/Capacity/Now: 29", Program.Look());
    }

    [Fact]
    public void AVanishBesideAHardMeteorBreaksItsShellAndCountsForTheMission() {
        // Stage 2 level 2 has a meteor mission whose count starts at 6; one remove-all item is
        // saved for the second half.
        Enter(Opened(2, 2) + ",'ITEM':{'Item_004.PossessCount':'1'}");
        Play(2);
        Assert.Equal("6", Shown("Menu_Puzzle/Missions/Center/UI_MissionMeteor/Count"));
        List<MeteorController> aHards = Floating(MeteorType.HARD);
        // One hard meteor touches the chain's meteors, no other is near them.
        Stroke(3, null, iChain => aHards.Count(iHard => iChain.Any(iMeteor => Distance(iHard, iMeteor) < 1.8f)) == 1
            && aHards.Any(iHard => iChain.Any(iMeteor => Distance(iHard, iMeteor) < 1.3f)));
        Program.Wait(0.5f);
        // The broken hard meteor is the same object, now NORMAL, still on the field and floating,
        // and the count falls to 5.
        MeteorController aBroken = Assert.Single(aHards, iHard => iHard.Type == MeteorType.NORMAL);
        Assert.Contains(aBroken, Meteors());
        Assert.True(aBroken.IsFloating());
        Assert.Equal("5", Shown("Menu_Puzzle/Missions/Center/UI_MissionMeteor/Count"));
        Program.Wait(1.0f);
        // 140 points, 50 more than the 90 that three meteors alone give in the stroke test.
        Assert.Equal("140", Shown(SCORE));

        // The remove-all item breaks each floating hard meteor's shell before it goes, and each counts.
        int aLeft = 5 - Floating(MeteorType.HARD).Count;
        Tap("Menu_Puzzle/VanishMeteor", 2.5f);
        Assert.DoesNotContain(Meteors(), iMeteor => iMeteor.IsFloating());
        // The mission's 5 less each floating hard meteor that the item broke, floored at 0 as the
        // readout is.
        Assert.Equal(Math.Max(aLeft, 0).ToString(), Shown("Menu_Puzzle/Missions/Center/UI_MissionMeteor/Count"));
    }

    [Fact]
    public void TheVirusTurnsAFloatingMeteorIntoADiamondEachItsSpan() {
        // Stage 3 level 1; the remove-all item vanishes the second infected meteor at the end.
        Enter(Opened(3, 1) + ",'ITEM':{'Item_004.PossessCount':'1'}");
        Play(1);
        // No diamond before 9.5 seconds; by 10.5 exactly one meteor is changing, and by 13.5 a
        // diamond stands within 0.5 of its place.
        PlayUntil(9.5f);
        Assert.DoesNotContain(Meteors(), iMeteor => iMeteor.Type == MeteorType.DIAMOND);
        PlayUntil(10.5f);
        MeteorController aInfected = Assert.Single(Meteors(), iMeteor => iMeteor.IsChanging());
        Vector3 aAt = aInfected.transform.position;
        PlayUntil(13.5f);
        MeteorController aDiamond = Assert.Single(Meteors(), iMeteor => iMeteor.Type == MeteorType.DIAMOND);
        Assert.DoesNotContain(aInfected, Meteors());
        Assert.True((aDiamond.transform.position - aAt).magnitude < 0.5f);
        // The change itself gives no points.
        Assert.Equal(0, Puzzle().GetScore());
        // The next one ten seconds after the first.
        PlayUntil(19.5f);
        Assert.DoesNotContain(Meteors(), iMeteor => iMeteor.IsChanging());
        PlayUntil(20.5f);
        // At 20.5 seconds the second infected meteor is still NORMAL, so the item vanishes it
        // before it turns.
        Assert.Equal(MeteorType.NORMAL, Assert.Single(Meteors(), iMeteor => iMeteor.IsChanging()).Type);
        // Vanished before it changes, the infected meteor takes its virus with it.
        Tap("Menu_Puzzle/VanishMeteor", 1.5f);
        // No Virus clone is left once the infected meteor is gone.
        Assert.DoesNotContain(Engine.GetObjects(), iObject => iObject.name == "Virus(Clone)");
    }

    [Fact]
    public void BigMeteorsFillFiveSpacesAndChameleonsChangeColour() {
        Enter(Opened(2, 3));
        Play(3);
        // Up to 50 seconds of play are run until two big meteors float.
        Assert.True(Until(() => Meteors().Count(iMeteor => iMeteor.IsBig && iMeteor.IsFloating()) == 2, 50.0f), "two big meteors");
        int aNormal = Meteors().Count(iMeteor => !iMeteor.IsBig && iMeteor.IsFloating());
        // The floating count weighs each big meteor as 5: the normal ones plus 2 × 5 = 10.
        Assert.Equal(aNormal + 10, Puzzle().GetMeteorManager().GetFloatingCount());
        Assert.Contains("Menu_Puzzle/Capacity/Now: " + (aNormal + 10), Program.Look());

        // A chameleon is a floating meteor with a Chameleon child.
        Func<MeteorController> aChameleon = () => Meteors().FirstOrDefault(iMeteor => iMeteor.IsFloating() && iMeteor.transform.Find("Chameleon(Clone)") != null);
        Assert.True(Until(() => aChameleon() != null, 30.0f), "a chameleon");
        MeteorController aBefore = aChameleon();
        MeteorColor aColour = aBefore.Color;
        int aScore = Puzzle().GetScore();
        // The chameleon's meteor is replaced within 6 seconds; the new one has the next colour in
        // enum order, wrapping after 4, so colour 3 becomes 0.
        Assert.True(Until(() => !Meteors().Contains(aBefore), 6.0f));
        Program.Wait(0.5f);
        MeteorController aAfter = aChameleon();
        Assert.Equal((MeteorColor)(((int)aColour + 1) % 4), aAfter.Color);
        // The colour change gives no points.
        Assert.Equal(aScore, Puzzle().GetScore());
    }

    [Fact]
    public void TheVolcanoFiresAHardMeteorOutOfItsCraterWithinItsSpan() {
        Enter(Opened(4, 1));
        Play(1);
        // Stage 4 level 1 has a single volcano.
        Assert.Single(Objects<VolcanoController>());
        List<MeteorController> aHards = Meteors().Where(iMeteor => iMeteor.Type == MeteorType.HARD).ToList();
        // The hard meteors at the start are remembered; the first new one must appear between 16
        // and 26 seconds of play.
        Assert.True(Until(() => Meteors().Count(iMeteor => iMeteor.Type == MeteorType.HARD) > aHards.Count, 30.0f));
        Assert.InRange(Puzzle().GetTime(), 16.0f, 26.0f);
        MeteorController aFired = Meteors().Single(iMeteor => iMeteor.Type == MeteorType.HARD && !aHards.Contains(iMeteor));
        Assert.True(aFired.IsFloating());
        // A positive dot product of velocity and position means the fired meteor moves away from
        // the world origin, out of the crater.
        Assert.True(Vector3.Dot(aFired.rigidbody.velocity, aFired.transform.position) > 0.0f);
    }

    // ---- UFOs

    [Fact]
    public void ThePlayersUFOShootsAMeteorOfItsColourAfterItsAttackSpan() {
        Enter(GREEN_UFO);
        Play(1);
        List<MeteorController> aMeteors = Meteors();
        // No laser by 9.5 seconds of play; exactly one appears within 2.5 seconds more.
        PlayUntil(9.5f);
        Assert.Empty(Objects<LaserController>());
        Assert.True(Until(() => Objects<LaserController>().Count == 1, 2.5f));
        Program.Wait(1.0f);
        // Exactly one meteor of the starting set is gone a second later, green like the UFO, for
        // 30 points.
        MeteorController aShot = Assert.Single(aMeteors.Except(Meteors()));
        Assert.Equal(MeteorColor.GREEN, aShot.Color);
        Assert.Equal("30", Shown(SCORE));
    }

    [Fact]
    public void AFriendsUFOComesAndShootsThreeMeteorsEachSpan() {
        LoggedIn();
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        Tap("Menu_Ready/Center/Play");
        // The friend UFO's coming production shows before play starts.
        Assert.True(Seen("ui UI_Production_FriendUFOComing", 10.0f));
        Assert.True(Until(() => Puzzle().IsPlaying(), 10.0f));
        UFOController aFriend = Assert.Single(Objects<UFOController>());
        // The friend's UFO is number 005 with no colour.
        Assert.Equal("UFO_005_NONE(Clone)", aFriend.name);
        List<MeteorController> aMeteors = Meteors();
        PlayUntil(5.5f);
        Assert.Empty(Objects<LaserController>());
        // No laser by 5.5 seconds; within 5 more, three meteors of the starting set are gone.
        Assert.True(Until(() => aMeteors.Except(Meteors()).Count() == 3, 5.0f));
    }

    [Fact]
    public void AUFORequestComesAfterItsCountOfVanishesAndCallsThreeRescueUFOs() {
        Enter(Opened(3, 2) + ",'ITEM':{'Item_004.PossessCount':'2'}");
        Play(2);
        // The first press at the start shows that no UFO request is on the field yet.
        Tap("Menu_Puzzle/VanishMeteor", 1.0f);
        Assert.DoesNotContain(Meteors(), iMeteor => iMeteor.Type == MeteorType.UFO_REQUEST);
        PlayUntil(12.5f);
        Assert.True(Until(() => Meteors().All(iMeteor => iMeteor.IsFloating()), 5.0f));
        // The second press, after 12.5 seconds of play with the field floating, is followed by
        // exactly one UFO request, floating.
        Tap("Menu_Puzzle/VanishMeteor", 1.0f);
        MeteorController aRequest = Assert.Single(Meteors(), iMeteor => iMeteor.Type == MeteorType.UFO_REQUEST);
        Assert.True(aRequest.IsFloating());

        // A partner whose colour has three more on the field for the rescue UFOs.
        List<MeteorController> aTwo = Stroke(2, iMeteor => iMeteor.Type == MeteorType.UFO_REQUEST,
            iChain => Meteors().Count(iMeteor => iMeteor.Color == iChain[1].Color && iMeteor.IsFloating()) >= 4, 40.0f);
        // The partner's colour mates, the partner aside, are listed before the rescue UFOs shoot.
        List<MeteorController> aColour = Meteors().Where(iMeteor => iMeteor.Color == aTwo[1].Color && iMeteor != aTwo[1]).ToList();
        Program.Wait(0.5f);
        List<UFOController> aRescue = Objects<UFOController>();
        // Three UFOs come, each a rescue one.
        Assert.Equal(3, aRescue.Count);
        Assert.All(aRescue, iUFO => Assert.True(iUFO.IsRescue()));
        // Two shots each at the partner's colour, then they leave.
        Assert.True(Until(() => aColour.Except(Meteors()).Count() == Math.Min(6, aColour.Count), 10.0f));
        // Within 20 seconds more all three have left.
        Assert.True(Until(() => Objects<UFOController>().Count == 0, 20.0f));
    }

    // ---- Missions and result

    [Fact]
    public void SurvivingTheTimeClearsTheLevelAndSetsOffTheBombsLeftForPoints() {
        // Item_002 used gives three bombs; no stroke is made, so the score stays 0 up to time up.
        Enter(",'ITEM':{'Item_002.PossessCount':'1','Item_002.Use':'True'}");
        Play(1);
        Assert.Equal(3, Meteors().Count(iMeteor => iMeteor.Type == MeteorType.BOMB));
        PlayUntil(29.0f);
        // The alarm production shows within 2 seconds of the 29th second.
        Assert.True(Seen("ui UI_Production_AlarmClockKeepItUp", 2.0f));
        PlayUntil(59.5f);
        Assert.True(Seen("ui UI_Production_TimeUp", 1.0f));
        Assert.Equal(0, Puzzle().GetScore());
        Assert.True(Seen("ui UI_Production_SpecialBonus", 5.0f));
        // After the special bonus the leftover bombs go off; the result is waited for up to 20
        // seconds.
        Assert.True(Until(IsResult, 20.0f));
        Assert.DoesNotContain(Meteors(), iMeteor => iMeteor.Type == MeteorType.BOMB);
        int aScore = Puzzle().GetScore();
        // The bombs' points fall between 300 and 999.
        Assert.InRange(aScore, 300, 999);
        string aScreen = Program.Look();
        Assert.Contains("Menu_Result/Clear: Mission Clear", aScreen);
        Assert.DoesNotContain("Menu_Result/Failed", aScreen);
        Assert.Contains("Menu_Result/Score: " + aScore, aScreen);
        Assert.Contains("Menu_Result/Missions/Mission1/Text: Survive for 1:00", aScreen);
        Assert.Contains("Menu_Result/Stars/Star1", aScreen);
        Assert.DoesNotContain("Menu_Result/Stars/Star2", aScreen);
        Assert.Contains("button Menu_Result/Retry", aScreen);
        Assert.Contains("button Menu_Result/Stage", aScreen);
        // One star, a clear, both buttons, and energy still 5: surviving spends none.
        Assert.Equal(5, Energy());
    }

    [Fact]
    public void AScoreMissionUnmetAtTheTimeFailsTheLevelAndSpendsAnEnergy() {
        // Stage 1 level 2 has a score mission that play without strokes cannot meet.
        Run aRun = Enter(Opened(1, 2));
        Play(2);
        // Up to 100 seconds of play without a stroke until the result.
        Assert.True(Until(IsResult, 100.0f));
        string aScreen = Program.Look();
        Assert.Contains("Menu_Result/Failed: Mission Failed", aScreen);
        Assert.DoesNotContain("Menu_Result/Stars/Star1", aScreen);
        Assert.Equal(4, Energy());
        // The failure is saved, and level 3 is not asked to unlock.
        Assert.Contains("\"Stage_001_Level_002.Clear\":\"False\"", SaveFile(aRun));
        Assert.Contains("\"Stage_001_Level_003.UnlockRequest\":\"False\"", SaveFile(aRun));
    }

    [Fact]
    public void AFullFieldFailsTheLevelBeforeTheTimeAndRetryWithoutEnergyOffersARefill() {
        // Energy 1 in the save: the failure spends it, leaving 0 for Retry.
        Enter(Opened(2, 1) + ",'ENG':{'Value':'1'}");
        Play(1);
        Assert.True(Until(() => !Puzzle().IsPlaying(), 90.0f));
        // Play ends before 89 seconds with 80 or more floating, the stream level's capacity.
        Assert.True(Puzzle().GetTime() < 89.0f);
        Assert.True(Puzzle().GetMeteorManager().GetFloatingCount() >= 80);
        Assert.True(Until(IsResult, 10.0f));
        Assert.Contains("Menu_Result/Failed: Mission Failed", Program.Look());
        Assert.Equal(0, Energy());
        Tap("Menu_Result/Retry");
        // Retry with no energy opens the energy purchase menu instead of play.
        Assert.Contains("menu Menu_PurchaseEnergy", Program.Look());
    }

    [Fact]
    public void TheResultSavesTheLevelAndStarsFollowTheScoreWithTheBonusForAnEmptyField() {
        Run aRun = Enter(",'ITEM':{'Item_004.PossessCount':'1'}");
        Play(1);
        // At 57 seconds the remove-all item empties the field before time runs out; the 2000 to
        // 3000 points give three stars.
        PlayUntil(57.0f);
        Tap("Menu_Puzzle/VanishMeteor");
        Assert.True(Until(IsResult, 15.0f));
        int aScore = Puzzle().GetScore();
        Assert.InRange(aScore, 2000, 3000);
        string aScreen = Program.Look();
        Assert.Contains("Menu_Result/Score: " + aScore, aScreen);
        Assert.Contains("Menu_Result/Stars/Star3", aScreen);
        string aSaved = SaveFile(aRun);
        // The save keeps the level's Clear, Reward and Score together, asks for level 2 to unlock
        // and records the high score.
        Assert.Contains("\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Reward\":\"False\",\"Stage_001_Level_001.Score\":\"" + aScore + "\"", aSaved);
        Assert.Contains("\"Stage_001_Level_002.UnlockRequest\":\"True\"", aSaved);
        Assert.Contains("\"HighScore\":\"" + aScore + "\"", aSaved);
        // Stage goes back to the stage map within 5 seconds.
        Tap("Menu_Result/Stage", 5.0f);
        Assert.Contains("scene Scene_Stage", Program.Look());
    }

    [Fact]
    public void RemovingTheCountsOfTheLastLevelOfAStageClearsItAndAsksToOpenTheNextStage() {
        Run aRun = Enter(Opened(1, 3) + ",'ITEM':{'Item_004.PossessCount':'1'}");
        Play(3);
        const string COUNTS = "Menu_Puzzle/Missions/Center/UI_MissionMeteor/Count";
        // Two counts of 15 read side by side as 1515; both must reach 0, read as 00.
        Assert.Equal("1515", Shown(COUNTS));
        PlayUntil(84.0f);
        // The item is pressed at 84 seconds of play, and three seconds later both counts read 0.
        Tap("Menu_Puzzle/VanishMeteor", 3.0f);
        Assert.Equal("00", Shown(COUNTS));
        Assert.True(Until(IsResult, 15.0f));
        Assert.Contains("Menu_Result/Clear: Mission Clear", Program.Look());
        string aSaved = SaveFile(aRun);
        Assert.Contains("\"Stage_001_Level_003.Clear\":\"True\"", aSaved);
        // Clearing the stage's last level asks for stage 2 to unlock.
        Assert.Contains("\"Stage_002.UnlockRequest\":\"True\"", aSaved);
    }

    [Fact]
    public void ALowerScoreKeepsTheBestUnsentAndRetryPlaysAgain() {
        // A saved level score and high score of 5000 sit above the play without strokes, so the
        // result's score is lower.
        Run aRun = LoggedIn(",'STG':{'Stage_001_Level_001.Score':'5000'},'PR':{'HighScore':'5000'}");
        Play(1);
        Menu_Result aResult = null;
        // Caught while booted but still producing, with the same false argument that IsResult
        // passes.
        Assert.True(Until(() => (aResult = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Result>("Menu_Result", false)) != null && aResult.IsBoot(), 70.0f));
        // No button takes effect while the score counts up.
        Assert.True(aResult.IsProduction());
        // Program.Tap returns false during the count-up.
        Assert.False(Program.Tap("Menu_Result/Retry"));
        Assert.True(Until(IsResult, 5.0f));
        string aSaved = SaveFile(aRun);
        // Level score and high score both stay 5000.
        Assert.Contains("\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Reward\":\"False\",\"Stage_001_Level_001.Score\":\"5000\"", aSaved);
        Assert.Contains("\"HighScore\":\"5000\"", aSaved);
        Program.Wait(1.0f);
        // A second later the server's store holds no score for this user.
        Assert.Empty(GameServer.Store.Find(ST_Singleton<SocialManager>.GetInstance().GetUserID()).Scores);
        Tap("Menu_Result/Retry");
        Assert.True(Until(() => Puzzle() != null && Puzzle().IsPlaying(), 10.0f));
        // Retry starts over at time 0, and energy stays 5 since the level was cleared.
        Assert.Equal(0, Puzzle().GetTime(), 0);
        Assert.Equal(5, Energy());
    }

    // ---- Pause

    [Fact]
    public void PauseStopsTheGameSetsTheVolumesAndResumesAfterTheCountdown() {
        Run aRun = Enter(Opened(2, 1));
        Play(1);
        Tap("Menu_Puzzle/Pause");
        Assert.Contains("menu Menu_Pause", Program.Look());
        float aTime = Puzzle().GetTime();
        Program.Wait(1.0f);
        // Play time stands still while paused.
        Assert.Equal(aTime, Puzzle().GetTime());
        ST_SoundManager aSound = ST_Singleton<ST_SoundManager>.GetInstance();
        Tap("Menu_Pause/BGM/Off");
        Tap("Menu_Pause/SE/Off");
        Assert.Equal(0.0f, aSound.GetVolumeBGM());
        Assert.Equal(0.0f, aSound.GetVolumeSE());
        // Both volumes are saved as 0 at once.
        Assert.Contains("\"Sound\":{\"VolumeBGM\":\"0\",\"VolumeSE\":\"0\"}", SaveFile(aRun));
        Tap("Menu_Pause/Resume");
        Assert.DoesNotContain("menu Menu_Pause", Program.Look());
        Assert.Contains("ui UI_Production_CountDown", Program.Look());
        // After Resume the countdown still holds the game paused until it ends within 5 seconds; a
        // second later play time has moved on by more than 0.9.
        Assert.True(Puzzle().IsPause());
        Assert.True(Until(() => !Puzzle().IsPause(), 5.0f));
        Program.Wait(1.0f);
        Assert.True(Puzzle().GetTime() > aTime + 0.9f);
    }

    [Fact]
    public void TheBackKeyAndTheAppGoingToTheBackgroundPause() {
        Enter(Opened(2, 1));
        Play(1);
        // Back opens the pause menu, and Back again closes it and starts the countdown.
        Program.Back();
        Assert.True(Puzzle().IsPause());
        Assert.Contains("menu Menu_Pause", Program.Look());
        Program.Back();
        Program.Wait(0.5f);
        Assert.DoesNotContain("menu Menu_Pause", Program.Look());
        Assert.True(Until(() => !Puzzle().IsPause(), 5.0f));
        // One frame with the engine paused is the app going to the background; a second after it
        // comes back the pause menu is up.
        Engine.SetPause(true);
        Engine.Step();
        Engine.SetPause(false);
        Program.Wait(1.0f);
        Assert.True(Puzzle().IsPause());
        Assert.Contains("menu Menu_Pause", Program.Look());
    }

    [Fact]
    public void QuitGoesToTheStagesSpendingAnEnergyOnlyWhenPointsWereScored() {
        Enter(Opened(2, 1));
        // Round 0 quits without a stroke and keeps 5 energy; round 1 scores with a stroke of 3
        // first and ends with 4.
        for (int aRound = 0; aRound < 2; ++aRound) {
            Play(1);
            if (aRound == 1) {
                Stroke(3);
                Program.Wait(0.5f);
            }
            Tap("Menu_Puzzle/Pause");
            Tap("Menu_Pause/Quit");
            Assert.Contains("Dialog_Common/Message: Give up this mission and return to the stages?", Program.Look());
            Tap("Dialog_Common/Yes", 5.0f);
            Assert.Contains("scene Scene_Stage", Program.Look());
            Assert.Equal(5 - aRound, Energy());
        }
    }

    // ---- Items and recording

    [Fact]
    public void TheRemoveAllItemVanishesEveryFloatingMeteorOncePerPress() {
        Enter(",'ITEM':{'Item_004.PossessCount':'2'}");
        Play(1);
        Assert.Contains("Menu_Puzzle/VanishMeteor/Count/Value: 2", Program.Look());
        // Two presses a tenth of a second apart spend one item, 2 down to 1, and the 24 meteors
        // score 720, 30 each.
        Tap("Menu_Puzzle/VanishMeteor", 0.1f);
        Tap("Menu_Puzzle/VanishMeteor", 2.5f);
        Assert.Empty(Meteors());
        Assert.Equal("720", Shown(SCORE));
        Assert.Contains("Menu_Puzzle/VanishMeteor/Count/Value: 1", Program.Look());
    }

    [Fact]
    public void RecordingSwitchedOnReadyRecordsThePuzzleThroughEveryplay() {
        Run aRun = Enter();
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        // Movie on Ready switches recording on, and the save has Recording True at once.
        Tap("Menu_Ready/Center/Movie");
        Assert.Contains("\"Recording\":\"True\"", SaveFile(aRun));
        Tap("Menu_Ready/Center/Play");
        Assert.True(Until(() => Puzzle() != null && Puzzle().IsPlaying(), 10.0f));
        Assert.True(Everyplay.IsRecording());
        Tap("Menu_Puzzle/Pause");
        Tap("Menu_Pause/Quit");
        Tap("Dialog_Common/Yes", 5.0f);
        Assert.False(Everyplay.IsRecording());
        // Quitting stops the recording and leaves a thumbnail path.
        Assert.NotNull(ST_Singleton<Game>.GetInstance().GetRecordingThumbnailPath());

        Tap("Menu_Stage/Levels/Level1", 1.0f);
        // Movie tapped again switches recording off, so the second play is not recorded.
        Tap("Menu_Ready/Center/Movie");
        Tap("Menu_Ready/Center/Play");
        Assert.True(Until(() => Puzzle() != null && Puzzle().IsPlaying(), 10.0f));
        Assert.False(Everyplay.IsRecording());
    }
}
