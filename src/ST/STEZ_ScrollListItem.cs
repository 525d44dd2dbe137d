using UnityEngine;

/// <summary>
/// Marks an object as a row or page that a STEZ_ScrollList can hold; a destroyed item leaves its
/// list.
/// </summary>
public class STEZ_ScrollListItem : MonoBehaviour {
    private STEZ_ScrollList mList;

    internal void SetList(STEZ_ScrollList iList) {
        mList = iList;
    }

    private void OnDestroy() {
        if (mList != null) {
            mList.Forget(this);
        }
    }
}
