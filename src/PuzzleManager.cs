/*
 * Runs one puzzle play session as a singleton component. PrepareProcess builds the level's map,
 * controllers, UFOs and starting meteors, and Begin starts StartProduction, which shows one-time
 * tutorial pages and intro animations before play is enabled. While playing and not paused, Update
 * advances the timer and drives stroke input. Pause, ResumeFromPause and Resume switch a global
 * pause through a scene broadcast and the time singleton, with a countdown in between.
 * MissionFinish ends play once and runs ResultProduction, which plays bonuses or the failure
 * animation and opens the result menu. SaveResult stores the outcome, and TerminateProcess tears
 * everything down; several coroutines wait on a created UI object by polling until Unity reports
 * it destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleManager : ST_Singleton<PuzzleManager>
{
    private const string MENU_NAME_PUZZLE = "Menu_Puzzle";
    private const string MENU_NAME_PAUSE = "Menu_Pause";
    private const string MENU_NAME_RESULT = "Menu_Result";

    /// <summary>
    /// Added to the score by ResultProduction only when the mission is cleared and no meteor is
    /// left unvanished.
    /// </summary>
    public int DestroidsBonusScore;
    /// <summary>
    /// Current level of the current stage, set in PrepareProcess; SaveResult does nothing while it
    /// is null.
    /// </summary>
    private Stage.Level mLevel;
    /// <summary>
    /// Colours in play: the level's colour count capped at MeteorColor.MAX, minus one if the
    /// subtract-colour item is consumed. For example, a level count of 5 with the item used gives
    /// 4.
    /// </summary>
    private int mColorCount;
    private Menu_Puzzle mPuzzleMenu;
    private StrokeController mStroke;
    private PlanetController mPlanet;
    private MeteorBox mMeteorBox;
    private MeteorPool mMeteorPool;
    private MeteorManager mMeteorManager;
    private WaveController mWave;
    private MissionController mMission;
    /// <summary>
    /// Stays null unless the level lists volcanos; TerminateProcess checks for null before
    /// destroying them.
    /// </summary>
    private VolcanoController[] mVolcanos;
    /// <summary>
    /// One slot per UFO index up to Game.UFO_MAX; slots for locked or inactive UFOs, and every slot
    /// on meteor-stream levels, stay null, so GetUFO can return null.
    /// </summary>
    private UFOController[] mUFOs;
    /// <summary>
    /// Created only on planet levels when the friend UFO is active and a friend with an ID was
    /// fetched; StartProduction reuses its icon material.
    /// </summary>
    private UFOController mFriendUFO;
    /// <summary>
    /// Gates Update and MissionFinish; set true at the end of StartProduction's non-tutorial path
    /// or through SetPlaying.
    /// </summary>
    private bool mIsPlaying;
    private bool mIsPause;
    /// <summary>
    /// True while StartProduction runs, so Begin cannot start a second intro.
    /// </summary>
    private bool mIsStartProduction;
    /// <summary>
    /// True while the resume countdown runs; ResumeFromPause copies it into mIsReresume to detect a
    /// repeat request.
    /// </summary>
    private bool mIsResumeProduction;
    /// <summary>
    /// When set, ResumeProduction runs the countdown again after the current one ends instead of
    /// resuming.
    /// </summary>
    private bool mIsReresume;
    /// <summary>
    /// Countdown UI object; ResumeProduction waits until it is destroyed, and Pause and
    /// TerminateProcess destroy it.
    /// </summary>
    private Transform mResumeProduction;
    /// <summary>
    /// Only while this is true does Update add frame time to mTime; PrepareProcess turns it on.
    /// </summary>
    private bool mIsUpdateTime;
    private float mTime;
    private int mScore;

    public PuzzleManager()
    {
    }

    public Stage.Level GetLevel()
    {
        return mLevel;
    }

    public int GetColorCount()
    {
        return mColorCount;
    }

    public Menu_Puzzle GetPuzzleMenu()
    {
        return mPuzzleMenu;
    }

    public StrokeController GetStroke()
    {
        return mStroke;
    }

    public PlanetController GetPlanet()
    {
        return mPlanet;
    }

    public MeteorPool GetMeteorPool()
    {
        return mMeteorPool;
    }

    public MeteorManager GetMeteorManager()
    {
        return mMeteorManager;
    }

    public WaveController GetWave()
    {
        return mWave;
    }

    public MissionController GetMission()
    {
        return mMission;
    }

    public UFOController GetUFO(int iIndex)
    {
        return mUFOs[iIndex];
    }

    public void SetPlaying(bool iIs)
    {
        mIsPlaying = iIs;
    }

    public bool IsPlaying()
    {
        return mIsPlaying;
    }

    public bool IsPause()
    {
        return mIsPause;
    }

    public float GetTime()
    {
        return mTime;
    }

    public bool IsStartProduction()
    {
        return mIsStartProduction;
    }

    public void SetUpdateTime(bool iIs)
    {
        mIsUpdateTime = iIs;
    }

    public void SetScore(int iScore)
    {
        // The score always stays within 0..Game.SCORE_MAX, whatever value is passed.
        mScore = Mathf.Clamp(iScore, 0, Game.SCORE_MAX);
    }

    public int GetScore()
    {
        return mScore;
    }

    /// <summary>
    /// Returns the change actually applied, not the requested one. For example, with the score 10
    /// below SCORE_MAX, adding 50 clamps to SCORE_MAX and returns 10.
    /// </summary>
    public int AddScore(int iScore)
    {
        bool aIsPlus = (iScore >= 0);

        int aOldScore = GetScore();
        SetScore(aOldScore + iScore);
        // If old score plus iScore overflows int, the clamp lands on the wrong end: a huge
        // positive add wraps negative, clamps to 0 and gives a negative diff. The sign checks
        // below catch this and force SCORE_MAX, or 0 for a negative wrap.
        int aDiff = GetScore() - aOldScore;
        if (aIsPlus)
        {
            if (aDiff < 0)
            {
                SetScore(Game.SCORE_MAX);
            }
        }
        else
        {
            if (aDiff > 0) 
            {
                SetScore(0);
            }
        }

        return GetScore() - aOldScore;
    }

    /// <summary>
    /// Ignored while already paused. Any countdown object is destroyed first; then every scene
    /// object is broadcast SetPause(true), game time stops and the pause menu opens.
    /// </summary>
    public void Pause()
    {
        if (mIsPause)
        {
            return;
        }

        ST_Unity.DestroyGameObject(ref mResumeProduction);

        ST_Singleton<ST_SceneManager>.GetInstance().Broadcast("SetPause", true);
        ST_Singleton<ST_Time>.GetInstance().SetPause(true);
        ST_Singleton<ST_UIManager>.GetInstance().BootMenu(MENU_NAME_PAUSE, mPuzzleMenu);

        mIsPause = true;
        ST_Singleton<Products>.GetInstance().SetOpenableDialog(true);
    }

    /// <summary>
    /// Undoes Pause in reverse order, time first and then the broadcast. It does not close the
    /// pause menu. ResumeProduction calls it when its countdown ends, and Restart and Finish call
    /// it directly, skipping the countdown.
    /// </summary>
    public void Resume()
    {
        if (!mIsPause)
        {
            return;
        }

        ST_Singleton<ST_Time>.GetInstance().SetPause(false);
        ST_Singleton<ST_SceneManager>.GetInstance().Broadcast("SetPause", false);

        mIsPause = false;
        ST_Singleton<Products>.GetInstance().SetOpenableDialog(false);
    }

    /// <summary>
    /// Clearing mIsPlaying first stops Update and makes later MissionFinish calls no-ops. Resuming
    /// ensures time is not left paused when the puzzle scene is requested again.
    /// </summary>
    public void Restart()
    {
        mIsPlaying = false;

        Resume();

        ST_Singleton<ST_SceneManager>.GetInstance().RequestScene(Scene.PUZZLE, true);
    }

    /// <summary>
    /// Same teardown as Restart, but requests the given scene with the flag false.
    /// </summary>
    public void Finish(Scene iNextScene)
    {
        mIsPlaying = false;

        Resume();

        ST_Singleton<ST_SceneManager>.GetInstance().RequestScene(iNextScene, false);
    }

    /// <summary>
    /// Acts only when a level and mission exist and the mission reports clear. It marks the level
    /// clear and stores and uploads a score that beats the saved one. It then requests unlocking of
    /// the next level, or of the next stage after a stage's last level. Finally it recomputes the
    /// game-wide clear flag, raises the player's high score if beaten and saves game data.
    /// </summary>
    public void SaveResult()
    {
        if (mLevel == null)
        {
            return;
        }

        if (mMission == null) 
        {
            return;
        }

        if (!mMission.IsClear())
        {
            return;
        }

        mLevel.SetClear(true);

        if (mScore > mLevel.GetScore())
        {
            mLevel.SetScore(mScore);

            SocialManager aSocial = ST_Singleton<SocialManager>.GetInstance();
            ServerManager aServer = ST_Singleton<ServerManager>.GetInstance();
            // The upload runs asynchronously; OnUploadScore runs when the server request finishes.
            aServer.Request(new ServerAPIs.UploadScore(aSocial.GetUserID(), mLevel.GetStage().ID, mLevel.GetLevel(), mScore, OnUploadScore));
        }

        Stage.Level aNextLevel = mLevel.GetNext();
        if (aNextLevel != null)
        {
            if (!aNextLevel.IsUnlocked())
            {
                aNextLevel.SetUnlockRequest(true);
            }
        }
        else
        {
            Stage aNextStage = mLevel.GetStage().GetNext();
            if (aNextStage != null && !aNextStage.IsUnlocked())
            {
                aNextStage.SetUnlockRequest(true);
            }
        }

        // Starts true, so an empty stage list also counts as all cleared; one uncleared stage ends
        // the scan.
        bool aIsClearAll = true;
        foreach (Stage aStage in ST_Singleton<Stages>.GetInstance().GetStages())
        {
            if (!aStage.IsClear())
            {
                aIsClearAll = false;
                break;
            }
        }
        ST_Singleton<Game>.GetInstance().SetClear(aIsClearAll);

        Player aPlayer = Player.GetMyself();
        if (mScore > aPlayer.GetHighScore())
        {
            aPlayer.SetHighScore(mScore);
        }

        ST_Singleton<ST_GameData>.GetInstance().Save();
    }

    /// <summary>
    /// Ignores the API result and only refreshes the result menu if GetMenu returns one.
    /// </summary>
    private void OnUploadScore(ServerAPI iAPI)
    {
        Menu_Result aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Result>(MENU_NAME_RESULT, false);
        if (aMenu != null)
        {
            aMenu.UpdateStatus();
        }
    }

    /// <summary>
    /// Returns the coroutine so a caller can yield on it until loading completes.
    /// </summary>
    public YieldInstruction Prepare()
    {
        return StartCoroutine(PrepareProcess());
    }

    public YieldInstruction Terminate()
    {
        return StartCoroutine(TerminateProcess());
    }

    /// <summary>
    /// Ignored while playing or while the intro is already running; starts the puzzle BGM before
    /// the intro.
    /// </summary>
    public void Begin()
    {
        if (mIsPlaying)
        {
            return;
        }

        if (mIsStartProduction)
        {
            return;
        }

        ST_Singleton<ST_SoundManager>.GetInstance().PlayBGM(BGM.PUZZLE);

        StartCoroutine(StartProduction());
    }

    /// <summary>
    /// Only acts while paused. If a countdown is already running, it just flags a re-run; otherwise
    /// it starts a new countdown.
    /// </summary>
    public void ResumeFromPause()
    {
        if (!mIsPause)
        {
            return;
        }

        mIsReresume = mIsResumeProduction;

        if (!mIsReresume)
        {
            StartCoroutine(ResumeProduction());
        }
    }

    /// <summary>
    /// Runs at most once per play, because mIsPlaying is cleared before the result coroutine starts
    /// and later calls return early.
    /// </summary>
    public void MissionFinish(bool iIsTimeUp, bool iIsForceClear = false, bool iIsForceFailed = false)
    {
        if (!mIsPlaying)
        {
            return;
        }

        mIsPlaying = false;

        StartCoroutine(ResultProduction(iIsTimeUp, iIsForceClear, iIsForceFailed));
    }

    /// <summary>
    /// mColorCount starts at MeteorColor.MAX until PrepareProcess lowers it, and mUFOs is allocated
    /// with Game.UFO_MAX empty slots.
    /// </summary>
    protected override void Initialize()
    {
        mLevel = null;
        mColorCount = (int)MeteorColor.MAX;
        mPuzzleMenu = null;
        mStroke = null;
        mPlanet = null;
        mMeteorPool = null;
        mMeteorManager = null;
        mWave = null;
        mMission = null;
        mVolcanos = null;
        mUFOs = new UFOController[Game.UFO_MAX];
        mIsPlaying = false;
        mIsPause = false;
        mIsStartProduction = false;
        mIsResumeProduction = false;
        mIsReresume = false;
        mResumeProduction = null;
        mIsUpdateTime = false;
        mTime = 0.0f;
        mScore = 0;
    }

    /// <summary>
    /// Does nothing unless playing and not paused; time grows by ST_Time's delta, so ST_Time's own
    /// pause also affects it.
    /// </summary>
    private void Update()
    {
        if (!mIsPlaying)
        {
            return;
        }

        if (mIsPause)
        {
            return;
        }

        if (mIsUpdateTime)
        {
            mTime += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        }

        if (mStroke != null)
        {
            mStroke.StartStroke();
        }
    }

    /// <summary>
    /// Unity passes true when the application goes into the background; the game auto-pauses only
    /// during active, unpaused play.
    /// </summary>
    private void OnApplicationPause(bool iPause)
    {
        if (iPause)
        {
            if (mIsPlaying)
            {
                if (!mIsPause)
                {
                    Pause();
                }
            }
        }
    }

    /// <summary>
    /// Each tutorial page is shown once: IsFinishDirect is checked, the page is awaited, then the
    /// phase is marked finished. Some phases have several triggers: volcanos also trigger the
    /// hard-meteor page, and virus seconds also trigger the diamond-meteor page.
    /// </summary>
    private IEnumerator StartProduction()
    {
        mIsStartProduction = true;

        TutorialManager aTutorialManager = ST_Singleton<TutorialManager>.GetInstance();
        bool aIsVolcano = (mLevel.Volcanos.Length > 0);
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.VOLCANO) && aIsVolcano)
        {
            yield return aTutorialManager.ShowTutorialPage(TutorialPhase.VOLCANO);
            aTutorialManager.SetFinish(TutorialPhase.VOLCANO, true);
        }
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.HARD_METEOR))
        {
            if (mLevel.HardCount > 0 || mLevel.Wave.HardRate > 0 || aIsVolcano)
            {
                yield return aTutorialManager.ShowTutorialPage(TutorialPhase.HARD_METEOR);
                aTutorialManager.SetFinish(TutorialPhase.HARD_METEOR, true);
            }
        }
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.CHAMELEON) && mLevel.Wave.ChameleonRate > 0)
        {
            yield return aTutorialManager.ShowTutorialPage(TutorialPhase.CHAMELEON);
            aTutorialManager.SetFinish(TutorialPhase.CHAMELEON, true);
        }
        bool aIsDiamondVirus = (mLevel.VirusSeconds > 0);   
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.DIAMOND_VIRUS) && aIsDiamondVirus)
        {
            yield return aTutorialManager.ShowTutorialPage(TutorialPhase.DIAMOND_VIRUS);
            aTutorialManager.SetFinish(TutorialPhase.DIAMOND_VIRUS, true);
        }
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.DIAMOND_METEOR))
        {
            if (mLevel.Wave.DiamondRate > 0 || aIsDiamondVirus)
            {
                yield return aTutorialManager.ShowTutorialPage(TutorialPhase.DIAMOND_METEOR);
                aTutorialManager.SetFinish(TutorialPhase.DIAMOND_METEOR, true);
            }
        }
        // The big-meteor page needs all three big settings to be positive; any zero skips it.
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.BIT_METEOR) && 
            mLevel.Wave.BigSpan > 0 && mLevel.Wave.BigSpot > 0 && mLevel.Wave.BigCount > 0)
        {
            yield return aTutorialManager.ShowTutorialPage(TutorialPhase.BIT_METEOR);
            aTutorialManager.SetFinish(TutorialPhase.BIT_METEOR, true);
        }
        if (!aTutorialManager.IsFinishDirect(TutorialPhase.UFO_REQUEST) && mLevel.UFOCount > 0)
        {
            yield return aTutorialManager.ShowTutorialPage(TutorialPhase.UFO_REQUEST);
            aTutorialManager.SetFinish(TutorialPhase.UFO_REQUEST, true);
        }

        // The stream controller singleton may not exist in this scene, hence the null check.
        MeteorStreamController aMeteorStreamController = ST_Singleton<MeteorStreamController>.GetInstance();
        if (aMeteorStreamController != null)
        {
            aMeteorStreamController.StartProduction();
        }

        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

        // The friend-UFO intro plays only on planet levels. Its sprite takes the friend's
        // downloaded icon material, which PrepareProcess waited for.
        if (!mLevel.IsMeteorStream && mFriendUFO != null)
        {
            Transform aCommingUFO = aUIManager.Create("UI_Production_FriendUFOComing");
            ST_SpriteMesh aMesh = aCommingUFO.GetComponentInChildren<ST_SpriteMesh>();
            aMesh.renderer.material = mFriendUFO.GetComponentInChildren<UI_FacebookIcon>().Icon.material;
            // The created production object destroys itself when its animation ends; Unity's null
            // comparison then turns true and the loop exits.
            while (aCommingUFO != null)
            {
                yield return null;
            }
        }

        Transform aPlayLets = aUIManager.Create("UI_Production_PlayLets");
        while (aPlayLets != null)
        {
            yield return null;
        }

        Transform aPlayStart = aUIManager.Create("UI_Production_PlayStart");

        // When a tutorial boots, the coroutine waits for the start animation and never sets
        // mIsPlaying, so play starts only once SetPlaying(true) is called. Otherwise it waits a
        // fixed 1.2 seconds, without waiting for the animation, and enables play.
        if (ST_Singleton<TutorialManager>.GetInstance().BootTutorial())
        {
            while (aPlayStart != null)
            {
                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(1.2f);

            mIsPlaying = true;
        }

        // Cleared on both paths, so Begin is blocked afterwards only by mIsPlaying.
        mIsStartProduction = false;
    }

    /// <summary>
    /// Shows the countdown and waits for it to disappear. If ResumeFromPause was called again
    /// meanwhile, it restarts the countdown in a new coroutine and ends this one. Otherwise it
    /// clears its flag and calls Resume.
    /// </summary>
    private IEnumerator ResumeProduction()
    {
        mIsResumeProduction = true;

        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        mResumeProduction = aUIManager.Create("UI_Production_CountDown");
        while (mResumeProduction != null)
        {
            yield return null;
        }

        if (mIsReresume)
        {
            mIsReresume = false;
            StartCoroutine(ResumeProduction());
            yield break;
        }

        mIsResumeProduction = false;

        Resume();
    }

    private IEnumerator ResultProduction(bool iIsTimeUp, bool iIsForceClear, bool iIsForceFailed)
    {
        // This singleton lookup normally returns this same instance.
        PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        Transform aProduction = null;

        // On time-up, the BGM fades over 0.5 seconds during the time-up animation, followed by a
        // further 1-second pause.
        if (iIsTimeUp)
        {
            aProduction = aUIManager.Create("UI_Production_TimeUp");

            ST_Singleton<ST_SoundManager>.GetInstance().StopBGM(0.5f);
            ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.TIME_UP);

            while (aProduction != null)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);
        }

        // A forced clear wins, and a forced failure yields not-clear without asking the mission.
        // Only when neither is forced is the mission re-evaluated with UpdateClear(false).
        bool aIsClear = iIsForceClear;
        if (!iIsForceClear && !iIsForceFailed)
        {
            mMission.UpdateClear(false);
            aIsClear = mMission.IsClear();
        }

        if (aIsClear)
        {
            // Special meteors are split by type so they can be removed in a fixed order: bombs,
            // then UFO requests, then black holes.
            List<MeteorController> aBombs = new List<MeteorController>();
            List<MeteorController> aUFORequests = new List<MeteorController>();
            List<MeteorController> aBlackHoles = new List<MeteorController>();
            foreach (MeteorController aMeteor in aPuzzleManager.GetMeteorManager().GetMeteors())
            {
                if (aMeteor.Type == MeteorType.BOMB)
                {
                    aBombs.Add(aMeteor);
                }
                else if (aMeteor.Type == MeteorType.UFO_REQUEST)
                {
                    aUFORequests.Add(aMeteor);
                }
                else if (aMeteor.Type == MeteorType.BLACK_HOLE)
                {
                    aBlackHoles.Add(aMeteor);
                }
            }

            if (aBombs.Count > 0 || aUFORequests.Count > 0 || aBlackHoles.Count > 0)
            {
                aProduction = aUIManager.Create("UI_Production_SpecialBonus");

                ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.CLEAR_BONUS);

                while (aProduction != null)
                {
                    yield return null;
                }

                StrokeController aStroke = aPuzzleManager.GetStroke();

                if (aBombs.Count > 0)
                {
                    foreach (MeteorController aMeteor in aBombs)
                    {
                        // RemoveFinish returns the vanish effect object or null. The coroutine
                        // waits for the effect to be destroyed, then 0.5 seconds; a null result
                        // skips both waits.
                        GameObject aVanisher = aStroke.RemoveFinish(aMeteor);
                        if (aVanisher != null)
                        {
                            while (aVanisher != null)
                            {
                                yield return null;
                            }
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    yield return new WaitForSeconds(0.5f);
                }

                if (aUFORequests.Count > 0)
                {
                    foreach (MeteorController aMeteor in aUFORequests)
                    {
                        GameObject aVanisher = aStroke.RemoveFinish(aMeteor);
                        if (aVanisher != null)
                        {
                            while (aVanisher != null)
                            {
                                yield return null;
                            }
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    yield return new WaitForSeconds(0.5f);
                }

                if (aBlackHoles.Count > 0)
                {
                    foreach (MeteorController aMeteor in aBlackHoles)
                    {
                        GameObject aVanisher = aStroke.RemoveFinish(aMeteor);
                        if (aVanisher != null)
                        {
                            while (aVanisher != null)
                            {
                                yield return null;
                            }
                            yield return new WaitForSeconds(0.8f);
                        }
                    }
                    // Extra pauses: 1 second after black holes if UFO requests were also removed,
                    // or 2 seconds when UFO requests existed but no black holes did.
                    if (aUFORequests.Count > 0)
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                }
                else if (aUFORequests.Count > 0)
                {
                    yield return new WaitForSeconds(2.0f);
                }
            }

            // Counts meteors that are non-null and not vanishing; zero means the board was fully
            // cleared.
            int aRemainingCount = 0;
            foreach (MeteorController aMeteor in aPuzzleManager.GetMeteorManager().GetMeteors())
            {
                if (aMeteor != null && !aMeteor.IsVanish())
                {
                    ++aRemainingCount;
                }
            }
            if (aRemainingCount == 0)
            {
                aProduction = aUIManager.Create("UI_Production_DestroidBonus");

                ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.DESTROISE_BONUS);

                AddScore(DestroidsBonusScore);

                while (aProduction != null)
                {
                    yield return null;
                }
            }

            aProduction = aUIManager.Create("UI_Production_MissionClear01");

            ST_Singleton<ST_SoundManager>.GetInstance().PlayBGM(BGM.SUCCESS);
        }
        else
        {
            // A failed mission costs one energy.
            ST_Singleton<EnergyManager>.GetInstance().AddEnergy(-1);

            aProduction = aUIManager.Create("UI_Production_MissionFailed01");

            ST_Singleton<ST_SoundManager>.GetInstance().PlayBGM(BGM.FAILED);
        }

        // Waits for whichever clear or failure animation was created last, then opens the result
        // menu.
        while (aProduction != null)
        {
            yield return null;
        }

        aUIManager.BootMenu(MENU_NAME_RESULT, mPuzzleMenu);
    }

    /// <summary>
    /// Resets time and score before anything else loads, so a repeated preparation starts from
    /// zero.
    /// </summary>
    private IEnumerator PrepareProcess()
    {
        mIsUpdateTime = true;
        mTime = 0.0f;
        mScore = 0;

        ST_Resources aResources = ST_Singleton<ST_Resources>.GetInstance();
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        
        ST_ResourcePoolManager aPoolManager = ST_Singleton<ST_ResourcePoolManager>.GetInstance();
        ST_ResourcePool aPool = null;
        // Pre-creates pooled instances of digit glyphs and the score popup under the Score group,
        // so popups during play come from the pools; each Reserve count is fixed per resource.
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/0");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/1");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/2");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/3");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/4");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/5");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/6");
        aPool.Reserve(2);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/7");
        aPool.Reserve(2);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/8");
        aPool.Reserve(2);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/9");
        aPool.Reserve(2);
        aPool = aPoolManager.RegisterResource("Score", "Font_Limit/Dot");
        aPool.Reserve(1);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/0");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/1");
        aPool.Reserve(6);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/2");
        aPool.Reserve(4);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/3");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/4");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/5");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/6");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/7");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/8");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_LifeAndChainCounter/9");
        aPool.Reserve(3);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/0");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/1");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/2");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/3");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/4");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/5");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/6");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/7");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/8");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_001/9");
        aPool.Reserve(10);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/0");
        aPool.Reserve(200);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/1");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/2");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/3");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/4");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/5");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/6");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/7");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/8");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "Font_Score_002/9");
        aPool.Reserve(50);
        aPool = aPoolManager.RegisterResource("Score", "UIs/UI_Production_ScorePopUp");
        aPool.Reserve(100);

        Stages aStages = ST_Singleton<Stages>.GetInstance();
        Stage aStage = aStages.GetCurrent();
        // The level is taken from the stage the Stages singleton currently points to.
        mLevel = aStage.GetCurrent();

        mColorCount = Mathf.Min(mLevel.ColorCount, (int)MeteorColor.MAX);
        Items aItems = ST_Singleton<Items>.GetInstance();
        Item aSubtructColor = aItems.GetItem(ItemID.SUBTRUCT_COLOR);
        // An item is consumed only if it is flagged for use and at least one is owned: one is
        // removed, the use flag is cleared, its use count grows by one and usage is tracked.
        if (aSubtructColor.IsUse() && aSubtructColor.GetPossessCount() > 0)
        {
            aSubtructColor.AddPossessCount(-1);
            aSubtructColor.SetUse(false);
            aSubtructColor.AddUseCount(1);
            aSubtructColor.UseTracking();

            mColorCount -= 1;
        }

        // Loads map 2 for meteor-stream levels and map 1 for planet levels.
        yield return MapManager.Load(mLevel.IsMeteorStream ? 2 : 1);

        mPuzzleMenu = aUIManager.GetMenu<Menu_Puzzle>(MENU_NAME_PUZZLE, true);
        // The yield-null steps spread loading and instantiation over several frames, one object
        // per frame.
        yield return null;
        aUIManager.BootMenu(MENU_NAME_PUZZLE);
        yield return null;
        StrokeController aStrokeResource = aResources.Get<StrokeController>("Objects/StrokeController");
        yield return null;
        mStroke = aSceneManager.Instantiate<StrokeController>(aStrokeResource);
        yield return null;
        aStrokeResource = null;
        yield return null;
        
        // Stream levels get a MeteorBox instead of a planet, so mPlanet stays null on them.
        if (mLevel.IsMeteorStream)
        {
            MeteorBox aMeteorBoxResource = aResources.Get<MeteorBox>("Objects/MeteorBox");
            yield return null;
            mMeteorBox = aSceneManager.Instantiate<MeteorBox>(aMeteorBoxResource);
            yield return null;
            mMeteorBox.SetUp();
            aMeteorBoxResource = null;
        }
        else
        {
            // The planet prefab is chosen by stage ID padded to three digits, so stage 7 loads
            // Planets/Planet_007.
            PlanetController aPlanetResource = aResources.Get<PlanetController>(string.Format("Planets/Planet_{0:000}", aStage.ID));
            yield return null;
            mPlanet = aSceneManager.Instantiate<PlanetController>(aPlanetResource);
            yield return null;
            mPlanet.SetUp(mLevel.Rotations);
            aPlanetResource = null;
        }
        MeteorPool aMeteorPoolResource = aResources.Get<MeteorPool>("Objects/MeteorPool");
        yield return null;
        mMeteorPool = aSceneManager.Instantiate<MeteorPool>(aMeteorPoolResource);
        yield return null;
        // The pool is prepared and awaited before MeteorManager exists, because meteors are
        // created from the pool later in this method.
        yield return mMeteorPool.Preparation(false);
        aMeteorPoolResource = null;
        MeteorManager aMeteorManagerResource = aResources.Get<MeteorManager>("Objects/MeteorManager");
        yield return null;
        mMeteorManager = aSceneManager.Instantiate<MeteorManager>(aMeteorManagerResource);
        yield return null;
        aMeteorManagerResource = null;
        yield return mMeteorManager.SetUp(mLevel.IsMeteorStream, mLevel.VirusSeconds, mLevel.UFOCount);
        WaveController aWaveResource = aResources.Get<WaveController>("Objects/WaveController");
        yield return null;
        mWave = aSceneManager.Instantiate<WaveController>(aWaveResource);
        yield return null;
        mWave.SetUp(mLevel.IsMeteorStream, mLevel.Wave);
        aWaveResource = null;
    
        MissionController aMissionResource = aResources.Get<MissionController>("Objects/MissionController");
        yield return null;
        mMission = aSceneManager.Instantiate<MissionController>(aMissionResource);
        yield return null;
        mMission.SetUp(mLevel.Mission);
        aMissionResource = null;

        if (mLevel.Volcanos.Length > 0)
        {
            VolcanoController aVolcanoResource = aResources.Get<VolcanoController>("Objects/Volcano");
            mVolcanos = new VolcanoController[mLevel.Volcanos.Length];
            for (int aIndex = 0; aIndex < mLevel.Volcanos.Length; ++aIndex)
            {
                // Volcanos are parented to the planet transform, so this relies on mPlanet having
                // been created.
                mVolcanos[aIndex] = ST_Unity.Instantiate<VolcanoController>(aVolcanoResource, mPlanet.transform);
                mVolcanos[aIndex].SetUp(mLevel.Volcanos[aIndex]);
            }
        }

        // UFOs exist only on planet levels; each unlocked and active slot gets its own instance at
        // the same index.
        if (!mLevel.IsMeteorStream)
        {
            Player aMyself = Player.GetMyself();
            for (int aIndex = 0; aIndex < Game.UFO_MAX; ++aIndex)
            {
                Player.UFOSettings aSettings = aMyself.GetUFO(aIndex);
                if (!aSettings.IsUnlocked || !aSettings.IsActive)
                {
                    continue;
                }

                UFOController aUFOResource = aSettings.GetResource<UFOController>();
                yield return null;
                mUFOs[aIndex] = aSceneManager.Instantiate<UFOController>(aUFOResource);
                yield return null;
                aUFOResource = null;
                mUFOs[aIndex].SetUp(aSettings);
            }

            Player.UFOSettings aFriendSettings = aMyself.GetFriendUFO();
            // Friends are fetched by polling the request. On error or with no friends, no friend
            // UFO is made. Otherwise one friend is picked at random, and loading waits until that
            // friend's icon has downloaded.
            if (aFriendSettings.IsActive)
            {
                SocialAPIs.GetFriends aGetFriends = new SocialAPIs.GetFriends();
                ST_Singleton<SocialManager>.GetInstance().Request(aGetFriends);
                while (!aGetFriends.IsDone())
                {
                    yield return null;
                }
                if (!aGetFriends.IsError())
                {
                    SocialUser[] aFriends = aGetFriends.GetUsers();
                    if (aFriends != null && aFriends.Length > 0)
                    {
                        string aFacebookID = aFriends[Random.Range(0, aFriends.Length)].FacebookID;
                        if (aFacebookID != null)
                        {
                            UFOController aFriendUFOResource = aFriendSettings.GetResource<UFOController>();
                            yield return null;
                            mFriendUFO = aSceneManager.Instantiate<UFOController>(aFriendUFOResource);
                            yield return null;
                            aFriendUFOResource = null;
                            mFriendUFO.SetUp(aFriendSettings);
                            mFriendUFO.SetUser(aFacebookID);

                            UI_FacebookIcon aFacebookIcon = mFriendUFO.GetComponentInChildren<UI_FacebookIcon>();
                            while (!aFacebookIcon.IsDownloaded())
                            {
                                yield return null;
                            }
                        }
                    }
                }
            }
        }

        Item aStartingBomb = aItems.GetItem(ItemID.STARTING_BOMB);
        int aBombCount = 0;
        if (aStartingBomb.IsUse() && aStartingBomb.GetPossessCount() > 0)
        {
            aStartingBomb.AddPossessCount(-1);
            aStartingBomb.SetUse(false);
            aStartingBomb.AddUseCount(1);
            aStartingBomb.UseTracking();

            // The starting-bomb item turns 3 normal meteors into bombs below; the black-hole item
            // adds 2 black holes.
            aBombCount = 3;
        }

        Item aStartingBlackHole = aItems.GetItem(ItemID.STARTING_BLACK_HOLE);
        int aBlackHoleCount = 0;
        if (aStartingBlackHole.IsUse() && aStartingBlackHole.GetPossessCount() > 0)
        {
            aStartingBlackHole.AddPossessCount(-1);
            aStartingBlackHole.SetUse(false);
            aStartingBlackHole.AddUseCount(1);
            aStartingBlackHole.UseTracking();

            aBlackHoleCount = 2;
        }

        List<MeteorController> aMeteors = new List<MeteorController>();
        // For each colour index, MeteorCounts gives how many meteors to make. Indices at or above
        // mColorCount get a random colour within the allowed range, so the total count is kept.
        // For example, with mColorCount 4 and MeteorCounts[5] = 3, three random-colour meteors
        // among colours 0..3 are made.
        for (int aColorIndex = 0; aColorIndex < (int)MeteorColor.MAX; ++aColorIndex)
        {
            MeteorColor aColor = (MeteorColor)aColorIndex;
            int aCreateCount = mLevel.MeteorCounts[aColorIndex];
            for (int aIndex = 0; aIndex < aCreateCount; ++aIndex)
            {
                if (aColorIndex < mColorCount)
                {
                    aMeteors.Add(mMeteorManager.CreateMeteor(MeteorType.NORMAL, aColor, false));
                }
                else
                {
                    aMeteors.Add(mMeteorManager.CreateRandomColorMeteor(MeteorType.NORMAL, mColorCount));
                }
            }
        }
        for (int aIndex = 0; aIndex < mLevel.HardCount; ++aIndex)
        {
            aMeteors.Add(mMeteorManager.CreateRandomColorMeteor(MeteorType.HARD, mColorCount));
        }
        for (int aIndex = 0; aIndex < aBlackHoleCount; ++aIndex)
        {
            aMeteors.Add(mMeteorManager.CreateMeteor(MeteorType.BLACK_HOLE, MeteorColor.NONE, false));
        }
        // Draws meteors in random order into a new list and swaps the first normal meteors drawn,
        // up to aBombCount, for bombs of the same colour. Hard meteors and black holes are never
        // swapped.
        if (aBombCount > 0)
        {
            List<MeteorController> aOldMeteors = aMeteors;
            aMeteors = new List<MeteorController>();
            while (aOldMeteors.Count > 0)
            {
                MeteorController aMeteor = aOldMeteors[Random.Range(0, aOldMeteors.Count)];
                aOldMeteors.Remove(aMeteor);
                if (aBombCount > 0 && aMeteor.Type == MeteorType.NORMAL)
                {
                    MeteorColor aColor = aMeteor.Color;
                    // The replaced meteor leaves the manager's list too (a null calculator removes it
                    // silently); left there, it would be listed twice once the pool hands it out again.
                    mMeteorManager.VanishMeteor(null, aMeteor);
                    mMeteorPool.ReturnMeteor(aMeteor);
                    aMeteor = mMeteorManager.CreateMeteor(MeteorType.BOMB, aColor, false);
                    aBombCount -= 1;
                }
                aMeteors.Add(aMeteor);
            }
        }
        // The count is captured first because the list shrinks. Each step removes a random meteor
        // and gives it the next slot, so meteors land in slots 0..n-1 in random order.
        int aMeteorCount = aMeteors.Count;
        for (int aIndex = 0; aIndex < aMeteorCount; ++aIndex)
        {
            MeteorController aMeteor = aMeteors[Random.Range(0, aMeteors.Count)];
            aMeteor.transform.position = CalculateInitialPosition(aIndex);
            aMeteors.Remove(aMeteor);
        }

        mPuzzleMenu.UpdateStatus();

        // Saving here persists the item counts consumed above even if the session is abandoned.
        ST_Singleton<ST_GameData>.GetInstance().Save();

        yield return null;

        MeteorStreamController aMeteorStreamController = ST_Singleton<MeteorStreamController>.GetInstance();
        if (aMeteorStreamController != null)
        {
            aMeteorStreamController.ResetState();
        }
    }

    /// <summary>
    /// Stream layout: columns of 8, with x = -1 + 0.8*column and y = 3 - 0.8*row plus jitter of up
    /// to 0.1, rotated about Z by MeteorBox.ANGLE; index 10 gives column 1, row 2, so x -0.2 and y
    /// 1.4 before jitter and rotation. Planet layout: 24 meteors per ring at radius 8 around the Y
    /// axis, 15 degrees apart.
    /// </summary>
    private Vector3 CalculateInitialPosition(int iIndex)
    {
        Vector3 aPosition = Vector3.zero;
        if (mLevel.IsMeteorStream)
        {
            int aColumn = iIndex / 8;
            aPosition.x = -1.0f + 0.8f * aColumn;
            aPosition.y = 3.0f - 0.8f * (iIndex % 8);
            aPosition.y += Random.Range(-0.1f, 0.1f);
            aPosition = Quaternion.Euler(0f, 0f, MeteorBox.ANGLE) * aPosition;
        }
        else
        {
            int aRing = iIndex / 24;
            float aRate = (iIndex % 24) / 24.0f;
            float aAngle = 360.0f * aRate;
            aPosition = Quaternion.AngleAxis(aAngle, Vector3.up) * (Vector3.back * 8.0f);
            // Integer division makes ring heights alternate 0, 1, -1, 2, -2 for rings 0 to 4;
            // index 30 is ring 1, at 90 degrees and height 1.
            aPosition.y = (aRing + 1) / 2 * 1.0f * ((aRing % 2 == 0) ? -1.0f : 1.0f);
            
        }
        return aPosition;
    }

    /// <summary>
    /// Stops any Everyplay recording, then closes the result, pause and puzzle menus in that order,
    /// waiting for each. It destroys UFOs, volcanos and the countdown, then the other scene objects
    /// one per frame. It releases the map and finally clears unused menus.
    /// </summary>
    private IEnumerator TerminateProcess()
    {
        if (Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }

        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_RESULT);
        yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_PAUSE);
        yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_PUZZLE);
        mPuzzleMenu = null;
        ST_Unity.Destroy(ref mFriendUFO);
        for (int i = 0; i < Game.UFO_MAX; ++i)
        {
            ST_Unity.Destroy(ref mUFOs[i]);
        }
        if (mVolcanos != null)
        {
            for (int aIndex = 0; aIndex < mVolcanos.Length; ++aIndex)
            {
                ST_Unity.DestroyGameObject(ref mVolcanos[aIndex]);
            }
            mVolcanos = null;
        }
        ST_Unity.DestroyGameObject(ref mResumeProduction);

        yield return null;
        ST_Unity.DestroyGameObject(ref mStroke);
        yield return null;
        ST_Unity.DestroyGameObject(ref mPlanet);
        yield return null;
        ST_Unity.DestroyGameObject(ref mMeteorBox);
        yield return null;
        ST_Unity.DestroyGameObject(ref mMeteorManager);
        yield return null;
        // The pool's Termination runs before its object is destroyed, and after MeteorManager is
        // gone.
        mMeteorPool.Termination();
        ST_Unity.DestroyGameObject(ref mMeteorPool);
        yield return null;
        ST_Unity.DestroyGameObject(ref mWave);
        yield return null;
        ST_Unity.DestroyGameObject(ref mMission);
        yield return null;

        yield return MapManager.Release();

        aUIManager.DestroyUnusedMenus();
        yield return null;
    }
}
