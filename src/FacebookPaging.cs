using System;

[Serializable]
public class FacebookPaging {
    private string mPrevious;
    private string mNext;
    public FacebookPaging() {
        Clear();
    }

    public string GetPrevious() {
        return mPrevious;
    }

    public string GetNext() {
        return mNext;
    }

    public void Clear() {
        mPrevious = null;
        mNext = null;
    }

    public bool FromJSON(ST_JSONMap iJSON) {
        Clear();
        // A cursor that the page lacks stays null: the first page has no previous, the last no next.
        if (!iJSON.Is()) {return false;}
        if (iJSON.Is("previous")) {mPrevious = iJSON.GetString("previous");}
        if (iJSON.Is("next")) {mNext = iJSON.GetString("next");}
        return true;
    }
}
