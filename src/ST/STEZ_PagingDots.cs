using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One dot per page, copied from the child "Dot" (kept hidden as the template) and centred
/// Spacing apart along x. The dot of the current page shows its child "On", the others "Off".
/// </summary>
public class STEZ_PagingDots : MonoBehaviour {
    private const string NAME_DOT = "Dot";
    private const string NAME_ON = "On";
    private const string NAME_OFF = "Off";
    public float Spacing = 20.0f;
    private List<Transform> mDots = new List<Transform>();
    private int mIndex = -1;

    /// <summary>
    /// Makes iCount dots, the first one current.
    /// </summary>
    public void SetUp(int iCount) {
        foreach (Transform aDot in mDots) {
            if (aDot != null) {
                Destroy(aDot.gameObject);
            }
        }
        mDots.Clear();
        Transform aTemplate = transform.Find(NAME_DOT);
        if (aTemplate == null) {
            return;
        }
        aTemplate.gameObject.SetActive(false);
        float aLeft = -Spacing * (iCount - 1) * 0.5f;
        for (int i = 0; i < iCount; ++i) {
            Transform aDot = ST_Unity.Instantiate(aTemplate, transform);
            aDot.name = NAME_DOT;
            aDot.localPosition = new Vector3(aLeft + Spacing * i, aTemplate.localPosition.y, aTemplate.localPosition.z);
            aDot.gameObject.SetActive(true);
            mDots.Add(aDot);
        }
        mIndex = -1;
        SetIndex(0);
    }

    public void SetIndex(int iIndex) {
        if (iIndex == mIndex) {
            return;
        }
        mIndex = iIndex;
        for (int i = 0; i < mDots.Count; ++i) {
            if (mDots[i] == null) {
                continue;
            }
            Show(mDots[i], NAME_ON, i == mIndex);
            Show(mDots[i], NAME_OFF, i != mIndex);
        }
    }

    private static void Show(Transform iDot, string iName, bool iIs) {
        Transform aChild = iDot.Find(iName);
        if (aChild != null) {
            aChild.gameObject.SetActive(iIs);
        }
    }
}
