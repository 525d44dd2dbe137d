// Stand-in for the Facebook SDK for Unity 5.x's static FB API (the members the scripts call). No dialog is shown and
// nothing goes over the network: Init completes at once, Login signs in the local user of the world file
// (FacebookWorld, setting FACEBOOK_WORLD), Graph calls are answered from that world, and AppRequest records what it
// sends (SentRequests, for tests). Every callback is invoked synchronously, before the call returns.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Facebook;
using UnityEngine;

public static class FB {
    /// <summary>One AppRequest as the game sent it, with the request id and recipients it was answered with.</summary>
    public record AppRequestRecord(string Message, string[] To, string Filters, string[] ExcludeIDs, int? MaxRecipients,
        string Data, string Title, string RequestID, string[] SentTo);

    private static FacebookWorld sWorld;
    private static bool sIsLoggedIn;
    private static int sRequestCount;
    private static readonly List<AppRequestRecord> sSentRequests = new List<AppRequestRecord>();

    public static bool IsLoggedIn { get { return sIsLoggedIn; } }

    /// <summary>Test hook: every AppRequest sent in this run, oldest first.</summary>
    public static IReadOnlyList<AppRequestRecord> SentRequests { get { return sSentRequests; } }

    /// <summary>Test hook: forgets the session, the recorded requests and the world (read again on next use).</summary>
    public static void Reset() {
        sWorld = null;
        sIsLoggedIn = false;
        sRequestCount = 0;
        sSentRequests.Clear();
    }

    private static FacebookWorld World { get { return sWorld ??= FacebookWorld.Load(); } }

    /// <summary>Reads the world file again and reports completion at once.</summary>
    public static void Init(InitDelegate iOnInitComplete, HideUnityDelegate iOnHideUnity = null, string iAuthResponse = null) {
        try {
            sWorld = FacebookWorld.Load();
        } catch (System.Exception aException) {
            // The game swallows what Init throws and then waits for ever, so the reason is logged here.
            Debug.LogError("FB.Init: " + aException.Message);
            throw;
        }
        Debug.Log("FB.Init: local user " + sWorld.UserID);
        if (iOnInitComplete != null) {
            iOnInitComplete();
        }
    }

    /// <summary>The user accepts at once; the permissions asked for are only logged.</summary>
    public static void Login(string iScope = "", FacebookDelegate iCallback = null) {
        sIsLoggedIn = true;
        Debug.Log("FB.Login(" + iScope + "): " + World.UserID);
        Answer(iCallback, FacebookWorld.ToJson(new JsonObject { ["is_logged_in"] = true, ["user_id"] = World.UserID,
            ["access_token"] = "local-access-token", ["access_token_expires_at"] = "2038-01-01T00:00:00+0000" }), null);
    }

    public static void Logout() {
        sIsLoggedIn = false;
        Debug.Log("FB.Logout");
    }

    public static void API(string iQuery, HttpMethod iMethod, FacebookDelegate iCallback = null) {
        Debug.Log("FB.API " + iMethod + " " + iQuery);
        if (!sIsLoggedIn) {
            Answer(iCallback, null, "An active access token must be used to query information about the current user.");
            return;
        }
        string aError;
        string aText = World.Graph(iMethod, iQuery, out aError);
        Answer(iCallback, aText, aError);
    }

    /// <summary>
    /// The request dialog: it sends to the given ids, or, when none are given, to every friend not excluded (up to
    /// the limit). With nobody to send to it is cancelled, and the answer then has no "to".
    /// </summary>
    public static void AppRequest(string iMessage, string[] iTo = null, string iFilters = "", string[] iExcludeIds = null,
        int? iMaxRecipients = null, string iData = "", string iTitle = "", FacebookDelegate iCallback = null) {
        Debug.Log("FB.AppRequest \"" + iTitle + "\" to " + (iTo == null ? "(friend selector)" : string.Join(",", iTo)) + " data " + iData);
        if (!sIsLoggedIn) {
            Answer(iCallback, null, "AppRequest needs a logged-in user.");
            return;
        }
        string[] aSentTo = iTo ?? World.PickFriends(iExcludeIds, iMaxRecipients);
        string aRequestID = aSentTo.Length > 0 ? (800000000000001 + sRequestCount++).ToString() : null;
        sSentRequests.Add(new AppRequestRecord(iMessage, iTo, iFilters, iExcludeIds, iMaxRecipients, iData, iTitle, aRequestID, aSentTo.Length > 0 ? aSentTo : null));
        JsonObject aAnswer = aRequestID == null ? new JsonObject { ["cancelled"] = true }
            : new JsonObject { ["request"] = aRequestID, ["to"] = new JsonArray(aSentTo.Select(iID => (JsonNode)iID).ToArray()) };
        Answer(iCallback, FacebookWorld.ToJson(aAnswer), null);
    }

    private static void Answer(FacebookDelegate iCallback, string iText, string iError) {
        if (iCallback != null) {
            iCallback(new FBResult(iText, iError));
        }
    }
}
