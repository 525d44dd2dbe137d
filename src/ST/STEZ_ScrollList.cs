using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items in cells of SizeSeconds, SpanSeconds apart, laid out from the list's origin
/// rightwards (when the cell pitch has x) or downwards (y), under a child "Contents" that moves by
/// the scroll. The scroll runs from 0 to -ScrollMax; a finger that touches down inside the
/// visible area (RenderSeconds from the origin, right and down) drags it while the list is
/// enabled and its menu takes input. ScrollMax follows the items when AutoCalculateScrollMax is set.
/// </summary>
public class STEZ_ScrollList : MonoBehaviour {
    private const string NAME_CONTENTS = "Contents";
    /// <summary>
    /// Size of one cell, in local units.
    /// </summary>
    public Vector2 SizeSeconds;
    /// <summary>
    /// Gap between cells.
    /// </summary>
    public Vector2 SpanSeconds;
    /// <summary>
    /// Size of the visible area.
    /// </summary>
    public Vector2 RenderSeconds;
    public bool AutoCalculateScrollMax = true;
    private List<STEZ_ScrollListItem> mItems = new List<STEZ_ScrollListItem>();
    private Transform mContents;
    private Vector2 mScroll;
    private Vector2 mScrollMax;
    private bool mIsEnabled = true;
    private bool mIsSampling;
    private int mFingerID = -1;
    private Vector2 mLastPosition;

    public IEnumerable<STEZ_ScrollListItem> GetItems() {
        mItems.RemoveAll(iItem => iItem == null);
        return mItems.ToArray();
    }

    public int GetItemCount() {
        mItems.RemoveAll(iItem => iItem == null);
        return mItems.Count;
    }

    /// <summary>
    /// The item at iIndex, or null.
    /// </summary>
    public STEZ_ScrollListItem GetItem(int iIndex) {
        mItems.RemoveAll(iItem => iItem == null);
        return (iIndex >= 0 && iIndex < mItems.Count) ? mItems[iIndex] : null;
    }

    /// <summary>
    /// Moves iItem into the next cell.
    /// </summary>
    public void AddItem(STEZ_ScrollListItem iItem) {
        if (iItem == null || mItems.Contains(iItem)) {
            return;
        }
        mItems.RemoveAll(aItem => aItem == null);
        Transform aTransform = iItem.transform;
        aTransform.parent = GetContents();
        aTransform.localPosition = GetCellPosition(mItems.Count, aTransform.localPosition.z);
        iItem.SetList(this);
        mItems.Add(iItem);
        UpdateScrollMax();
    }

    public void ClearItems() {
        ClearItems(true);
    }

    /// <summary>
    /// Empties the list: the items are destroyed with iIsDestroy, otherwise kept where they are,
    /// inactive.
    /// </summary>
    public void ClearItems(bool iIsDestroy) {
        foreach (STEZ_ScrollListItem aItem in mItems) {
            if (aItem == null) {
                continue;
            }
            aItem.SetList(null);
            if (iIsDestroy) {
                Destroy(aItem.gameObject);
            } else {
                aItem.gameObject.SetActive(false);
            }
        }
        mItems.Clear();
        UpdateScrollMax();
    }

    /// <summary>
    /// Whether a finger may drag the list; turning it off lets go of a drag.
    /// </summary>
    public void SetEnabled(bool iIs) {
        mIsEnabled = iIs;
        if (!mIsEnabled) {
            Stop();
        }
    }

    /// <summary>
    /// Whether a finger is dragging the list.
    /// </summary>
    public bool IsSampling() {
        return mIsSampling;
    }

    /// <summary>
    /// Lets go of a drag in progress.
    /// </summary>
    public void Stop() {
        if (!mIsSampling) {
            return;
        }
        mIsSampling = false;
        mFingerID = -1;
        OnRelease();
    }

    /// <summary>
    /// The scroll, 0 at the start and negative when scrolled.
    /// </summary>
    public Vector2 GetScroll() {
        return mScroll;
    }

    public Vector2 GetScrollMax() {
        return mScrollMax;
    }

    public void SetScrollMax(Vector2 iScrollMax) {
        mScrollMax = new Vector2(Mathf.Max(iScrollMax.x, 0.0f), Mathf.Max(iScrollMax.y, 0.0f));
        SetScroll(mScroll);
    }

    /// <summary>
    /// Cell size plus gap.
    /// </summary>
    protected Vector2 GetPitch() {
        return SizeSeconds + SpanSeconds;
    }

