/*
 * Holds the id, name and namespace of the app named in a request, parsed from a JSON map. FromJSON
 * clears first and fills all three only when every key is present, so Is() is true only after a
 * full parse.
 */
using System;

[Serializable]
public class FacebookApplication {
    private string mID;
    private string mName;
    private string mNamespace;
    public FacebookApplication() {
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

    public string GetNamespace() {
        return mNamespace;
    }

    public void Clear() {
        mID = null;
        mName = null;
        mNamespace = null;
    }

    public bool FromJSON(ST_JSONMap iJSON) {
        Clear();
        if (!iJSON.Is()) {return false;}
        if (!iJSON.Is("id")) {return false;}
        if (!iJSON.Is("name")) {return false;}
        if (!iJSON.Is("namespace")) {return false;}
        mID = iJSON.GetString("id");
        mName = iJSON.GetString("name");
        mNamespace = iJSON.GetString("namespace");
        return true;
    }
}
