using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The save data: one file under Application.persistentDataPath holding a section of values per
/// registered key. Register loads the object's section at once; Save asks the listed objects (all
/// when none is listed) to write their sections and then writes the file. Getters and setters
/// work on the section whose Load or Save is running; the section forms prefix the key
/// ("Stage_001" + "Unlocked").
/// </summary>
public class ST_GameData : ST_Singleton<ST_GameData> {
    private const string FILE_NAME = "GameData.json";
    private Dictionary<string, Dictionary<string, string>> mSections = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<string, ST_ISaveLoad> mObjects = new Dictionary<string, ST_ISaveLoad>();
    private List<string> mKeys = new List<string>();
    private Dictionary<string, string> mCurrent;

    protected override void Initialize() {
        string aPath = GetPath();
        if (File.Exists(aPath)) {
            mSections = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(aPath));
        }
    }

    public void Register(string iKey, ST_ISaveLoad iObject) {
        if (!mObjects.ContainsKey(iKey)) {
            mKeys.Add(iKey);
        }
        mObjects[iKey] = iObject;
        Load(iKey);
    }

    public void Load(string iKey) {
        ST_ISaveLoad aObject;
        if (!mObjects.TryGetValue(iKey, out aObject)) {
            return;
        }
        Dictionary<string, string> aSection;
        if (!mSections.TryGetValue(iKey, out aSection)) {
            aSection = new Dictionary<string, string>();
        }
        mCurrent = aSection;
        aObject.Load(this);
        mCurrent = null;
    }

    public void Save(params string[] iKeys) {
        foreach (string aKey in (iKeys.Length > 0) ? iKeys : mKeys.ToArray()) {
            ST_ISaveLoad aObject;
            if (!mObjects.TryGetValue(aKey, out aObject)) {
                continue;
            }
            mCurrent = new Dictionary<string, string>();
            aObject.Save(this);
            mSections[aKey] = mCurrent;
            mCurrent = null;
        }
        string aPath = GetPath();
        Directory.CreateDirectory(Path.GetDirectoryName(aPath));
        File.WriteAllText(aPath, JsonSerializer.Serialize(mSections));
    }

    /// <summary>
    /// Values set without a save are written when the application leaves the foreground or quits.
    /// </summary>
    private void OnApplicationPause(bool iPause) {
        if (iPause) {
            Save();
        }
    }

    private void OnApplicationQuit() {
        Save();
    }

    /// <summary>
    /// Starts over from empty data: every object is told before and after, and loads its defaults.
    /// </summary>
    public void Reset() {
        foreach (string aKey in mKeys.ToArray()) {
            mObjects[aKey].ResetBegin(this);
        }
        mSections.Clear();
        File.Delete(GetPath());
        foreach (string aKey in mKeys.ToArray()) {
            Load(aKey);
        }
        foreach (string aKey in mKeys.ToArray()) {
            mObjects[aKey].ResetEnd(this);
        }
    }

    public bool GetBool(string iKey, bool iDefault) {
        string aValue = GetValue(iKey);
        return (aValue != null) ? bool.Parse(aValue) : iDefault;
    }

    public bool GetBool(string iSection, string iKey, bool iDefault) {
        return GetBool(iSection + "." + iKey, iDefault);
    }

    public int GetInt(string iKey, int iDefault) {
        string aValue = GetValue(iKey);
        return (aValue != null) ? int.Parse(aValue) : iDefault;
    }

    public int GetInt(string iSection, string iKey, int iDefault) {
        return GetInt(iSection + "." + iKey, iDefault);
    }

    public string GetString(string iKey, string iDefault) {
        return GetValue(iKey) ?? iDefault;
    }

    public string GetString(string iSection, string iKey, string iDefault) {
        return GetString(iSection + "." + iKey, iDefault);
    }

    public void SetBool(string iKey, bool iValue) {
        mCurrent[iKey] = iValue.ToString();
    }

    public void SetBool(string iSection, string iKey, bool iValue) {
        SetBool(iSection + "." + iKey, iValue);
    }

    public void SetInt(string iKey, int iValue) {
        mCurrent[iKey] = iValue.ToString();
    }

    public void SetInt(string iSection, string iKey, int iValue) {
        SetInt(iSection + "." + iKey, iValue);
    }

    public void SetString(string iKey, string iValue) {
        mCurrent[iKey] = iValue;
    }

    public void SetString(string iSection, string iKey, string iValue) {
        SetString(iSection + "." + iKey, iValue);
    }

    private string GetValue(string iKey) {
        string aValue;
        return mCurrent.TryGetValue(iKey, out aValue) ? aValue : null;
    }

    private static string GetPath() {
        return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }
}