    /// <summary>
    /// Sets the scroll, kept within 0..-ScrollMax.
    /// </summary>
    protected void SetScroll(Vector2 iScroll) {
        mScroll = new Vector2(Mathf.Clamp(iScroll.x, -mScrollMax.x, 0.0f), Mathf.Clamp(iScroll.y, -mScrollMax.y, 0.0f));
        Transform aContents = GetContents();
        aContents.localPosition = new Vector3(mScroll.x, -mScroll.y, aContents.localPosition.z);
    }

    /// <summary>
    /// A drag has begun.
    /// </summary>
    protected virtual void OnDragBegin() {}

    /// <summary>
    /// A drag has ended (the finger lifted, or Stop).
    /// </summary>
    protected virtual void OnRelease() {}

    protected virtual void Awake() {
        GetContents();
    }

    protected virtual void Update() {
        ST_InputManager aInput = ST_Singleton<ST_InputManager>.GetInstance();
        if (aInput == null) {
            return;
        }
        // No touch is taken while the menu takes no input, as a button takes no press.
        if (!STEZ_Menu.IsInputReadyAt(transform)) {
            Stop();
            return;
        }
        ST_InputManager.Touch aTouch = ST_InputManager.Touch.DEFAULT;
        if (!mIsSampling) {
            if (!mIsEnabled) {
                return;
            }
            int aCount = aInput.GetTouchCount();
            for (int i = 0; i < aCount; ++i) {
                if (aInput.GetTouch(ref aTouch, i) && aTouch.Phase == TouchPhase.Began && IsInside(ToLocal(aTouch.Position))) {
                    mIsSampling = true;
                    mFingerID = aTouch.FingerID;
                    mLastPosition = ToLocal(aTouch.Position);
                    OnDragBegin();
                    break;
                }
            }
            return;
        }
        if (!aInput.GetTouchFromFingerID(ref aTouch, mFingerID)) {
            Stop();
            return;
        }
        Vector2 aPosition = ToLocal(aTouch.Position);
        Vector2 aDelta = aPosition - mLastPosition;
        mLastPosition = aPosition;
        // Dragging up scrolls a vertical list down, so y goes the other way.
        SetScroll(new Vector2(mScroll.x + aDelta.x, mScroll.y - aDelta.y));
        if (aTouch.Phase == TouchPhase.Ended || aTouch.Phase == TouchPhase.Canceled) {
            Stop();
        }
    }

    internal void Forget(STEZ_ScrollListItem iItem) {
        if (mItems.Remove(iItem)) {
            UpdateScrollMax();
        }
    }

    private Transform GetContents() {
        if (mContents == null) {
            mContents = transform.Find(NAME_CONTENTS);
            if (mContents == null) {
                mContents = new GameObject(NAME_CONTENTS).transform;
                mContents.parent = transform;
                mContents.localPosition = Vector3.zero;
                mContents.localRotation = Quaternion.identity;
                mContents.localScale = Vector3.one;
            }
        }
        return mContents;
    }

    /// <summary>
    /// The centre of cell iIndex under Contents.
    /// </summary>
    private Vector3 GetCellPosition(int iIndex, float iZ) {
        Vector2 aPitch = GetPitch();
        return new Vector3(iIndex * aPitch.x + SizeSeconds.x * 0.5f, -(iIndex * aPitch.y + SizeSeconds.y * 0.5f), iZ);
    }

    private void UpdateScrollMax() {
        if (!AutoCalculateScrollMax) {
            SetScroll(mScroll);
            return;
        }
        int aCount = mItems.Count;
        Vector2 aMax = Vector2.zero;
        if (aCount > 0) {
            aMax = CalculateScrollMax(aCount);
        }
        SetScrollMax(aMax);
    }

    /// <summary>
    /// The scroll that shows the last of iCount (at least one) items.
    /// </summary>
    protected virtual Vector2 CalculateScrollMax(int iCount) {
        // N cells have N-1 gaps; what fits in the visible area needs no scrolling.
        return GetPitch() * iCount - SpanSeconds - RenderSeconds;
    }

    private Vector2 ToLocal(Vector2 iScreenPosition) {
        Vector3 aLocal = transform.InverseTransformPoint(ST_UIManager.ScreenToWorld(iScreenPosition));
        return new Vector2(aLocal.x, aLocal.y);
    }

    /// <summary>
    /// Inside the visible area; an axis with no visible size takes the cell size.
    /// </summary>
    private bool IsInside(Vector2 iLocal) {
        float aWidth = (RenderSeconds.x > 0.0f) ? RenderSeconds.x : SizeSeconds.x;
        float aHeight = (RenderSeconds.y > 0.0f) ? RenderSeconds.y : SizeSeconds.y;
        if (aWidth <= 0.0f || aHeight <= 0.0f) {
            return false;
        }
        return iLocal.x >= 0.0f && iLocal.x <= aWidth && iLocal.y <= 0.0f && iLocal.y >= -aHeight;
    }
}
