using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of characters built from one sprite view per character, "&lt;FontPath&gt;/&lt;character&gt;"
/// ("Dot" for '.', "Colon" for ':', names a file can hold), taken from ST_ResourcePoolManager when that path is pooled. The characters
/// are placed Spacing apart along x, Pivot deciding the anchor (0 left, 0.5 centre, 1 right);
/// each is named after its character.
/// </summary>
public class STEZ_String : MonoBehaviour {
    public string FontPath = "Font_Score_001";
    /// <summary>
    /// Advance per character in local units.
    /// </summary>
    public float Spacing = 16.0f;
    public float Pivot = 0.5f;
    private string mString;
    private List<Transform> mCharacters = new List<Transform>();

    public void SetString(string iString) {
        string aString = iString ?? string.Empty;
        if (aString == mString) {
            return;
        }
        mString = aString;
        Clear();
        float aLeft = -Pivot * Spacing * (aString.Length - 1);
        for (int i = 0; i < aString.Length; ++i) {
            Transform aCharacter = CreateCharacter(aString[i]);
            if (aCharacter == null) {
                continue;
            }
            aCharacter.localPosition = new Vector3(aLeft + Spacing * i, 0.0f, 0.0f);
            mCharacters.Add(aCharacter);
        }
    }

    private Transform CreateCharacter(char iCharacter) {
        if (char.IsWhiteSpace(iCharacter)) {
            return null;
        }
        string aName = (iCharacter == '.') ? "Dot" : (iCharacter == ':') ? "Colon" : iCharacter.ToString();
        string aPath = FontPath + "/" + aName;
        Transform aCharacter = null;
        ST_ResourcePoolManager aPools = ST_Singleton<ST_ResourcePoolManager>.GetInstance();
        if (aPools != null) {
            aCharacter = aPools.Take(aPath, transform);
        }
        if (aCharacter == null) {
            ST_Resources aResources = ST_Singleton<ST_Resources>.GetInstance();
            GameObject aResource = (aResources != null) ? aResources.Get<GameObject>(aPath) : Resources.Load<GameObject>(aPath);
            if (aResource == null) {
                return null;
            }
            aCharacter = ST_Unity.Instantiate(aResource.transform, transform);
        }
        aCharacter.name = iCharacter.ToString();
        return aCharacter;
    }

    /// <summary>
    /// Pooled characters go back to their pool, the others are destroyed.
    /// </summary>
    private void Clear() {
        ST_ResourcePoolManager aPools = ST_Singleton<ST_ResourcePoolManager>.GetInstance();
        foreach (Transform aCharacter in mCharacters) {
            if (aCharacter == null) {
                continue;
            }
            if (aPools == null || !aPools.Return(aCharacter)) {
                Destroy(aCharacter.gameObject);
            }
        }
        mCharacters.Clear();
    }
}
