/*
 * Holds a Facebook user's id, name and optional first name, parsed from a JSON map. FromJSON
 * clears first and needs both id and name; Is() tells whether that succeeded.
 */
using System;

[Serializable]
public class FacebookUser {
    private string mID;
    private string mName;
    private string mFirstName;
    public FacebookUser() {
        Clear();
    }

    public bool Is() {
        return mID != null;
    }

    public string GetID() {
        return mID;
    }

    public string GetName() {
        return mName;
    }

    public string GetFirstName() {
        return mFirstName;
    }

    public void Clear() {
        mID = null;
        mName = null;
        mFirstName = null;
    }

    public bool FromJSON(ST_JSONMap iJSON) {
        Clear();
        if (!iJSON.Is()) {return false;}
        if (!iJSON.Is("id")) {return false;}
        if (!iJSON.Is("name")) {return false;}
        mID = iJSON.GetString("id");
        mName = iJSON.GetString("name");
        mFirstName = iJSON.Is("first_name") ? iJSON.GetString("first_name") : null;
        return true;
    }
}
