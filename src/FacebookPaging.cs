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
        // Both cursors must be present; a page with only one keeps both null.
        if (!iJSON.Is()) {return false;}
        if (!iJSON.Is("previous")) {return false;}
        if (!iJSON.Is("next")) {return false;}
        mPrevious = iJSON.GetString("previous");
        mNext = iJSON.GetString("next");
        return true;
    }
}
