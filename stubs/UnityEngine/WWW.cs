// Part of the stand-in for Unity's engine: WWW, a real HTTP request started at construction and polled through isDone.
// The setting WWW_HOST_MAP ("FROM=TO;FROM=TO", e.g. "https://game-server.example=http://127.0.0.1:8790") rewrites a
// URL's scheme and host before it is sent, so the fixed hosts that the game names reach the stand-ins on this machine.
// Only loopback hosts are ever contacted: any other URL fails as an unreachable host would, and nothing is sent.
// isDone answers at once; Engine.Step waits a little real time for open requests (AwaitOpen).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        public const string HOST_MAP_SETTING = "WWW_HOST_MAP";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task request;
        readonly long startedAt = Environment.TickCount64;
        static readonly List<WWW> open = new List<WWW>();
        byte[] data;
        string failure;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        /// <summary>A body makes it a POST (form-encoded unless the headers say otherwise); no body, a GET.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            request = Fetch(Redirect(url), postData, headers);
            open.Add(this);
        }

        /// <summary>
        /// Called by Engine.Step before the frame's scripts. Frames run without real time passing, so a frame waits up to
        /// WAIT_MS for the open requests, each only in its first OPEN_WAIT_MS: a local server's answer comes within the
        /// frames the game expects, even on a busy machine, and one that never answers is left to the game's own time-out.
        /// </summary>
        internal static void AwaitOpen()
        {
            open.RemoveAll(w => w.request.IsCompleted);
            var waiting = open.FindAll(w => Environment.TickCount64 - w.startedAt < OPEN_WAIT_MS).ConvertAll(w => w.request);
            if (waiting.Count > 0) Task.WaitAll(waiting.ToArray(), WAIT_MS);
        }
        const int WAIT_MS = 250, OPEN_WAIT_MS = 5000;

        /// <summary>The URL with the first WWW_HOST_MAP entry whose FROM is its scheme and host (case aside) put in its place.</summary>
        public static string Redirect(string iUrl)
        {
            string aMap = Environment.GetEnvironmentVariable(HOST_MAP_SETTING) ?? "";
            foreach (string aEntry in aMap.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int aEqual = aEntry.IndexOf('=');
                string aFrom = (aEqual > 0) ? aEntry.Substring(0, aEqual).TrimEnd('/') : null;
                if (aFrom != null && iUrl.StartsWith(aFrom, StringComparison.OrdinalIgnoreCase)
                    && (iUrl.Length == aFrom.Length || "/?#".IndexOf(iUrl[aFrom.Length]) >= 0))
                    return aEntry.Substring(aEqual + 1).TrimEnd('/') + iUrl.Substring(aFrom.Length);
            }
            return iUrl;
        }

        async Task Fetch(string iUrl, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                if (!Uri.TryCreate(iUrl, UriKind.Absolute, out Uri aUri) || !aUri.IsLoopback)
                {
                    failure = "Couldn't resolve host (only this machine is reachable; see " + HOST_MAP_SETTING + "): " + iUrl;
                    return;
                }
                var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, aUri);
                if (postData != null)
                {
                    message.Content = new ByteArrayContent(postData);
                    message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (requestHeaders != null)
                    foreach (var h in requestHeaders)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.Remove(h.Key);
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false))
                {
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    var got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    got["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) got[h.Key] = Last(h.Value);
                    foreach (var h in response.Content.Headers) got[h.Key] = Last(h.Value);
                    headers = got;
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "aborted" : e.GetBaseException().Message;
            }
        }

        static string Last(IEnumerable<string> values) { string last = null; foreach (var v in values) last = v; return last; }

        public string url { get; }
        /// <summary>Answers at once, as Unity's does; the waiting for an answer is Engine.Step's (AwaitOpen).</summary>
        public bool isDone { get { return request.IsCompleted; } }
        /// <summary>Null on success; the transport error or "<code> <reason>" for an HTTP error status.</summary>
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? headers : new Dictionary<string, string>(); } }
        /// <summary>The downloaded bytes as a texture (kept, not decoded).</summary>
        public Texture2D texture { get { return new Texture2D { name = url, data = bytes }; } }

        public void Dispose() { if (!request.IsCompleted) cancel.Cancel(); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
