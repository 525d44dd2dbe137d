using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's texts by key, in the current ST_Localize language. Each language's table is
/// Resources/Strings/&lt;ST_Language name&gt;.xml, &lt;Strings&gt;&lt;String Key="..."&gt;text&lt;/String&gt;...&lt;/Strings&gt;,
/// loaded on first use. A missing key returns the key itself and is logged once.
/// </summary>
public class ST_GameStrings : ST_Singleton<ST_GameStrings> {
    private const string PATH = "Strings/";
    private const string ELEMENT_STRING = "String";
    private const string ATTRIBUTE_KEY = "Key";
    private Dictionary<ST_Language, Dictionary<string, string>> mTables;
    private HashSet<string> mMissingKeys;

    public string GetString(string iKey) {
        ST_Language aLanguage = GetLanguage();
        string aText;
        if (iKey != null && GetTable(aLanguage).TryGetValue(iKey, out aText)) {
            return aText;
        }
        string aMissing = aLanguage + "/" + iKey;
        if (mMissingKeys.Add(aMissing)) {
            Debug.LogWarning("ST_GameStrings: no string \"" + iKey + "\" in " + aLanguage + ".");
        }
        return iKey;
    }

    /// <summary>
    /// string.Format of the text, e.g. GetString("Store_PossessCount", 3).
    /// </summary>
    public string GetString(string iKey, params object[] iArgs) {
        return string.Format(GetString(iKey), iArgs);
    }

    protected override void Initialize() {
        mTables = new Dictionary<ST_Language, Dictionary<string, string>>();
        mMissingKeys = new HashSet<string>();
    }

    /// <summary>
    /// Without ST_Localize the texts are English.
    /// </summary>
    private static ST_Language GetLanguage() {
        ST_Localize aLocalize = ST_Singleton<ST_Localize>.GetInstance();
        return (aLocalize != null) ? aLocalize.GetLanguage() : ST_Language.English;
    }

    private Dictionary<string, string> GetTable(ST_Language iLanguage) {
        Dictionary<string, string> aTable;
        if (!mTables.TryGetValue(iLanguage, out aTable)) {
            aTable = LoadTable(iLanguage);
            mTables.Add(iLanguage, aTable);
        }
        return aTable;
    }

    /// <summary>
    /// A missing or empty file gives an empty table, so every key falls back to itself.
    /// </summary>
    private static Dictionary<string, string> LoadTable(ST_Language iLanguage) {
        Dictionary<string, string> aTable = new Dictionary<string, string>();
        string aPath = PATH + iLanguage;
        TextAsset aAsset = Resources.Load<TextAsset>(aPath);
        string aText = (aAsset != null) ? aAsset.text : null;
        if (string.IsNullOrEmpty(aText)) {
            Debug.LogWarning("ST_GameStrings: no string table at " + aPath + ".");
            return aTable;
        }
        foreach (XElement aElement in XElement.Parse(aText).Elements(ELEMENT_STRING)) {
            XAttribute aKey = aElement.Attribute(ATTRIBUTE_KEY);
            if (aKey == null) {
                continue;
            }
            // A later entry with the same key wins.
            aTable[aKey.Value] = aElement.Value;
        }
        return aTable;
    }
}
