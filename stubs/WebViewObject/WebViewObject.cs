// Stand-in for gree's unity-webview WebViewObject, a native web view laid over the game. It keeps the page it was told
// to load and logs each change (margins, whether it is shown); nothing is fetched or drawn.
using UnityEngine;

public class WebViewObject : MonoBehaviour {
    /// <summary>Messages that the page sends to the game (none here: no page runs).</summary>
    public delegate void Callback(string iMessage);

    private Callback mCallback;
    private string mURL;

    public void Init(Callback iCallback = null) {
        mCallback = iCallback;
        Debug.Log("WebViewObject: opened");
    }

    public void LoadURL(string iURL) {
        mURL = iURL;
        Debug.Log("WebViewObject: load " + iURL);
    }

    public void SetMargins(int iLeft, int iTop, int iRight, int iBottom) {
        Debug.Log("WebViewObject: margins " + iLeft + "," + iTop + "," + iRight + "," + iBottom);
    }

    public void SetVisibility(bool iIsVisible) {
        Debug.Log("WebViewObject: " + (iIsVisible ? "shown" : "hidden"));
    }

    // The page it holds, for tests.
    public string GetURL() { return mURL; }

    private void OnDestroy() {
        Debug.Log("WebViewObject: closed");
    }
}
