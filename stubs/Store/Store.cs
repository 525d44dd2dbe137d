// Stand-in for the phone's billing service (Google Play In-app Billing, reached through the Java side) that
// ST_PurchaseManager talks to. Nothing can be charged here: every purchase is answered unpaid (the player did not
// pay, as when the payment sheet is closed), a second after it was asked, while the sheet is up; a restore finds
// nothing but what was paid. Only a test's own call can pay or refund: Store.Pay(productID) before the purchase,
// Store.Refund(productID) after it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The billing service. Answers are queued in order and taken by ST_PurchaseManager once due: a
/// purchase or restore after the store's own screen has been up for SCREEN_SECONDS (the real
/// service calls back only when the player closes its payment sheet), a refund at once.
/// </summary>
public static class Store {
    /// <summary>
    /// How long the store's screen stays up before a purchase or restore is answered, in game seconds.
    /// </summary>
    public const float SCREEN_SECONDS = 1.0f;

    public enum Result {
        /// <summary>The purchase was paid.</summary>
        PAID,
        /// <summary>The purchase ended without payment.</summary>
        UNPAID,
        /// <summary>The purchase could not be made: the product is already owned.</summary>
        FAILED,
        /// <summary>A paid purchase was paid back.</summary>
        REFUNDED,
        /// <summary>A restore found this owned product.</summary>
        RESTORED,
        /// <summary>A restore has reported everything it found.</summary>
        RESTORE_FINISHED,
    }

    public struct Answer {
        public Result Result;
        /// <summary>
        /// Empty for RESTORE_FINISHED.
        /// </summary>
        public string ProductID;
        /// <summary>
        /// The frame clock (Time.realtimeSinceStartup) from which the answer may be taken.
        /// </summary>
        internal float Due;
    }

    private static readonly Queue<Answer> sAnswers = new Queue<Answer>();
    /// <summary>
    /// Products whose next purchase a test has paid for.
    /// </summary>
    private static readonly List<string> sPayments = new List<string>();
    /// <summary>
    /// Paid purchases not refunded, one entry per purchase.
    /// </summary>
    private static readonly List<string> sPaid = new List<string>();
    /// <summary>
    /// Paid non-consumable products; these are what a restore finds.
    /// </summary>
    private static readonly List<string> sOwned = new List<string>();

    public static bool IsAvailable() {
        return true;
    }

    /// <summary>
    /// Starts a purchase. It is answered PAID if a test paid for it, FAILED for a non-consumable
    /// already owned, else UNPAID.
    /// </summary>
    public static void Purchase(string iProductID, bool iIsConsumable) {
        if (!iIsConsumable && sOwned.Contains(iProductID)) {
            AddAnswer(Result.FAILED, iProductID, SCREEN_SECONDS);
            return;
        }
        if (!sPayments.Remove(iProductID)) {
            AddAnswer(Result.UNPAID, iProductID, SCREEN_SECONDS);
            return;
        }
        sPaid.Add(iProductID);
        if (!iIsConsumable) {
            sOwned.Add(iProductID);
        }
        AddAnswer(Result.PAID, iProductID, SCREEN_SECONDS);
    }

    /// <summary>
    /// Reports each owned non-consumable (RESTORED), then RESTORE_FINISHED.
    /// </summary>
    public static void Restore() {
        foreach (string aProductID in sOwned) {
            AddAnswer(Result.RESTORED, aProductID, SCREEN_SECONDS);
        }
        AddAnswer(Result.RESTORE_FINISHED, string.Empty, SCREEN_SECONDS);
    }

    /// <summary>
    /// Takes the oldest answer not yet taken, once it is due.
    /// </summary>
    public static bool TakeAnswer(out Answer oAnswer) {
        float aNow = Time.realtimeSinceStartup;
        // A clock that went back (the engine was started again) makes every waiting answer due.
        if (sAnswers.Count == 0 || (sAnswers.Peek().Due > aNow && sAnswers.Peek().Due - aNow <= SCREEN_SECONDS)) {
            oAnswer = new Answer();
            return false;
        }
        oAnswer = sAnswers.Dequeue();
        return true;
    }

    /// <summary>
    /// For tests only: the next purchase of iProductID is paid.
    /// </summary>
    public static void Pay(string iProductID) {
        sPayments.Add(iProductID);
    }

    /// <summary>
    /// For tests only: pays back one paid purchase of iProductID, answered REFUNDED. False when
    /// none was paid.
    /// </summary>
    public static bool Refund(string iProductID) {
        if (!sPaid.Remove(iProductID)) {
            return false;
        }
        sOwned.Remove(iProductID);
        AddAnswer(Result.REFUNDED, iProductID, 0.0f);
        return true;
    }

    /// <summary>
    /// For tests only: forgets payments, purchases and answers.
    /// </summary>
    public static void Reset() {
        sAnswers.Clear();
        sPayments.Clear();
        sPaid.Clear();
        sOwned.Clear();
    }

    private static void AddAnswer(Result iResult, string iProductID, float iSeconds) {
        Answer aAnswer = new Answer();
        aAnswer.Result = iResult;
        aAnswer.ProductID = iProductID;
        aAnswer.Due = Time.realtimeSinceStartup + iSeconds;
        sAnswers.Enqueue(aAnswer);
        Debug.Log("Store: " + iResult + " " + iProductID);
    }
}
