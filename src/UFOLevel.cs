/*
 * Holds one UFO level's unlock requirement and attack rate. It finds its neighbouring levels and
 * its resources by treating the ID as a 1-based position in the shared UFOLevels list.
 */
using UnityEngine;

// UFOのレベル
[System.Serializable()]
public class UFOLevel : ST_IIdentifiable<int>
{
    public int ID;                  // 識別子
    public int StarCount;           // 解除に必要な星の数
    /// <summary>
    /// AttackSpan is the number of seconds between refills of a UFO's shot count, and ShotCount is
    /// how many shots each refill adds.
    /// </summary>
    public float AttackSpan;        // 射出間隔
    public int ShotCount;           // 1度の射出数

    //===========================================================
    // <T>IDを取得する。</T>
    //===========================================================
    public int GetID()
    {
        return (ID);
    }
    
    //===========================================================
    // <T>レベルを取得する。</T>
    // <RETURN>レベル</RETURN>
    //===========================================================
    public int GetLevel()
    {
        return (ID);
    }

    //===========================================================
    // <T>前のUFOレベルを取得する。</T>
    // <RETURN>前のUFOレベル</RETURN>
    //===========================================================
    public UFOLevel GetPrevious()
    {
        UFOLevel[] levels = ST_Singleton<UFOLevels>.GetInstance().GetLevels();
        // The index is this level's own array position, assuming List[i] has ID i + 1. Level 1
        // gives index 0 and so no previous level; level 3 gives levels[1].
        int index = GetLevel() - 1;        
        return (index > 0) ? levels[index - 1] : null;
    }

    //===========================================================
    // <T>次のレベルを取得する。</T>
    // <RETURN>次のレベル</RETURN>
    //===========================================================
    public UFOLevel GetNext()
    {
        UFOLevel[] levels = ST_Singleton<UFOLevels>.GetInstance().GetLevels();
        int index = GetLevel() - 1;
        // With five levels, level 5 gives index 4, which is not below 4, so the result is null;
        // level 3 gives levels[3].
        return (index < levels.Length - 1) ? levels[index + 1] : null;
    }

    //===========================================================
    // <T>リソースを取得する。</T>
    // <PARAM name="iColor">色</PARAM> 
    // <RETURN>リソース</RETURN>
    //===========================================================
    public T_TYPE GetResource<T_TYPE>(MeteorColor iColor) where T_TYPE : Component
    {
        // The ID is used directly as the level number in the resource path.
        return (UFOLevels.GetResource<T_TYPE>(GetLevel(), iColor));
    }
}
