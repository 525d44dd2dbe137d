/*
 * Loads a user's profile picture onto the Icon renderer and keeps that renderer hidden until the
 * picture has arrived. SetUser resets the download flag and enables the component. Update then
 * polls FacebookManager.LoadIcon each frame until a texture comes back, and the component disables
 * itself afterwards so the polling stops.
 */
using UnityEngine;

// Facebookアイコン
public class UI_FacebookIcon : MonoBehaviour
{
    // アイコン
    public Renderer Icon;
    // ユーザー識別子
    private string mUserID;
    // ダウンロードしたか
    private bool mIsDownloaded;

    //===========================================================
    // <T>ダウンロード完了しているか取得する</T>
    // <RETURN>ダウンロード完了しているか</RETURN>
    //===========================================================
    public bool IsDownloaded()
    {
        return (mIsDownloaded);
    }
    
    //===========================================================
    // <T>利用者を設定する</T>
    // <PARAM name="iUserID">ユーザー識別子</PARAM>
    //===========================================================
    public void SetUser(string iUserID)
    {
        // Setting the same user again does nothing, so an icon that is loaded or still loading is
        // not restarted.
        if (iUserID == mUserID)
        {
            return;
        }
        mUserID = iUserID;
        mIsDownloaded = false;
        // Enabling the component is what starts the polling in Update.
        enabled = true;
        UpdateStatus();
    }

    //===========================================================
    // <T>状態を更新します。</T>
    //===========================================================
    public void UpdateStatus()
    {
        if (Icon != null)
        {
            // The renderer is visible only once a texture has been applied for the current user.
            Icon.enabled = mIsDownloaded;
        }
    }

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    void Awake()
    {
        mUserID = null;
        mIsDownloaded = false;
        // Because the component starts disabled, Unity does not call Update until SetUser is given
        // a new user.
        enabled = false;
    }
	
	//===========================================================
	// <T>毎フレーム呼ばれます。</T>
	//===========================================================
	void Update()
    {
        // Without a renderer the component stays enabled and returns early every frame.
        if (Icon == null)
        {
            return;
        }

        if (mIsDownloaded)
        {
            enabled = false;
            return;
        }

        FacebookManager manager = ST_Singleton<FacebookManager>.GetInstance();
        if (manager == null)
        {
            return;
        }

        // A null texture means the picture is not ready yet, so the same request is tried again on
        // the next frame.
        Texture texture = manager.LoadIcon(mUserID);
        if (texture == null)
        {
            return;
        }

        // Assigning through material gives this renderer its own material instance, so other
        // renderers that share the original material keep their texture.
        Icon.material.mainTexture = texture;

        mIsDownloaded = true;

        UpdateStatus();

        enabled = false;
    }
}
