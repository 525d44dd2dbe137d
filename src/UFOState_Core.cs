/*
 * Base of all UFO state classes, adding a lookup of the laser prefab named after a meteor colour.
 */
using UnityEngine;

// UFOの状態
public class UFOState_Core : ST_FSMState<UFOState, UFOController>
{
    // パス
    private const string LASER_PATH_FORMAT = "Effects/Laser_{0}";

    //===========================================================
    // <T>レーザーリソースを取得する。</T>
    // <PARAM name="iColor">色</PARAM>
    // <RETURN>レーザーリソース</RETURN>
    //===========================================================
    protected LaserController GetLaserResource(MeteorColor iColor)
    {
        // The colour is written as its enum name, so NONE gives Effects/Laser_NONE.
        string laserPath = string.Format(LASER_PATH_FORMAT, iColor);
        return ST_Singleton<ST_Resources>.GetInstance().Get<LaserController>(laserPath);
    }
}
