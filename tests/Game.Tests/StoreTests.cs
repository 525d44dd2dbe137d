/*
 * Plays the store, purchase, refund, restore and ad flows as a player would: each test writes a
 * save file, starts at the title, taps named screen paths and reads the screen text from
 * Program.Look. A purchase first passes the game's own rules (item limit, one purchase at a time,
 * energy only when empty), and any refusal shows in Dialog_Common without the store being asked.
 * Once the store answers, the result shows in Dialog_Purchase. Store.Pay is called before the tap,
 * so that product's answer comes back paid, and what is given is checked on screen, in singletons
 * and in the saved GameData.json.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// The store, purchases and ads, played from the title as a player would. The store stand-in answers each purchase
/// unpaid once its screen has been up a second; only these tests pay or refund (Store.Pay, Store.Refund).
/// </summary>
public class StoreTests : IDisposable {
    /// <summary>
    /// An energy save section at 0 and healing, with {now} replaced by the current time in Enter.
    /// The leading comma is there because Enter appends it after the DB section.
    /// </summary>
    private const string ENERGY_EMPTY = ",'ENG':{'Value':'0','IsHealing':'True','Time':'{now}'}";

    public StoreTests() {
        // xUnit makes a new instance for each test and disposes it afterwards, so Store.Reset runs
        // both before and after every test.
        Store.Reset();
    }

    public void Dispose() {
        Store.Reset();
    }

    /// <summary>
    /// A phone that has played before (language chosen, tutorial off, first stage visit and today's bonus done) plus
    /// iSaved (more save sections, JSON with ' for "), started and taken from the title into the stages.
    /// </summary>
    private static Run Enter(string iSaved = "") {
        Run aRun = new Run();
        // Save sections are written with ' for " and turned into JSON on the next line. LastDate
        // is today's date, so the daily bonus counts as already taken.
        string aSaved = "{'GAME':{'LanguageQuestion':'True'},'TTR':{'Enabled':'False','Flag_013':'True'},"
            + "'DB':{'LastDate':'" + DateTime.Now.Date + "','Count':'0','Index':'0'}" + iSaved + "}";
        // {now} is replaced before the quote swap, and the file is written before StartTitle so
        // the title loads it.
        File.WriteAllText(Path.Combine(aRun.Folder, "GameData.json"), aSaved.Replace("{now}", DateTime.Now.ToString()).Replace('\'', '"'));
        aRun.StartTitle();
        // Five seconds covers the change from the title scene to the stages.
        Tap("Menu_Title/Start", 5.0f);
        Assert.Contains("menu Menu_Stage", Program.Look());
        return aRun;
    }

    private static void Tap(string iPath, float iSeconds = 0.5f) {
        // The path is the assertion's message, so a tap that lands on nothing names itself.
        Assert.True(Program.Tap(iPath), iPath);
        Program.Wait(iSeconds);
    }

    /// <summary>
    /// The store's answer, once its screen has closed, in the purchase result dialog; OK closes it.
    /// </summary>
    private static void Answered(string iMessage) {
        // Waits until the store's screen has been up SCREEN_SECONDS, plus half a second more, so
        // the answer dialog is already showing.
        Program.Wait(Store.SCREEN_SECONDS + 0.5f);
        Assert.Contains("Dialog_Purchase/Message: " + iMessage, Program.Look());
        Tap("Dialog_Purchase/OK");
    }

    /// <summary>
    /// A rule's refusal in the common dialog; OK closes it.
    /// </summary>
    private static void Refused(string iMessage) {
        Assert.Contains("Dialog_Common/Message: " + iMessage, Program.Look());
        Tap("Dialog_Common/OK");
    }

    private static bool IsBanner() {
        return Activity.GetInstance().IsBanner();
    }

    [Fact]
    public void StoreListsTheProductsWithTheOwnedCounts() {
        // Counts come from the ITEM save section; Product_001 has no entry and shows Owned: 0.
        Enter(",'ITEM':{'Item_002.PossessCount':'2','Item_004.PossessCount':'9'}");
        Tap("Menu_Universe/Top/Store");
        string aScreen = Program.Look();
        Assert.Contains("Menu_Store/Center/Product_001/Count: Owned: 0", aScreen);
        Assert.Contains("Menu_Store/Center/Product_002/Count: Owned: 2", aScreen);
        Assert.Contains("Menu_Store/Center/Product_004/Count: Owned: 9", aScreen);
        // Tapping a product opens the purchase menu with its name; No and then Back leave the
        // store entirely.
        Tap("Menu_Store/Center/Product_002");
        Assert.Contains("Menu_PurchaseItem/Center/Name: Starting Bombs", Program.Look());
        Tap("Menu_PurchaseItem/Center/No");
        Tap("Menu_Store/Top/Back");
        Assert.DoesNotContain("menu Menu_Store", Program.Look());
    }

    /// <summary>
    /// Runs every buy flow once with no Pay queued, so each ends in a cancelled answer. The asserts
    /// at the end show that nothing was granted.
    /// </summary>
    [Fact]
    public void EachBuyFlowAsksAndShowsTheUnpaidAnswer() {
        Enter(ENERGY_EMPTY);
        Tap("Menu_Universe/Top/Store");
        Tap("Menu_Store/Center/Product_001");
        Assert.Contains("Menu_PurchaseItem/Center/Message: Buy 3 Color Cuts?", Program.Look());
        Tap("Menu_PurchaseItem/Center/Yes");
        Answered("The purchase of Color Cut ×3 was cancelled.");
        Tap("Menu_PurchaseItem/Center/No");
        Tap("Menu_Store/Top/Back");

        Tap("Menu_Universe/Top/DisableAds");
        Assert.Contains("Menu_PurchaseDisableAds/Center/Message: Remove all ads from the game for good.", Program.Look());
        Tap("Menu_PurchaseDisableAds/Center/Yes");
        Answered("The purchase of Remove Ads was cancelled.");
        Tap("Menu_PurchaseDisableAds/Center/No");

        // Energy is bought through a confirmation in Dialog_Common, which appears before the store
        // is asked.
        Tap("Menu_Stage/Top/EnergyLocator/UI_Energy");
        Tap("Menu_PurchaseEnergy/Center/Purchase");
        Assert.Contains("Dialog_Common/Message: Buy an energy refill?", Program.Look());
        Tap("Dialog_Common/Yes");
        Answered("The purchase of Energy Refill was cancelled.");
        Tap("Menu_PurchaseEnergy/Top/Back");

        // The Ready screen's item slot leads to the same purchase menu as the store's product
        // list.
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        Tap("Menu_Ready/Center/Item");
        Tap("Menu_ItemSelect/Center/Item2");
        Assert.Contains("Menu_PurchaseItem/Center/Message: Buy 3 Starting Bombs?", Program.Look());
        Tap("Menu_PurchaseItem/Center/Yes");
        Answered("The purchase of Starting Bombs ×3 was cancelled.");
        Tap("Menu_PurchaseItem/Center/No");

        Tap("Menu_Universe/Top/UFO", 1.0f);
        Tap("Menu_UFO/Locked/Purchase");
        Assert.Contains("Menu_PurchaseUFO/Center/Label: Support UFO No. 1", Program.Look());
        Tap("Menu_PurchaseUFO/Center/Yes");
        Answered("The purchase of Support UFO No. 1 was cancelled.");

        // Unpaid: nothing was given.
        Assert.Contains("button Menu_UFO/Locked/Purchase", Program.Look());
        Assert.True(IsBanner());
        Assert.Equal(0, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Assert.Equal(0, ST_Singleton<Items>.GetInstance().GetItem(ItemID.STARTING_BOMB).GetPossessCount());
    }

    [Fact]
    public void ItemRulesRefuseMoreThanNineAndASecondPurchaseWhileOneRuns() {
        // 7 owned plus 3 bought would make 10, over the limit of 9. The refusal comes at once,
        // with no wait for the store.
        Enter(",'ITEM':{'Item_001.PossessCount':'7'}");
        Tap("Menu_Universe/Top/Store");
        Tap("Menu_Store/Center/Product_001");
        Tap("Menu_PurchaseItem/Center/Yes");
        Refused("You can hold up to 9 of each item.");
        Tap("Menu_PurchaseItem/Center/No");

        Tap("Menu_Store/Center/Product_002");
        // The two Yes taps are 0.1 s apart, so the second one comes while the first purchase's
        // store screen is still up. It is refused, and the first purchase then answers as usual.
        Tap("Menu_PurchaseItem/Center/Yes", 0.1f);
        Tap("Menu_PurchaseItem/Center/Yes", 0.1f);
        Refused("A purchase is in progress. Please wait a moment.");
        Answered("The purchase of Starting Bombs ×3 was cancelled.");
    }

    [Fact]
    public void EnergyRefillIsRefusedOnceEnergyIsBackAndBoughtAdRemovalIsNotOfferedAgain() {
        Enter(ENERGY_EMPTY);
        // Paid before the tap, so this refill is the one the store grants.
        Store.Pay("heal_energy");
        Tap("Menu_Stage/Top/EnergyLocator/UI_Energy");
        Tap("Menu_PurchaseEnergy/Center/Purchase");
        Tap("Dialog_Common/Yes");
        // Asked again while the store's screen is up: the paid refill lands before the answer.
        Tap("Menu_PurchaseEnergy/Center/Purchase");
        Answered("Thank you for purchasing Energy Refill!");
        // After the refill, energy is no longer 0, so the same request is refused by the rule
        // instead of reaching the store.
        Tap("Dialog_Common/Yes");
        Refused("You can refill energy only when it has run out.");
        Tap("Menu_PurchaseEnergy/Top/Back");

        Store.Pay("disable_ads");
        Tap("Menu_Universe/Top/DisableAds");
        Tap("Menu_PurchaseDisableAds/Center/Yes");
        Answered("Thank you for purchasing Remove Ads!");
        // Already purchased: the screen closes as it opens, before Yes can be pressed.
        Tap("Menu_Universe/Top/DisableAds");
        Assert.DoesNotContain("menu Menu_PurchaseDisableAds", Program.Look());
    }

    [Fact]
    public void PaidPurchasesAreAppliedSavedAndShownAndRefundsTakeThemBack() {
        Run aRun = Enter(ENERGY_EMPTY);
        // Pays for one product of each kind: items, energy, ad removal and a UFO. Their order
        // matches the refund messages checked further down.
        string[] aProducts = { "item_001", "heal_energy", "disable_ads", "millionasteroid_ufo_001" };
        foreach (string aProduct in aProducts) {
            Store.Pay(aProduct);
        }
        Tap("Menu_Universe/Top/Store");
        Tap("Menu_Store/Center/Product_001");
        Tap("Menu_PurchaseItem/Center/Yes");
        Answered("Thank you for purchasing Color Cut ×3!");
        // The owned count goes from 0 to 3 while the purchase menu is still open.
        Assert.Contains("Menu_Store/Center/Product_001/Count: Owned: 3", Program.Look());
        Tap("Menu_PurchaseItem/Center/No");
        Tap("Menu_Store/Top/Back");

        Tap("Menu_Stage/Top/EnergyLocator/UI_Energy");
        Tap("Menu_PurchaseEnergy/Center/Purchase");
        Tap("Dialog_Common/Yes");
        Answered("Thank you for purchasing Energy Refill!");
        string aScreen = Program.Look();
        // A full refill shows 5, and the Purchase button is gone.
        Assert.Contains("Menu_PurchaseEnergy/Center/Count: 5", aScreen);
        Assert.DoesNotContain("button Menu_PurchaseEnergy/Center/Purchase", aScreen);
        Tap("Menu_PurchaseEnergy/Top/Back");

        Tap("Menu_Universe/Top/DisableAds");
        Tap("Menu_PurchaseDisableAds/Center/Yes");
        Answered("Thank you for purchasing Remove Ads!");
        Assert.DoesNotContain("menu Menu_PurchaseDisableAds", Program.Look());
        Assert.False(IsBanner());

        Tap("Menu_Universe/Top/UFO", 1.0f);
        Tap("Menu_UFO/Locked/Purchase");
        Tap("Menu_PurchaseUFO/Center/Yes");
        Answered("Thank you for purchasing Support UFO No. 1!");
        aScreen = Program.Look();
        Assert.DoesNotContain("menu Menu_PurchaseUFO", aScreen);
        Assert.DoesNotContain("Menu_UFO/Locked", aScreen);

        // The save file already holds each purchase, without an explicit save call. The first UFO
        // is keyed BuyUFO_000.
        string aSaved = File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json"));
        Assert.Contains("\"Item_001.PossessCount\":\"3\"", aSaved);
        Assert.Contains("\"ENG\":{\"Value\":\"5\"", aSaved);
        Assert.Contains("\"DisableAds\":\"True\"", aSaved);
        Assert.Contains("\"BuyUFO_000.Unlocked\":\"True\"", aSaved);

        // Every refund returns true. Each one then gets its own Dialog_Purchase, and these are
        // closed one after another in refund order.
        foreach (string aProduct in aProducts) {
            Assert.True(Store.Refund(aProduct));
        }
        foreach (string aName in new[] { "Color Cut ×3", "Energy Refill", "Remove Ads", "Support UFO No. 1" }) {
            Answered(aName + " was refunded.");
        }
        // The refunds take everything back: the UFO is locked again, the banner returns, and each
        // saved value is reset.
        Assert.Contains("button Menu_UFO/Locked/Purchase", Program.Look());
        Assert.True(IsBanner());
        aSaved = File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json"));
        Assert.Contains("\"Item_001.PossessCount\":\"0\"", aSaved);
        Assert.Contains("\"ENG\":{\"Value\":\"0\"", aSaved);
        Assert.Contains("\"DisableAds\":\"False\"", aSaved);
        Assert.Contains("\"BuyUFO_000.Unlocked\":\"False\"", aSaved);
    }

    [Fact]
    public void PuzzleBuysThroughThePauseAndARefundDuringPlayIsShownAtTheNextPause() {
        Enter();
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        Tap("Menu_Ready/Center/Play", 8.0f);
        Tap("Menu_Puzzle/VanishMeteor");
        Assert.Contains("menu Menu_Pause", Program.Look());
        Assert.Contains("Menu_PurchaseItem/Center/Message: Buy 3 Meteor Sweepers?", Program.Look());
        Tap("Menu_PurchaseItem/Center/Yes");
        Answered("The purchase of Meteor Sweeper ×3 was cancelled.");
        // The first try comes back cancelled; paying then makes the second Yes succeed, which
        // gives 3 sweepers.
        Store.Pay("item_004");
        Tap("Menu_PurchaseItem/Center/Yes");
        Answered("Thank you for purchasing Meteor Sweeper ×3!");
        Item aItem = ST_Singleton<Items>.GetInstance().GetItem(ItemID.VANISH_METEOR);
        Assert.Equal(3, aItem.GetPossessCount());
        Tap("Menu_PurchaseItem/Center/No");
        // Resuming takes up to 5 s before the puzzle plays again.
        Tap("Menu_Pause/Resume", 5.0f);
        Assert.True(ST_Singleton<PuzzleManager>.GetInstance().IsPlaying());

        // A refund during play shows no dialog and takes nothing until the next pause, where it is
        // reported and the count drops from 3 to 0.
        Assert.True(Store.Refund("item_004"));
        Program.Wait(1.0f);
        Assert.DoesNotContain("menu Dialog_Purchase", Program.Look());
        Assert.Equal(3, aItem.GetPossessCount());
        Tap("Menu_Puzzle/Pause");
        Answered("Meteor Sweeper ×3 was refunded.");
        Assert.Equal(0, aItem.GetPossessCount());
    }

    [Fact]
    public void RestoreAsksFirstThenReportsWhatTheStoreFound() {
        Enter();
        Tap("Menu_Universe/Top/Store");
        Tap("Menu_Store/Center/Restore");
        Assert.Contains("Dialog_Common/Message: Restore your previous purchases?", Program.Look());
        // Declining the restore question leaves the store unasked: no Dialog_Purchase appears even
        // after 1.5 s.
        Tap("Dialog_Common/No", 1.5f);
        Assert.DoesNotContain("menu Dialog_Purchase", Program.Look());
        Tap("Menu_Store/Center/Restore");
        Tap("Dialog_Common/Yes");
        // With nothing owned, only the general restored message appears.
        Answered("Your purchases have been restored.");
        Tap("Menu_Store/Top/Back");
        Store.Pay("disable_ads");
        Tap("Menu_Universe/Top/DisableAds");
        Tap("Menu_PurchaseDisableAds/Center/Yes");
        Answered("Thank you for purchasing Remove Ads!");

        // Installed again: the ads are back, the store does not sell the removal twice, a restore brings it back.
        Enter();
        Assert.True(IsBanner());
        Tap("Menu_Universe/Top/DisableAds");
        Tap("Menu_PurchaseDisableAds/Center/Yes");
        Answered("Could not purchase Remove Ads. Please try again later.");
        Tap("Menu_PurchaseDisableAds/Center/No");
        Tap("Menu_Universe/Top/Store");
        Tap("Menu_Store/Center/Restore");
        Tap("Dialog_Common/Yes");
        Answered("Remove Ads was restored.");
        Answered("Your purchases have been restored.");
        Assert.False(IsBanner());
    }

    [Fact]
    public void BannerIsOnUnlessAdsAreHiddenOrDisabled() {
        Run aRun = new Run();
        // This save skips the stage entry; only the language question counts as answered.
        aRun.Saved("GAME", "{\"LanguageQuestion\":\"True\"}");
        aRun.StartTitle();
        Assert.True(IsBanner());
        Tap("Menu_Title/Option", 1.0f);
        Tap("Menu_Option/PrivacyPolicy", 1.0f);
        // The banner is hidden while the privacy policy page is shown and comes back after Back.
        Assert.False(IsBanner());
        Program.Back();
        Program.Wait(1.0f);
        Assert.True(IsBanner());

        // DisableAds saved as True keeps the banner off from the first title frame.
        aRun.Saved("GAME", "{\"LanguageQuestion\":\"True\",\"DisableAds\":\"True\"}");
        aRun.StartTitle();
        Assert.False(IsBanner());
    }

    [Fact]
    public void LeavingAPuzzleOnceStageFourIsOpenShowsAFullScreenAdBeforeTheStages() {
        // Unlocking stage 4 in the save is what makes the full-screen ad appear when leaving a
        // puzzle.
        Enter(",'STG':{'Stage_004.Unlocked':'True'}");
        Tap("Menu_Stage/Levels/Level1", 1.0f);
        Tap("Menu_Ready/Center/Play", 8.0f);
        Tap("Menu_Puzzle/Pause", 1.0f);
        Tap("Menu_Pause/Quit");
        Tap("Dialog_Common/Yes", 6.0f);
        Assert.Contains("scene Scene_Stage", Program.Look());
        int aAd = Activity.Calls.IndexOf("ShowFullScreenAds()");
        // The ad call must fall strictly between the PUZZLE tracking call and the last STAGE one.
        // If any of these calls is missing, IndexOf gives -1 and the range check fails: for
        // example, a missing ad gives -1, which is below the lower bound of at least 0.
        Assert.InRange(aAd, Activity.Calls.IndexOf("ScreenTracking(PUZZLE)") + 1, Activity.Calls.LastIndexOf("ScreenTracking(STAGE)") - 1);
    }
}
