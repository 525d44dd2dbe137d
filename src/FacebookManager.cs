/*
 * Owns Facebook SDK start-up and a cache of profile pictures. Initialize calls FB.Init, and Is()
 * turns true once the SDK reports it is ready. Visibility changes from the SDK are passed on
 * through OnHide. LoadIcon returns a cached texture or queues the user. A single coroutine then
 * downloads queued pictures one at a time, storing each texture in its entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

public class FacebookManager : APIManager<FacebookManager> {
    private const string FORMAT_FACEBOOK_ICON_URL = "https://graph.facebook.com/{0}/picture?width=84&height=84";
    /// <summary>
    /// A queued picture; Texture stays null until the download succeeds.
    /// </summary>
    private class IconManager {
        public string UserID;
        public Texture Texture;
    }
    public string Permissions;
    private bool mIsInitialize;
    private FacebookUser mMyself;
    /// <summary>
    /// The entry being downloaded. It is non-null while LoadIconProcess is working, which keeps
    /// LoadIcon from starting a second coroutine.
    /// </summary>
    private IconManager mLoadingIcon;
    private Dictionary<string, IconManager> mIcons;
    public event ST_Event<bool> OnHide = delegate(bool iIs) {};

    public bool Is() {
        return mIsInitialize;
    }

    public void SetMyself(FacebookUser iUser) {
        mMyself = iUser;
    }

    public FacebookUser GetMyself() {
        return mMyself;
    }

    /// <summary>
    /// Returns null on the first call for a user and while that download is pending; a call after
    /// success returns the texture. An entry added while a download runs is found by the
    /// coroutine's scan.
    /// </summary>
    public Texture LoadIcon(string iUserID) {
        if (mIcons.ContainsKey(iUserID)) {
            return mIcons[iUserID].Texture;
        }
        IconManager aIcon = new IconManager();
        aIcon.UserID = iUserID;
        aIcon.Texture = null;
        mIcons.Add(iUserID, aIcon);
        if (mLoadingIcon == null) {
            mLoadingIcon = aIcon;
            StartCoroutine(LoadIconProcess());
        }
        return null;
    }

    protected override void Initialize() {
        base.Initialize();
        mIsInitialize = false;
        mMyself = null;
        mLoadingIcon = null;
        mIcons = new Dictionary<string, IconManager>();
        // An exception from FB.Init is caught, leaving Is() false.
        try {
            FB.Init(OnInitializeComplete, OnHideUnity, null);
        } catch {
        }
    }

    private void OnInitializeComplete() {
        mIsInitialize = true;
    }

    private void OnHideUnity(bool iIsShow) {
        if (OnHide != null) {
            OnHide(iIsShow);
        }
    }

    private IEnumerator LoadIconProcess() {
        while (mLoadingIcon != null) {
            string aURL = string.Format(FORMAT_FACEBOOK_ICON_URL, mLoadingIcon.UserID);
            using (WWW aWWW = new WWW(aURL)) {
                yield return aWWW;
                if (aWWW.error == null) {
                    mLoadingIcon.Texture = aWWW.texture;
                } else {
                    // A failed download leaves the queue, so it does not hold up the others; the
                    // next LoadIcon for that user queues it again.
                    mIcons.Remove(mLoadingIcon.UserID);
                }
            }
            mLoadingIcon = null;
            // Picks the next entry still lacking a texture.
            foreach (KeyValuePair<string, IconManager> aPair in mIcons) {
                if (aPair.Value.Texture == null) {
                    mLoadingIcon = aPair.Value;
                    break;
                }
            }
        }
    }
}
