// Part of the stand-in for the Facebook SDK: what Facebook's servers would know of the local user, read from the JSON
// file that the environment variable FACEBOOK_WORLD names, and the Graph API calls answered from it.
// File shape (every part optional; comments and trailing commas allowed):
//   { "user": {"id": "...", "name": "...", "first_name": "..."},
//     "friends": [ {"id": "...", "name": "...", "first_name": "..."}, ... ],
//     "requests": [ {"id", "message", "created_time", "application": {"id","name","namespace"},
//                    "to": {"id","name"}, "from": {"id","name"} or a friend's id, "data": "<JSON text>" or an object}, ... ] }
// Without the setting the world is one local user with no friends and no requests. Entries are passed on as written,
// except that a request gets what the Graph API always sends when the file leaves it out (id, message, created_time,
// application, to: the local user), a "from" given as an id becomes that friend, and a "data" object becomes its JSON
// text (the Graph API sends data as a string). Deleting a request changes this run only, never the file.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Facebook;

internal class FacebookWorld {
    public const string SETTING = "FACEBOOK_WORLD";
    // Escapes as the Graph API does: a quote as \", never as \u0022 (the game decodes \uXXXX before it parses).
    private static readonly JsonSerializerOptions sWriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly JsonDocumentOptions sReadOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
    private readonly JsonObject mUser;
    private readonly JsonArray mFriends;
    private readonly JsonArray mRequests;

    private FacebookWorld(JsonObject iRoot) {
        mUser = iRoot["user"]?.DeepClone().AsObject()
            ?? new JsonObject { ["id"] = "100000000000001", ["name"] = "Local Player", ["first_name"] = "Local" };
        mFriends = iRoot["friends"]?.DeepClone().AsArray() ?? new JsonArray();
        mRequests = iRoot["requests"]?.DeepClone().AsArray() ?? new JsonArray();
        for (int i = 0; i < mRequests.Count; i++) {
            Complete(mRequests[i].AsObject(), i);
        }
    }

    /// <summary>Reads the world that FACEBOOK_WORLD names, or the default one when it is unset.</summary>
    public static FacebookWorld Load() {
        string aPath = Environment.GetEnvironmentVariable(SETTING);
        if (string.IsNullOrEmpty(aPath)) {
            return new FacebookWorld(new JsonObject());
        }
        try {
            return new FacebookWorld(JsonNode.Parse(File.ReadAllText(aPath), null, sReadOptions).AsObject());
        } catch (Exception aException) {
            throw new InvalidDataException(SETTING + "=" + aPath + ": " + aException.Message, aException);
        }
    }

    public string UserID { get { return Str(mUser["id"]); } }

    public static string ToJson(JsonNode iNode) {
        return iNode.ToJsonString(sWriteOptions);
    }

    /// <summary>
    /// Answers a Graph API call: GET /{user or friend}, GET /me/friends, GET /me/apprequests, DELETE /{request}.
    /// Returns the response body; oError is the error message when the call fails (the body then holds the error).
    /// </summary>
    public string Graph(HttpMethod iMethod, string iQuery, out string oError) {
        oError = null;
        string[] aPath = (iQuery ?? "").Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries);
        bool aIsMe = aPath.Length > 0 && (aPath[0] == "me" || aPath[0] == UserID);
        if (iMethod == HttpMethod.GET && aPath.Length == 1) {
            JsonNode aPerson = aIsMe ? mUser : mFriends.FirstOrDefault(iFriend => Str(iFriend?["id"]) == aPath[0]);
            if (aPerson != null) {
                return ToJson(aPerson);
            }
        } else if (iMethod == HttpMethod.GET && aPath.Length == 2 && aIsMe && aPath[1] == "friends") {
            return ToJson(new JsonObject { ["data"] = mFriends.DeepClone() });
        } else if (iMethod == HttpMethod.GET && aPath.Length == 2 && aIsMe && aPath[1] == "apprequests") {
            return ToJson(new JsonObject { ["data"] = mRequests.DeepClone() });
        } else if (iMethod == HttpMethod.DELETE && aPath.Length == 1) {
            // A request's id is "<request>_<recipient>"; either form deletes it.
            JsonNode aRequest = mRequests.FirstOrDefault(iRequest => Str(iRequest["id"]) == aPath[0] || Str(iRequest["id"]).StartsWith(aPath[0] + "_"));
            if (aRequest != null) {
                mRequests.Remove(aRequest);
                return "true";
            }
        }
        oError = "Unsupported " + iMethod + " request: " + iQuery + " (no such object, or not a call this stand-in answers)";
        return ToJson(new JsonObject { ["error"] = new JsonObject { ["message"] = oError, ["type"] = "GraphMethodException", ["code"] = 100 } });
    }

    /// <summary>Who the request dialog sends to when the game names nobody: every friend not excluded, up to the limit.</summary>
    public string[] PickFriends(string[] iExcludeIDs, int? iMaxRecipients) {
        return mFriends.Select(iFriend => Str(iFriend?["id"])).Where(iID => iID != null && (iExcludeIDs == null || !iExcludeIDs.Contains(iID)))
            .Take(iMaxRecipients ?? int.MaxValue).ToArray();
    }

    private void Complete(JsonObject iRequest, int iIndex) {
        iRequest["id"] ??= (900000000000001 + iIndex) + "_" + UserID;
        iRequest["message"] ??= "";
        iRequest["created_time"] ??= "2015-01-01T00:00:00+0000";
        iRequest["application"] ??= new JsonObject { ["id"] = "000000000000000", ["name"] = "Game", ["namespace"] = "game" };
        iRequest["to"] ??= new JsonObject { ["id"] = UserID, ["name"] = mUser["name"]?.DeepClone() };
        if (iRequest["from"] is JsonValue aFromID) {
            JsonNode aFriend = mFriends.FirstOrDefault(iFriend => Str(iFriend?["id"]) == aFromID.ToString());
            iRequest["from"] = new JsonObject { ["id"] = aFromID.ToString(), ["name"] = aFriend?["name"]?.DeepClone() };
        }
        if (iRequest["data"] is JsonObject aData) {
            iRequest["data"] = ToJson(aData);
        }
    }

    private static string Str(JsonNode iNode) {
        return iNode?.ToString();
    }
}
