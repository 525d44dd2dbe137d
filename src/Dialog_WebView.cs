/*
 * Menu that shows a web page in a native web view inset within the menu frame, and hides ads while
 * it is open. The view is created when the boot finishes and destroyed on Terminate.
 */
using UnityEngine;

public class Dialog_WebView : STEZ_Menu {
    private string mURL;
    private WebViewObject mWebViewObject;

    public void SetURL(string iURL)
    {
        this.mURL = iURL;
		// Before the view exists the URL is only stored; OnBootFinish loads it.
		if(this.mWebViewObject != null){
			this.mWebViewObject.LoadURL(this.mURL);
		}
    }

    public override bool OnButtonPressed(STEZ_ButtonAction iButton)
    {
        if((iButton.name == "OK")){
            this.Terminate();
            return true;
        }

        return base.OnButtonPressed(iButton);
    }

    public override void Terminate()
    {
		if(this.mWebViewObject != null){
			this.mWebViewObject.SetVisibility(false);
			ST_Unity.DestroyGameObject(ref this.mWebViewObject);
            ST_Singleton<Game>.GetInstance().SetHideAds(false);
		}

		base.Terminate();
    }

    protected override void OnBootFinish()
    {
        base.OnBootFinish();

        Vector2 resolution = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters.BasedResolution;

        // Margins are given in base-resolution units and scaled to screen pixels on each axis.
        // Example: with a base width of 640 on a 1280-pixel screen, the left margin is 128.
        int left     = (int)(  64f * (Screen.width / resolution.x));
        int right    = (int)(  64f * (Screen.width / resolution.x));
        int top      = (int)( 184f * (Screen.height / resolution.y));
        int bottom   = (int)( 200f * (Screen.height / resolution.y));

        // Any exception during setup is caught and ignored. Terminate removes the view and
        // restores ads only if the object was created.
        try
        {
            this.mWebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
            this.mWebViewObject.Init(null);
            this.mWebViewObject.LoadURL(this.mURL);
            this.mWebViewObject.SetMargins(left, top, right, bottom);
            this.mWebViewObject.SetVisibility(true);
            ST_Singleton<Game>.GetInstance().SetHideAds(true);
        }catch{
        }
    }

    protected override void Awake()
    {
        base.Awake();

        this.mURL = null;
        this.mWebViewObject = null;
    }
}
