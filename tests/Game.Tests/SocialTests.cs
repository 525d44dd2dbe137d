/*
 * Drives the game through Facebook login, friend lists, ranking, energy requests and presents,
 * invites and score upload against a game server started for each test. Checks use both the screen
 * text from Program.Look and the server's store. The constructor points the game at the world file
 * and the server's host map and seeds two friends who already play. Dispose stops the server and
 * clears both settings. Helpers start the title over a prior save, log in, tap and wait, and
 * assert on the single request sent through FB.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook, friends and the game server. The Facebook world is World.json (the player Sam; his friends Ann, Bob
/// and Cid); on the game server Ann (on stage 1) and Bob (on stage 2) already play and have best scores on level 1.
/// </summary>
public class SocialTests : IDisposable {
    /// <summary>
    /// Facebook IDs of the three friends; the player's own is 100000000000001.
    /// </summary>
    private const string ANN = "100000000000002";
    private const string BOB = "100000000000003";
    private const string CID = "100000000000004";
    /// <summary>
    /// The Send button on the first ([0]) row of Ready's ranking list, which holds the top-ranked
    /// friend, ANN.
    /// </summary>
    private const string SEND = "Menu_Ready/Center/Ranking/List/Contents/UI_HighScoreUser[0]/Send";
    private readonly Run mRun = new Run();

    public SocialTests() {
        Environment.SetEnvironmentVariable("FACEBOOK_WORLD", Path.Combine(AppContext.BaseDirectory, "World.json"));
        GameServer.Start(0, null);
        // Read after Start so the WWW host map names the server just started.
        Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, GameServer.HostMap);
        Plays("Ann", ANN, 1, 3000);
        Plays("Bob", BOB, 2, 1500);
    }

    public void Dispose() {
        GameServer.Stop();
        Environment.SetEnvironmentVariable("FACEBOOK_WORLD", null);
        Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, null);
    }

    private static void Plays(string iName, string iFacebookID, int iStageID, int iScore) {
        // Binds the friend's ID to a store user and saves a base64 JSON body naming the friend's
        // stage, which decides where a friend UFO appears. It then uploads iScore for level 1,
        // which the Ready ranking reads back.
        GameStore.User aUser = GameServer.Store.Bind("FACEBOOK", iFacebookID, iName, 0);
        GameServer.Store.Save(aUser, Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"StageID\":" + iStageID + "}")));
        GameServer.Store.UploadScore(aUser, 1, 1, iScore);
    }

    private static GameStore.User Sam() {
        // Looks the player up by the user ID SocialManager holds once logged in.
        return GameServer.Store.Find(ST_Singleton<SocialManager>.GetInstance().GetUserID());
    }

    /// <summary>
    /// The title of a game played before: language chosen, tutorial and first stage message seen, today's bonus taken.
    /// </summary>
    private void StartTitle(int iEnergy = 5) {
        // The DB section's LastDate is today, so no daily bonus menu appears; energy defaults to a
        // full 5.
        mRun.Saved("GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"False\",\"Flag_013\":\"True\"}",
            "DB", "{\"LastDate\":\"" + DateTime.Now.Date + "\",\"Count\":\"0\",\"Index\":\"0\"}", "ENG", "{\"Value\":\"" + iEnergy + "\"}");
        mRun.StartTitle();
    }

    private static void LogIn() {
        Assert.True(Program.Tap("Menu_Title/Facebook/LogIn"));
        // The first wait lets the logging-in dialog give way to its result, which OK then closes.
        Program.Wait(1.0f);
        Assert.True(Program.Tap("Dialog_Common/OK"));
        Program.Wait(1.0f);
    }

    private static void Tap(string iPath, float iSeconds = 1.0f) {
        Assert.True(Program.Tap(iPath));
        Program.Wait(iSeconds);
    }

    private static FB.AppRequestRecord Sent(string iKind, params string[] iTo) {
        // Assert.Single fails unless exactly one app request was sent. SentTo is compared in
        // order, so callers list recipients in the order the game sends them.
        FB.AppRequestRecord aRequest = Assert.Single(FB.SentRequests);
        Assert.Equal("{\"Kind\":\"" + iKind + "\"}", aRequest.Data);
        Assert.Equal(iTo, aRequest.SentTo);
        return aRequest;
    }

    [Fact]
    public void LogInShowsTheLoggingInDialogThenItsResult() {
        StartTitle();
        Assert.True(Program.Tap("Menu_Title/Facebook/LogIn"));
        // The logging-in message shows right after the tap, before any wait lets the login finish.
        Assert.Contains("Dialog_Facebook/Message: Logging in to Facebook...", Program.Look());
        Program.Wait(1.0f);
        Assert.Contains("Dialog_Common/Message: You are now logged in to Facebook.", Program.Look());
        Tap("Dialog_Common/OK");
        string aScreen = Program.Look();
        Assert.DoesNotContain("menu Dialog_Facebook", aScreen);
        Assert.Contains("button Menu_Title/Facebook/LogOut", aScreen);
    }

    [Fact]
    public void LogInBindsTheUserAndRegistersTheFriends() {
        StartTitle();
        LogIn();
        GameStore.User aSam = Sam();
        Assert.Equal("Sam", aSam.Name);
        Assert.Equal("100000000000001", Assert.Single(aSam.Bounds).PID);
        // Assert.Equal compares the sequences in order: ANN, BOB, CID.
        Assert.Equal(new[] { ANN, BOB, CID }, aSam.Friends.Select(iFriend => iFriend.PID));
    }

    [Fact]
    public void LogOutSwitchesBack() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Facebook/LogOut");
        Assert.Contains("button Menu_Title/Facebook/LogIn", Program.Look());
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void LoginIsRestoredAtBoot() {
        StartTitle();
        LogIn();
        // Starting the title again, with no new tap, must bring back the logged-in state.
        mRun.StartTitle();
        Assert.Contains("button Menu_Title/Facebook/LogOut", Program.Look());
        Assert.True(FB.IsLoggedIn);
    }

    [Fact]
    public void StagesSaveTheProgressAndShowFriendsUFOsWithTheirIcons() {
        StartTitle();
        LogIn();
        // A picture that can't be had (the server has no such path) is asked for first; the friends' come all the same.
        Assert.Null(ST_Singleton<FacebookManager>.GetInstance().LoadIcon("0/0"));
        Tap("Menu_Title/Start", 5.0f);
        // Entering the stages uploaded the player's progress as base64 JSON, the same form Plays
        // seeds for friends.
        Assert.Equal("{\"StageID\":1}", Encoding.UTF8.GetString(Convert.FromBase64String(Sam().Data)));
        // Only Ann is on stage 1, where the map is.
        StageUFO aUFO = Assert.Single(Engine.GetObjects(), iObject => iObject.GetComponent<StageUFO>() != null).GetComponent<StageUFO>();
        Assert.Equal(1, aUFO.GetStageID());
        Texture aIcon = ST_Singleton<FacebookManager>.GetInstance().LoadIcon(ANN);
        Assert.NotNull(aIcon);
        // Assert.Same checks identity: the UFO shows the very texture LoadIcon returns.
        Assert.Same(aIcon, aUFO.GetComponent<UI_FacebookIcon>().Icon.material.mainTexture);
    }

    [Fact]
    public void ReadyRanksTheFriendsBestScores() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Stage/Levels/Level1", 2.0f);
        string aScreen = Program.Look();
        // Two ranked players, ANN and BOB; the player has no score on level 1 yet.
        Assert.Contains("Menu_Ready/Center/Ranking/RankTotal: 2", aScreen);
        string aRows = "text Menu_Ready/Center/Ranking/List/Contents/UI_HighScoreUser/";
        // Comparing positions in the screen text checks order: 3000 must come above 1500, and the
        // names follow their scores.
        Assert.True(aScreen.IndexOf(aRows + "Score: 3000") < aScreen.IndexOf(aRows + "Score: 1500"));
        Assert.True(aScreen.IndexOf(aRows + "Name: Ann") < aScreen.IndexOf(aRows + "Name: Bob"));
    }

    [Fact]
    public void SendGivesAFriendEnergyOnceWithinTheWait() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Stage/Levels/Level1", 2.0f);
        Tap(SEND);
        Sent("ENERGY_PRESENT", ANN);
        // Program.Tap returns false when the button takes no tap, so a second present within the
        // wait is refused.
        Assert.False(Program.Tap(SEND));

        mRun.StartTitle();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Stage/Levels/Level1", 2.0f);
        // After a restart, the Send button is still listed (Look prints the path without the row
        // index) yet still refuses taps. FB.SentRequests holds no new request, so the wait
        // outlives the restart.
        Assert.Contains("button " + SEND.Replace("[0]", ""), Program.Look());
        Assert.False(Program.Tap(SEND));
        Assert.Empty(FB.SentRequests);
    }

    [Fact]
    public void AtZeroEnergyTheFacebookButtonAsksChosenFriends() {
        StartTitle(0);
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Stage/Top/EnergyLocator/UI_Energy");
        Tap("Menu_PurchaseEnergy/Center/Facebook", 2.0f);
        string aScreen = Program.Look();
        Assert.Contains("UI_Request/Name: Ann Lee", aScreen);
        Assert.Contains("UI_Request/Name: Cid Moor", aScreen);
        // Tapping the second row chooses that friend; the single request then goes to BOB alone.
        Tap("Menu_Request/Center/List/Contents/UI_Request[1]", 0.1f);
        Tap("Menu_Request/Center/OK");
        Sent("ENERGY_REQUEST", BOB);
        Assert.DoesNotContain("menu Menu_Request", Program.Look());
    }

    [Fact]
    public void MessagesListRequestsAndPresentsCountedOnTheBadge() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        // The badge counts the two messages listed next: one request and one present.
        Assert.Contains("Menu_Universe/Top/Message/Count/Value: 2", Program.Look());
        Tap("Menu_Universe/Top/Message");
        string aScreen = Program.Look();
        Assert.Contains("UI_Message/Message: Ann is asking for energy.", aScreen);
        Assert.Contains("UI_Message/Message: Bob sent you energy!", aScreen);
    }

    [Fact]
    public void AcceptingPresentsAddsEnergyAndAnsweringRequestsSendsPresents() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Universe/Top/Message");
        Tap("Menu_Message/Center/All", 0.1f);
        Tap("Menu_Message/Center/OK");
        // Accepting the present raises 5 to 6. Answering ANN's energy request sends ANN a present,
        // the one request that Sent finds.
        Assert.Equal(6, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Sent("ENERGY_PRESENT", ANN);
        Assert.Contains("UI_Message/Message: You received energy from Bob.", Program.Look());
        Tap("Menu_Message/Top/Back");
        // With every message handled, the badge count is no longer shown.
        Assert.DoesNotContain("Message/Count/Value", Program.Look());
    }

    [Fact]
    public void InviteInvitesTheFriends() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Universe/Top/UFO");
        Tap("Menu_UFO/Locked/Invite");
        // One invite carries all three friends, and the store records each of them as invited.
        Sent("FRIEND_INVITE", ANN, BOB, CID);
        Assert.Equal(3, Sam().Invited.Count);
    }

    [Fact]
    public void TheInviteCountOfTheServerUnlocksUFOs() {
        GameStore.User aSam = GameServer.Store.Bind("FACEBOOK", "100000000000001", "Sam", 0);
        // Five invites recorded on the server before login, the number the locked UFO's message
        // asks for, so the UFO shows unlocked.
        GameServer.Store.Invite(aSam, "FACEBOOK", new[] { "1", "2", "3", "4", "5" });
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Universe/Top/UFO");
        string aScreen = Program.Look();
        Assert.DoesNotContain("Menu_UFO/Locked", aScreen);
        Assert.Contains("Menu_UFO/Info/Laser", aScreen);
    }

    [Fact]
    public void APlayedLevelsScoreIsUploadedAndRanked() {
        StartTitle();
        LogIn();
        Tap("Menu_Title/Start", 5.0f);
        Tap("Menu_Stage/Levels/Level1", 2.0f);
        // The 80-second wait lets the level play out to the result menu, by which time exactly one
        // score must be on the server.
        Tap("Menu_Ready/Center/Play", 80.0f);
        GameStore.Score aScore = Assert.Single(Sam().Scores);
        string aScreen = Program.Look();
        Assert.Contains("Menu_Result/Score: " + aScore.Value, aScreen);
        Assert.Contains("Menu_Result/Ranking/List/Contents/UI_HighScoreUser/Name: Sam", aScreen);
    }

    [Fact]
    public void WithTheServerStoppedTheLoginReportsItsFailure() {
        StartTitle();
        LogIn();
        GameServer.Stop();
        // The restart cannot restore the login.
        mRun.StartTitle();
        Assert.Contains("button Menu_Title/Facebook/LogIn", Program.Look());
        // With the server stopped, the failure appears within the one-second wait after the tap.
        Tap("Menu_Title/Facebook/LogIn");
        Assert.Contains("Dialog_Common/Message: Could not log in to Facebook. Please try again later.", Program.Look());
        Tap("Dialog_Common/OK");
        Assert.Contains("button Menu_Title/Facebook/LogIn", Program.Look());
    }

    [Fact]
    public void WithTheServerSilentTheLoginFailsAfterTheGamesTimeOut() {
        // Accepts connections and never answers.
        TcpListener aSilent = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port, read back through LocalEndpoint.
        aSilent.Start();
        try {
            // Routes the game server's host to the listener that never answers.
            Environment.SetEnvironmentVariable(WWW.HOST_MAP_SETTING, "https://game-server.example=http://" + aSilent.LocalEndpoint);
            StartTitle();
            Tap("Menu_Title/Facebook/LogIn", 9.0f);
            string aScreen = Program.Look();
            Assert.Contains("Dialog_Facebook/Message: Logging in to Facebook...", aScreen);
            Assert.DoesNotContain("Dialog_Common", aScreen);
            Program.Wait(2.0f);
            // After 9 seconds the login is still pending; by 11 seconds it has failed, so the
            // game's timeout falls between the two.
            Assert.Contains("Dialog_Common/Message: Could not log in to Facebook. Please try again later.", Program.Look());
        } finally {
            aSilent.Stop();
        }
    }

    [Fact]
    public void WithTheServerStoppedTheStagesGoOnWithoutFriends() {
        StartTitle(0);
        LogIn();
        GameServer.Stop();
        Tap("Menu_Title/Start", 5.0f);
        Assert.Contains("menu Menu_Universe", Program.Look());
        // Without the server, no friend UFO is placed, yet the stage scene still opens.
        Assert.DoesNotContain(Engine.GetObjects(), iObject => iObject.GetComponent<StageUFO>() != null);
        // No friends to ask for energy, no ranking.
        Tap("Menu_Stage/Top/EnergyLocator/UI_Energy");
        Tap("Menu_PurchaseEnergy/Center/Facebook", 2.0f);
        Assert.DoesNotContain("UI_Request", Program.Look());
        // The two Backs close the request menu and the energy purchase menu to return to the stage
        // map.
        Program.Back();
        Program.Back();
        Program.Wait(1.0f);
        Tap("Menu_Stage/Levels/Level1", 2.0f);
        string aScreen = Program.Look();
        // The ranking total shows dashes when no ranking could be loaded.
        Assert.Contains("Menu_Ready/Center/Ranking/RankTotal: ----", aScreen);
        Assert.DoesNotContain("UI_HighScoreUser", aScreen);
    }
}
