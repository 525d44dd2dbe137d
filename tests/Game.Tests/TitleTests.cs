/*
 * Drives the title scene through a fresh Run, tapping, dragging and going back by screen path, and
 * checks the screen text, singletons and components found among the engine's objects. It covers
 * the one-time language question, volumes and language in the options, help paging, the credit
 * scene, the meteor shape switch kept over a quit, sign-in gating, the quit question and the
 * one-time tutorial question.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests {
    /// <summary>
    /// When iIsLanguageAnswered is true, this accepts the language menu as it stands and waits a
    /// second. Otherwise the question is left on screen for the test.
    /// </summary>
    private static Run StartTitle(bool iIsLanguageAnswered) {
        Run aRun = new Run();
        aRun.StartTitle();
        if (iIsLanguageAnswered) {
            Assert.True(Program.Tap("Menu_Language/OK"));
            Program.Wait(1.0f);
        }
        return aRun;
    }

    private static T Find<T>() where T : Component {
        // Returns the first T found in Engine.GetObjects order, or null if no object has one.
        return Engine.GetObjects().Select(iObject => iObject.GetComponent<T>()).FirstOrDefault(iComponent => iComponent != null);
    }

    [Fact]
    public void BootsIntoTheTitleWithMeteorsFalling() {
        StartTitle(true);
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Title", aScreen);
        Assert.Contains("menu Menu_Title", aScreen);
        Assert.Contains("Menu_Title/Copyright: © The developers", aScreen);
        Assert.Contains("button Menu_Title/Start", aScreen);
        // Counts active meteors moving downward on the y axis; between 4 and 10 inclusive must be
        // falling.
        MeteorController[] aFalling = Engine.GetObjects()
            .Select(iObject => iObject.GetComponent<MeteorController>())
            .Where(iMeteor => iMeteor != null && iMeteor.gameObject.activeInHierarchy && iMeteor.rigidbody.velocity.y < 0.0f)
            .ToArray();
        Assert.InRange(aFalling.Length, 4, 10);
    }

    [Fact]
    public void LanguageIsAskedOnceAndTurnsTheTexts() {
        Run aRun = StartTitle(false);
        Assert.Contains("menu Menu_Language", Program.Look());
        Assert.True(Program.Tap("Menu_Language/Japanese"));
        Assert.True(Program.Tap("Menu_Language/OK"));
        Program.Wait(1.0f);
        // The title is brought back in with the new language.
        Assert.Contains("Menu_Title/Copyright: © 開発チーム", Program.Look());

        // Starting the same Run again skips the question and keeps Japanese, so the choice was
        // saved.
        aRun.StartTitle();
        string aScreen = Program.Look();
        Assert.DoesNotContain("menu Menu_Language", aScreen);
        Assert.Contains("© 開発チーム", aScreen);
    }

    [Fact]
    public void OptionSetsVolumesAndLanguageThenReturns() {
        StartTitle(true);
        ST_SoundManager aSound = ST_Singleton<ST_SoundManager>.GetInstance();
        Assert.True(Program.Tap("Menu_Title/Option"));
        Program.Wait(1.0f);
        // Off sets a volume to 0 and On sets it to 1.
        Assert.True(Program.Tap("Menu_Option/BGM/Off"));
        Assert.True(Program.Tap("Menu_Option/SE/Off"));
        Assert.Equal(0.0f, aSound.GetVolumeBGM());
        Assert.Equal(0.0f, aSound.GetVolumeSE());
        Assert.True(Program.Tap("Menu_Option/SE/On"));
        Assert.Equal(1.0f, aSound.GetVolumeSE());
        // The BGM slider spans 220 pixels around the screen centre, 150 above it.
        Program.Drag(130.0f, 550.0f, 240.0f, 550.0f, 0.5f);
        Assert.InRange(aSound.GetVolumeBGM(), 0.45f, 0.55f);

        // One Next moves from the language set at start to Japanese.
        Assert.True(Program.Tap("Menu_Option/Language/Next"));
        Assert.Equal(ST_Language.Japanese, ST_Singleton<ST_Localize>.GetInstance().GetLanguage());
        Assert.True(Program.Tap("Menu_Option/PrivacyPolicy"));
        Program.Wait(1.0f);
        // The privacy policy page follows the language. The first Back closes the web view and the
        // second closes the options.
        Assert.EndsWith("/japanese.html", Find<WebViewObject>().GetURL());
        Program.Back();
        Program.Wait(1.0f);
        Program.Back();
        Program.Wait(1.0f);
        string aScreen = Program.Look();
        Assert.Contains("menu Menu_Title", aScreen);
        Assert.DoesNotContain("menu Menu_Option", aScreen);
    }

    [Fact]
    public void HelpPagesThroughItsPages() {
        StartTitle(true);
        Program.Tap("Menu_Title/Option");
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Menu_Option/Help"));
        Program.Wait(1.0f);
        STEZ_PagingList aPages = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Help>("Menu_Help").GetComponentInChildren<STEZ_PagingList>();
        // Help holds 8 pages; a 300-pixel swipe to the left moves to page index 1.
        Assert.Equal(8, aPages.GetItemCount());
        Program.Drag(400.0f, 400.0f, 100.0f, 400.0f, 0.3f);
        Program.Wait(1.0f);
        Assert.Equal(1, aPages.GetCurrentPage());
        Program.Back();
        Program.Wait(1.0f);
        Assert.Contains("menu Menu_Option", Program.Look());
    }

    [Fact]
    public void CreditOpensAndBackReturns() {
        StartTitle(true);
        Assert.True(Program.Tap("Menu_Title/Credit"));
        // Three seconds covers the scene change to the credit; going back is given four.
        Program.Wait(3.0f);
        Assert.Contains("scene Scene_Credit", Program.Look());
        Program.Back();
        Program.Wait(4.0f);
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Title", aScreen);
        Assert.Contains("menu Menu_Title", aScreen);
    }

    [Fact]
    public void ShapeSwitchChangesTheMeteorsAndIsKeptOverAQuit() {
        Run aRun = StartTitle(true);
        Assert.True(Program.Tap("Menu_Title/ShapeChange"));
        Program.Wait(1.0f);
        // After the switch, the pool's first normal meteor uses the red shape resource.
        Assert.Same(Resources.Load<Transform>("Meteors_Shape/Meteor_RED"), Find<MeteorPool>().Normals[0].Resource);
        // Nothing saves the switch but the quit.
        Program.Play(new StringReader("quit\n"));

        aRun.StartTitle();
        Assert.True(ST_Singleton<Game>.GetInstance().IsShapeChange());
        Assert.Same(Resources.Load<Transform>("Meteors_Shape/Meteor_RED"), Find<MeteorPool>().Normals[0].Resource);
    }

    [Fact]
    public void AchievementsAnswerOnlyWhenSignedIn() {
        StartTitle(true);
        // Signed out, the achievements button does not answer the tap.
        Assert.False(Program.Tap("Menu_Title/GameGroup/Game"));
        // Signing in swaps the SignIn button for SignOut, and then the achievements button
        // answers.
        Assert.True(Program.Tap("Menu_Title/Google+/SignIn"));
        Program.Wait(0.5f);
        string aScreen = Program.Look();
        Assert.Contains("button Menu_Title/Google+/SignOut", aScreen);
        Assert.DoesNotContain("button Menu_Title/Google+/SignIn", aScreen);
        Assert.True(Program.Tap("Menu_Title/GameGroup/Game"));
        Assert.True(Program.Tap("Menu_Title/Google+/SignOut"));
        Program.Wait(0.5f);
        Assert.Contains("button Menu_Title/Google+/SignIn", Program.Look());
    }

    [Fact]
    public void BackAsksToQuitAndYesEnds() {
        StartTitle(true);
        // Back on the title asks a quit question. No leaves Engine.IsQuit false, and Yes sets it.
        Program.Back();
        Program.Wait(0.5f);
        Assert.Contains("menu Dialog_Common", Program.Look());
        Assert.True(Program.Tap("Dialog_Common/No"));
        Program.Wait(0.5f);
        Assert.False(Engine.IsQuit);
        Program.Back();
        Program.Wait(0.5f);
        Assert.True(Program.Tap("Dialog_Common/Yes"));
        Program.Wait(0.5f);
        Assert.True(Engine.IsQuit);
    }

    [Fact]
    public void TheTitleAnswersNothingUnderTheQuitQuestion() {
        StartTitle(true);
        Program.Back();
        Program.Wait(0.5f);
        // While the quit question is up, each title button refuses the tap. After No, Option works
        // again.
        Assert.False(Program.Tap("Menu_Title/Credit"));
        Assert.False(Program.Tap("Menu_Title/Option"));
        Assert.False(Program.Tap("Menu_Title/Start"));
        Program.Wait(0.5f);
        string aScreen = Program.Look();
        Assert.Contains("scene Scene_Title", aScreen);
        Assert.Contains("menu Dialog_Common", aScreen);
        Assert.DoesNotContain("menu Menu_Option", aScreen);
        Assert.True(Program.Tap("Dialog_Common/No"));
        Program.Wait(0.5f);
        Assert.True(Program.Tap("Menu_Title/Option"));
        Program.Wait(1.0f);
        Assert.Contains("menu Menu_Option", Program.Look());
    }

    [Fact]
    public void StartAsksForTheTutorialOnceThenGoesToTheStages() {
        Run aRun = StartTitle(true);
        // The first Start asks about the tutorial, and answering No turns it off. The second Start
        // asks nothing and requests the stage scene directly.
        Assert.True(Program.Tap("Menu_Title/Start"));
        Program.Wait(0.5f);
        Assert.Contains("menu Dialog_Common", Program.Look());
        Assert.True(Program.Tap("Dialog_Common/No"));
        Program.Wait(0.5f);
        Assert.False(ST_Singleton<TutorialManager>.GetInstance().IsEnabled());
        Assert.True(Program.Tap("Menu_Title/Start"));
        Assert.True(ST_Singleton<ST_SceneManager>.GetInstance().IsRequestScene(Scene.STAGE));
    }
}
