// Stand-in for gree's unity-webview WebViewObject, a native web view laid over the game. It keeps the page it was told
// to load, its margins and whether it is shown, and logs each change; nothing is fetched or drawn.
using UnityEngine;

public class WebViewObject : MonoBehaviour {
    /// <summary>Messages that the page sends to the game (none here: no page runs).</summary>
    public delegate void Callback(string iMessage);

    private Callback mCallback;
    private string mURL;
    private bool mIsVisible;
    private int mLeft, mTop, mRight, mBottom;

    public void Init(Callback iCallback = null) {
        mCallback = iCallback;
        Debug.Log("WebViewObject: opened");
    }

    public void LoadURL(string iURL) {
        mURL = iURL;
        Debug.Log("WebViewObject: load " + iURL);
    }

    public void SetMargins(int iLeft, int iTop, int iRight, int iBottom) {
        mLeft = iLeft;
        mTop = iTop;
        mRight = iRight;
        mBottom = iBottom;
        Debug.Log("WebViewObject: margins " + iLeft + "," + iTop + "," + iRight + "," + iBottom);
    }

    public void SetVisibility(bool iIsVisible) {
        mIsVisible = iIsVisible;
        Debug.Log("WebViewObject: " + (iIsVisible ? "shown" : "hidden"));
    }

    // What it holds, for the host's screen report and for tests.
    public string GetURL() { return mURL; }
    public bool GetVisibility() { return mIsVisible; }
    public int[] GetMargins() { return new int[] { mLeft, mTop, mRight, mBottom }; }  // left, top, right, bottom

    private void OnDestroy() {
        Debug.Log("WebViewObject: closed");
    }
}
