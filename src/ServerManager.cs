/*
 * Holds the request headers for server calls and rebuilds the Cookie header from each response's
 * set-cookie value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServerManager : APIManager<ServerManager> {
private Dictionary<string, string> mHeaders;
public ServerManager() {
}
public Dictionary<string, string> GetHeaders() {
return mHeaders;
}
public void ReceiveResponseHeaders(Dictionary<string, string> iHeaders) {
if (!iHeaders.ContainsKey("set-cookie")) {
return;
}
List<string> lCookies = new List<string>();
string lString = iHeaders["set-cookie"];
// Example: "id=5; path=/" splits into "id=5" and "path=/", and the path part is dropped, so Cookie
// becomes "id=5". Only the exact lowercase key is read.
string[] lCookieInfos = lString.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
foreach (string lCookieInfo in lCookieInfos) {
if (lCookieInfo.StartsWith("path=")) {
continue;
}
lCookies.Add(lCookieInfo);
}
mHeaders["Cookie"] = String.Join("; ", lCookies.ToArray());
}
#region Manager
protected override void Initialize() {
base.Initialize();
mHeaders = new Dictionary<string, string>();
}
#endregion
}
