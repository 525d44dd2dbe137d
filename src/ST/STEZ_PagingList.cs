using UnityEngine;

/// <summary>
/// A scroll list that rests on whole pages (one cell each). Let go, it moves to the nearest page,
/// or to the next one in the direction of a drag longer than FLICK_RATE of a page; it moves at
/// ScrollRate (the share of the way covered per second). A page change plays the SE named by a
/// STEZ_IPagingSound on the same object. Children "ArrowPrevious" and "ArrowNext" show while
/// arrows are on and there is a page that way.
/// </summary>
public class STEZ_PagingList : STEZ_ScrollList {
    private const float FLICK_RATE = 0.15f;
    private const float SNAP_DISTANCE = 0.5f;
    private const string NAME_ARROW_PREVIOUS = "ArrowPrevious";
    private const string NAME_ARROW_NEXT = "ArrowNext";
    public float ScrollRate = 10.0f;
    private int mTargetPage;
    private bool mIsMoving;
    private Vector2 mDragStartScroll;
    private int mDragStartPage;
    private bool mIsRenderArrows = true;
    private int mLastPage = -1;

    /// <summary>
    /// The page nearest the current scroll.
    /// </summary>
    public int GetCurrentPage() {
        return GetPageAt(GetScroll());
    }

    /// <summary>
    /// Moves to iPage (kept within the pages): at once with iIsDirect, else at ScrollRate.
    /// </summary>
    public void SetCurrentPage(int iPage, bool iIsDirect = false) {
        mTargetPage = ClampPage(iPage);
        if (iIsDirect) {
            SetScroll(GetPageScroll(mTargetPage));
            mIsMoving = false;
            // A jump is silent.
            mLastPage = GetCurrentPage();
        } else {
            mIsMoving = true;
        }
    }

    public void SetRenderArrows(bool iIs) {
        mIsRenderArrows = iIs;
        UpdateArrows();
    }

    protected override void OnDragBegin() {
        mIsMoving = false;
        mDragStartScroll = GetScroll();
        mDragStartPage = GetCurrentPage();
    }

    protected override void OnRelease() {
        float aPitch = GetAxisPitch();
        int aPage = GetCurrentPage();
        if (aPitch > 0.0f) {
            // Scroll values fall as the pages advance.
            float aMoved = GetAxis(mDragStartScroll) - GetAxis(GetScroll());
            if (aMoved > aPitch * FLICK_RATE) {
                aPage = Mathf.Max(aPage, mDragStartPage + 1);
            } else if (aMoved < -aPitch * FLICK_RATE) {
                aPage = Mathf.Min(aPage, mDragStartPage - 1);
            }
        }
        SetCurrentPage(aPage, false);
    }

    protected override void Update() {
        base.Update();
        if (mIsMoving && !IsSampling()) {
            Vector2 aTarget = GetPageScroll(mTargetPage);
            Vector2 aScroll = GetScroll();
            if ((aScroll - aTarget).magnitude <= SNAP_DISTANCE) {
                SetScroll(aTarget);
                mIsMoving = false;
            } else {
                SetScroll(Vector2.Lerp(aScroll, aTarget, Mathf.Clamp01(ScrollRate * Time.deltaTime)));
            }
        }
        int aPage = GetCurrentPage();
        if (mLastPage >= 0 && aPage != mLastPage) {
            PlayPagingSound();
        }
        mLastPage = aPage;
        UpdateArrows();
    }

    private void PlayPagingSound() {
        STEZ_IPagingSound aSound = GetComponent(typeof(STEZ_IPagingSound)) as STEZ_IPagingSound;
        ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
        if (aSound != null && aSoundManager != null) {
            aSoundManager.PlaySE(aSound.GetPagingSE());
        }
    }

    private void UpdateArrows() {
        int aPage = GetCurrentPage();
        ShowArrow(NAME_ARROW_PREVIOUS, mIsRenderArrows && aPage > 0);
        ShowArrow(NAME_ARROW_NEXT, mIsRenderArrows && aPage < GetItemCount() - 1);
    }

    private void ShowArrow(string iName, bool iIs) {
        Transform aArrow = transform.Find(iName);
        if (aArrow != null && aArrow.gameObject.activeSelf != iIs) {
            aArrow.gameObject.SetActive(iIs);
        }
    }

    /// <summary>
    /// Pages run along x when the cell pitch has x, else along y.
    /// </summary>
    private bool IsHorizontal() {
        return GetPitch().x > 0.0f;
    }

    private float GetAxisPitch() {
        return IsHorizontal() ? GetPitch().x : GetPitch().y;
    }

    private float GetAxis(Vector2 iScroll) {
        return IsHorizontal() ? iScroll.x : iScroll.y;
    }

    private int GetPageAt(Vector2 iScroll) {
        float aPitch = GetAxisPitch();
        if (aPitch <= 0.0f) {
            return 0;
        }
        return ClampPage(Mathf.FloorToInt(-GetAxis(iScroll) / aPitch + 0.5f));
    }

    private int ClampPage(int iPage) {
        return Mathf.Clamp(iPage, 0, Mathf.Max(GetItemCount() - 1, 0));
    }

    /// <summary>
    /// Every page can rest at the origin, the last one too, however many cells the visible area
    /// holds.
    /// </summary>
    protected override Vector2 CalculateScrollMax(int iCount) {
        return GetPitch() * (iCount - 1);
    }

    private Vector2 GetPageScroll(int iPage) {
        Vector2 aScroll = GetScroll();
        if (IsHorizontal()) {
            aScroll.x = -iPage * GetPitch().x;
        } else {
            aScroll.y = -iPage * GetPitch().y;
        }
        Vector2 aMax = GetScrollMax();
        return new Vector2(Mathf.Clamp(aScroll.x, -aMax.x, 0.0f), Mathf.Clamp(aScroll.y, -aMax.y, 0.0f));
    }
}
