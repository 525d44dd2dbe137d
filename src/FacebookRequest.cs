/*
 * Models one app request parsed from a Graph JSON map, with nested application, sender and
 * recipient objects. FromJSON needs id, message, created_time, application, to and from, and
 * treats data as optional. It calls the OnUpdate hook only after a successful parse. Subclasses
 * used with GetRequests can override OnUpdate and MakeData.
 */
using System;

[Serializable]
public class FacebookRequest {
    private string mID;
    private string mMessage;
    private string mCreatedTime;
    private FacebookApplication mApplication;
    private FacebookUser mTo;
    private FacebookUser mFrom;
    private string mData;
    /// <summary>
    /// The nested objects are created before Clear, which clears them in turn. They are reused for
    /// every parse, so the getters never return null.
    /// </summary>
    public FacebookRequest() {
        mApplication = new FacebookApplication();
        mTo = new FacebookUser();
        mFrom = new FacebookUser();
        Clear();
    }

    public bool Is() {
        return mID != null;
    }

    public string GetID() {
        return mID;
    }

    public string GetMessage() {
        return mMessage;
    }

    public string GetCreatedTime() {
        return mCreatedTime;
    }

    public FacebookApplication GetApplication() {
        return mApplication;
    }

    public FacebookUser GetTo() {
        return mTo;
    }

    public FacebookUser GetFrom() {
        return mFrom;
    }

    public string GetData() {
        return mData;
    }

    public void Clear() {
        mID = null;
        mMessage = null;
        mCreatedTime = null;
        mApplication.Clear();
        mTo.Clear();
        mFrom.Clear();
        mData = null;
    }

    public virtual string MakeData() {
        return mData;
    }

    public bool FromJSON(ST_JSONMap iJSON) {
        Clear();
        if (!iJSON.Is()) {return false;}
        if (!iJSON.Is("id")) {return false;}
        if (!iJSON.Is("message")) {return false;}
        if (!iJSON.Is("created_time")) {return false;}
        if (!iJSON.Is("application")) {return false;}
        if (!iJSON.Is("to")) {return false;}
        if (!iJSON.Is("from")) {return false;}
        mID = iJSON.GetString("id");
        mMessage = iJSON.GetString("message");
        mCreatedTime = iJSON.GetString("created_time");
        // The nested parses' results are not checked, so a request can have Is() true while its
        // sender reads as a cleared user.
        mApplication.FromJSON(iJSON.GetMap("application"));
        mTo.FromJSON(iJSON.GetMap("to"));
        mFrom.FromJSON(iJSON.GetMap("from"));
        mData = iJSON.Is("data") ? iJSON.GetString("data") : null;
        OnUpdate();
        return true;
    }

    protected virtual void OnUpdate() {}
}
