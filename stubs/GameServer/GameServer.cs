// Stand-in for the game's server (https://game-server.example/api, named in src/ServerAPI.cs): HTTP on 127.0.0.1 serving
// the endpoints of src/ServerAPIs/* over a GameStore, and the profile pictures that FacebookManager loads
// (https://graph.facebook.com/{id}/picture) as a 1x1 PNG. Start it in-process with GameServer.Start, or run the program.
// Requests: GET with a query string, POST with a form body (uid, platform, pid, name, data, friends as "a,b,c",
// stage_id, level, score). Replies: {"status": int, "message": string or map, "content": ...}; status 200 is success,
// 400 a missing or bad parameter (message maps each parameter to what is wrong), 404 an unknown user. These come with
// HTTP 200; an unknown path gets HTTP 404 and a wrong method HTTP 405, with the same body shape. A request without the
// session cookie gets one ("Set-Cookie: sid=...; path=/"), which ServerManager sends back as "Cookie: sid=...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public static class GameServer {
    public const string PORT_SETTING = "GAME_SERVER_PORT";
    public const string DATA_SETTING = "GAME_SERVER_DATA";
    public const int DEFAULT_PORT = 8790;
    /// <summary>The fixed hosts that the game names, as the WWW stand-in's WWW_HOST_MAP setting writes them.</summary>
    public static readonly string[] HOSTS = { "https://game-server.example", "https://graph.facebook.com" };

    private const string COOKIE = "sid";
    private static readonly byte[] sPicture = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    private static readonly Regex sPicturePath = new Regex("^/[^/]+/picture$");
    private static readonly JsonSerializerOptions sWriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly object sLock = new object();
    private static readonly object sSessionLock = new object();
    private static HttpListener sListener;
    private static Task sLoop;
    private static HashSet<string> sSessions;

    /// <summary>Where each request is logged ("METHOD path -> status"); null logs nothing.</summary>
    public static TextWriter Log { get; set; }
    public static GameStore Store { get; private set; }
    public static int Port { get; private set; }
    public static bool IsRunning { get { return sListener != null; } }
    public static string Url { get { return "http://127.0.0.1:" + Port; } }
    /// <summary>The WWW_HOST_MAP value that points every fixed host at this server.</summary>
    public static string HostMap { get { return string.Join(";", HOSTS.Select(iHost => iHost + "=" + Url)); } }

    /// <summary>Starts on the port (0: a free one) with the store file that GAME_SERVER_DATA names, if any. Returns the port.</summary>
    public static int Start(int iPort) {
        return Start(iPort, Environment.GetEnvironmentVariable(DATA_SETTING));
    }

    /// <summary>Starts on the port (0: a free one) with the store kept in iDataPath (null: memory only). Returns the port.</summary>
    public static int Start(int iPort, string iDataPath) {
        lock (sLock) {
            if (sListener != null) {
                throw new InvalidOperationException("GameServer already runs on port " + Port);
            }
            GameStore aStore = new GameStore(iDataPath);
            int aPort = (iPort != 0) ? iPort : FreePort();
            HttpListener aListener = new HttpListener();
            aListener.Prefixes.Add("http://127.0.0.1:" + aPort + "/");
            aListener.Start();
            Store = aStore;
            Port = aPort;
            sSessions = new HashSet<string>();
            sListener = aListener;
            sLoop = Task.Run(() => Serve(aListener));
            return aPort;
        }
    }

    /// <summary>Stops listening; a request after this fails to connect. Does nothing when not running.</summary>
    public static void Stop() {
        lock (sLock) {
            if (sListener == null) {
                return;
            }
            sListener.Close();
            sLoop.Wait();
            sListener = null;
            sLoop = null;
        }
    }

    /// <summary>The port from the command line (first argument), else GAME_SERVER_PORT, else 8790.</summary>
    public static int GetPort(string[] iArguments) {
        string aPort = (iArguments != null && iArguments.Length > 0) ? iArguments[0] : Environment.GetEnvironmentVariable(PORT_SETTING);
        return string.IsNullOrEmpty(aPort) ? DEFAULT_PORT : int.Parse(aPort);
    }

    private static int FreePort() {
        TcpListener aProbe = new TcpListener(IPAddress.Loopback, 0);
        aProbe.Start();
        int aPort = ((IPEndPoint)aProbe.LocalEndpoint).Port;
        aProbe.Stop();
        return aPort;
    }

    /// <summary>Answers requests one at a time until the listener is closed.</summary>
    private static void Serve(HttpListener iListener) {
        while (true) {
            HttpListenerContext aContext;
            try {
                aContext = iListener.GetContext();
            } catch (Exception aException) when (aException is HttpListenerException || aException is ObjectDisposedException || aException is InvalidOperationException) {
                return;
            }
            try {
                Handle(aContext);
            } catch (Exception aException) {
                Log?.WriteLine("GameServer: " + aException);
                try {
                    aContext.Response.Abort();
                } catch (Exception) {
                }
            }
        }
    }

    private static void Handle(HttpListenerContext iContext) {
        HttpListenerRequest aRequest = iContext.Request;
        HttpListenerResponse aResponse = iContext.Response;
        string aPath = aRequest.Url.AbsolutePath;
        KeepSession(aRequest, aResponse);
        if (aRequest.HttpMethod == "GET" && sPicturePath.IsMatch(aPath)) {
            Send(aResponse, 200, "image/png", sPicture);
            Log?.WriteLine("GET " + aPath + " -> picture");
            return;
        }
        Dictionary<string, string> aParameters = ReadForm(aRequest.Url.Query.TrimStart('?'));
        if (aRequest.HttpMethod == "POST") {
            using (StreamReader aReader = new StreamReader(aRequest.InputStream, Encoding.UTF8)) {
                foreach (KeyValuePair<string, string> aPair in ReadForm(aReader.ReadToEnd())) {
                    aParameters[aPair.Key] = aPair.Value;
                }
            }
        }
        Reply aReply = Answer(aRequest.HttpMethod, aPath, new Form(aParameters));
        byte[] aBody = Encoding.UTF8.GetBytes(new JsonObject {
            ["status"] = aReply.Status, ["message"] = aReply.Message, ["content"] = aReply.Content }.ToJsonString(sWriteOptions));
        Send(aResponse, aReply.HttpStatus, "application/json; charset=utf-8", aBody);
        Log?.WriteLine(aRequest.HttpMethod + " " + aPath + " -> " + aReply.Status);
    }

    /// <summary>The endpoint's answer, by path and method.</summary>
    private static Reply Answer(string iMethod, string iPath, Form iForm) {
        string aWant;
        Func<Form, Reply> aEndpoint;
        switch (iPath) {
        case "/api/user/bind":     aWant = "POST"; aEndpoint = Bind; break;
        case "/api/user/bound":    aWant = "GET";  aEndpoint = ListBounds; break;
        case "/api/user/save":     aWant = "POST"; aEndpoint = Save; break;
        case "/api/user/load":     aWant = "GET";  aEndpoint = Load; break;
        case "/api/friend/regist": aWant = "POST"; aEndpoint = RegistFriends; break;
        case "/api/friend/list":   aWant = "GET";  aEndpoint = ListFriends; break;
        case "/api/friend/invite": aWant = "POST"; aEndpoint = InviteFriends; break;
        case "/api/score/upload":  aWant = "POST"; aEndpoint = UploadScore; break;
        case "/api/score/ranking": aWant = "GET";  aEndpoint = GetRanking; break;
        case "/api/item/list":     aWant = "GET";  aEndpoint = ListNothing; break;
        case "/api/item/present":  aWant = "GET";  aEndpoint = ListNothing; break;
        default:
            return new Reply(404, "not found: " + iPath) { HttpStatus = 404 };
        }
        if (iMethod != aWant) {
            return new Reply(405, iPath + " takes " + aWant) { HttpStatus = 405 };
        }
        try {
            return aEndpoint(iForm);
        } catch (FormException aException) {
            return new Reply(400, new JsonObject { [aException.Parameter] = aException.Message });
        }
    }

    // platform, pid, name, uid (optional) -> the user ID that the account is bound to.
    private static Reply Bind(Form iForm) {
        int aUserID = iForm.Has("uid") ? iForm.Int("uid") : 0;
        GameStore.User aUser = Store.Bind(iForm.Text("platform"), iForm.Text("pid"), iForm.Optional("name"), aUserID);
        return new Reply(aUser.ID);
    }

    // uid -> [{platform, pid}]
    private static Reply ListBounds(Form iForm) {
        return WithUser(iForm, iUser => new Reply(Store.Read(() => new JsonArray(iUser.Bounds
            .Select(iBound => (JsonNode)new JsonObject { ["platform"] = iBound.Platform, ["pid"] = iBound.PID }).ToArray()))));
    }

    // uid, data -> nothing
    private static Reply Save(Form iForm) {
        string aData = iForm.Optional("data");
        return WithUser(iForm, iUser => { Store.Save(iUser, aData); return new Reply(null); });
    }

    // uid -> {data, invited}; data is "" until the user saves.
    private static Reply Load(Form iForm) {
        return WithUser(iForm, iUser => new Reply(Store.Read(() => new JsonObject { ["data"] = iUser.Data ?? "", ["invited"] = iUser.Invited.Count })));
    }

    // uid, platform, friends -> nothing; replaces the user's friends on the platform.
    private static Reply RegistFriends(Form iForm) {
        string aPlatform = iForm.Text("platform");
        string[] aFriends = iForm.List("friends");
        return WithUser(iForm, iUser => { Store.RegistFriends(iUser, aPlatform, aFriends); return new Reply(null); });
    }

    // uid -> [{id, name}]
    private static Reply ListFriends(Form iForm) {
        return WithUser(iForm, iUser => new Reply(new JsonArray(Store.GetFriends(iUser)
            .Select(iFriend => (JsonNode)new JsonObject { ["id"] = iFriend.ID, ["name"] = iFriend.Name }).ToArray())));
    }

    // uid, platform, friends -> the user's invited count
    private static Reply InviteFriends(Form iForm) {
        string aPlatform = iForm.Text("platform");
        string[] aFriends = iForm.List("friends");
        return WithUser(iForm, iUser => new Reply(Store.Invite(iUser, aPlatform, aFriends)));
    }

    // uid, stage_id, level, score -> the user's best score there
    private static Reply UploadScore(Form iForm) {
        int aStage = iForm.Int("stage_id");
        int aLevel = iForm.Int("level");
        int aScore = iForm.Int("score");
        return WithUser(iForm, iUser => new Reply(Store.UploadScore(iUser, aStage, aLevel, aScore)));
    }

    // uid, stage_id, level -> [{id, name, rank, score}], the user and their friends, best first
    private static Reply GetRanking(Form iForm) {
        int aStage = iForm.Int("stage_id");
        int aLevel = iForm.Int("level");
        return WithUser(iForm, iUser => new Reply(new JsonArray(Store.GetRanking(iUser, aStage, aLevel)
            .Select(iRank => (JsonNode)new JsonObject {
                ["id"] = iRank.User.ID, ["name"] = iRank.User.Name, ["rank"] = iRank.Place, ["score"] = iRank.Value }).ToArray())));
    }

    // uid -> []: the store holds no items or presents.
    private static Reply ListNothing(Form iForm) {
        return WithUser(iForm, iUser => new Reply(new JsonArray()));
    }

    private static Reply WithUser(Form iForm, Func<GameStore.User, Reply> iAnswer) {
        GameStore.User aUser = Store.Find(iForm.Int("uid"));
        return (aUser != null) ? iAnswer(aUser) : new Reply(404, "user not found: " + iForm.Int("uid"));
    }

    private static void KeepSession(HttpListenerRequest iRequest, HttpListenerResponse iResponse) {
        string aCookie = iRequest.Headers["Cookie"] ?? "";
        string aSession = aCookie.Split(';').Select(iPart => iPart.Trim())
            .Where(iPart => iPart.StartsWith(COOKIE + "=")).Select(iPart => iPart.Substring(COOKIE.Length + 1)).FirstOrDefault();
        lock (sSessionLock) {
            if (aSession != null && sSessions.Contains(aSession)) {
                return;
            }
            aSession = Guid.NewGuid().ToString("N");
            sSessions.Add(aSession);
        }
        iResponse.AddHeader("Set-Cookie", COOKIE + "=" + aSession + "; path=/");
    }

    private static void Send(HttpListenerResponse iResponse, int iStatus, string iType, byte[] iBody) {
        iResponse.StatusCode = iStatus;
        iResponse.ContentType = iType;
        iResponse.ContentLength64 = iBody.Length;
        iResponse.OutputStream.Write(iBody, 0, iBody.Length);
        iResponse.Close();
    }

    private static Dictionary<string, string> ReadForm(string iText) {
        Dictionary<string, string> aForm = new Dictionary<string, string>();
        foreach (string aPart in iText.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
            int aEqual = aPart.IndexOf('=');
            string aKey = (aEqual < 0) ? aPart : aPart.Substring(0, aEqual);
            aForm[WebUtility.UrlDecode(aKey)] = (aEqual < 0) ? "" : WebUtility.UrlDecode(aPart.Substring(aEqual + 1));
        }
        return aForm;
    }

    private class Reply {
        public int HttpStatus = 200;
        public int Status;
        public JsonNode Message;
        public JsonNode Content;

        public Reply(JsonNode iContent) : this(200, "OK") {
            Content = iContent;
        }

        public Reply(int iStatus, JsonNode iMessage) {
            Status = iStatus;
            Message = iMessage;
        }
    }

    private class FormException : Exception {
        public readonly string Parameter;

        public FormException(string iParameter, string iMessage) : base(iMessage) {
            Parameter = iParameter;
        }
    }

    /// <summary>The request's parameters; a missing or malformed required one throws FormException (a 400 reply).</summary>
    private class Form {
        private readonly Dictionary<string, string> mValues;

        public Form(Dictionary<string, string> iValues) {
            mValues = iValues;
        }

        public bool Has(string iName) {
            return mValues.ContainsKey(iName);
        }

        public string Optional(string iName) {
            string aValue;
            return mValues.TryGetValue(iName, out aValue) ? aValue : null;
        }

        public string Text(string iName) {
            string aValue = Optional(iName);
            if (string.IsNullOrEmpty(aValue)) {
                throw new FormException(iName, "required");
            }
            return aValue;
        }

        public int Int(string iName) {
            int aValue;
            if (!int.TryParse(Text(iName), out aValue)) {
                throw new FormException(iName, "not an integer");
            }
            return aValue;
        }

        public string[] List(string iName) {
            if (!Has(iName)) {
                throw new FormException(iName, "required");
            }
            return Optional(iName).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
    }
}
