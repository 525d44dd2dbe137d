/*
 * Keeps the table of UFO levels. The public List array is the ordered sequence that GetLevels,
 * GetMaxLevel and the neighbour lookups in UFOLevel index by position. Initialize builds an
 * ID-keyed map from the same array for GetUFOLevel, and the static GetResource turns a level and a
 * colour into a resource path.
 */
using UnityEngine;

using System.Collections.Generic;


using System;
using System.Xml.Serialization;

// UFOのレベル一覧
public class UFOLevels : ST_XMLSingleton<UFOLevels>
{
    //レベルのリソースパス
    private const string RESOURCE_PATH_FORMAT = "UFOs/UFO_{0:000}_{1}";

    // リスト
    public UFOLevel[] List;

    // ディクショナリ
    [System.Serializable()]
    class LevelDictionary : ST_IdentifiableMap<int, UFOLevel>
    {
        public LevelDictionary(UFOLevel[] iList, int iInvalidID) : base(iList, iInvalidID)
        {
        }
    }

    // レベル情報
    private LevelDictionary mLevelMap;

    //===========================================================
    // <T>最大レベルを取得する。</T>
    // <RETURN>最大レベル</RETURN>
    //===========================================================
    public int GetMaxLevel()
    {
        // The maximum level equals the entry count, which matches the highest ID only when the IDs
        // run from 1 to N without gaps.
        return (List.Length);
    }

    //===========================================================
    // <T>レベルリストを取得する。</T>
    // <RETURN>レベルリスト</RETURN>
    //===========================================================
    public UFOLevel[] GetLevels()
    {
        return (List);
    }

    //===========================================================
    // <T>UFOのレベルを取得する。</T>
    // <PARAM name="iLevel">レベル</PARAM> 
    // <RETURN>UFOのレベル</RETURN>
    //===========================================================
    public UFOLevel GetUFOLevel(int iLevel)
    {
        // An ID that is not in the map returns null instead of throwing.
        return (mLevelMap.ContainsKey(iLevel)) ? mLevelMap[iLevel] : null;
    }
    
    //===========================================================
    // <T>初期化する。</T>
    //===========================================================
	protected override void Initialize()
    {
        // The map is built with 0 as its invalid ID. Lookups through GetUFOLevel need Initialize
        // to have run first, since until then mLevelMap is null.
        mLevelMap = new LevelDictionary(List, 0);
	}

    //===========================================================
    // <T>リソースを取得する。</T>
    // <PARAM name="iLevel">レベル</PARAM> 
    // <PARAM name="iColor">色</PARAM> 
    // <RETURN>リソース</RETURN>
    //===========================================================
    public static T_TYPE GetResource<T_TYPE>(int iLevel, MeteorColor iColor) where T_TYPE : Component
    {
        // Level 3 with colour NONE formats to UFOs/UFO_003_NONE: the level is zero-padded to three
        // digits and the colour appears as its enum name.
        string resourcePath = string.Format(RESOURCE_PATH_FORMAT, iLevel, iColor);
        return (ST_Singleton<ST_Resources>.GetInstance().Get<T_TYPE>(resourcePath));
    }
}
