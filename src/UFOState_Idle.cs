/*
 * Pauses the UFO for a short random time on the planet surface, then picks a random point on its
 * hover sphere and hands over to MOVE.
 */
using UnityEngine;

// 待機中
public class UFOState_Idle : UFOState_Core
{
    // 連続待機時間
    private const float WAIT_SECONDS_MIN = 0.0f;
    private const float WAIT_SECONDS_MAX = 0.3f;

    // 待機時間
    private float mWaitSeconds;

    //===========================================================
    // <T>入った時に呼ばれます。</T>
    //===========================================================
    public override void Enter()
    {
        UFOController ufo = GetThis();
        // Setting the planet flag here restores surface-following movement after RESCUE, which
        // runs with the flag unset.
        ufo.SetPlanet(true);
        // The wait is drawn between 0 and 0.3 seconds.
        mWaitSeconds = Random.Range(WAIT_SECONDS_MIN, WAIT_SECONDS_MAX);
    }

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        // 待機が終わったら行動する
        if (mWaitSeconds == 0.0f)
        {
            UFOController ufo = GetThis();
            // Rotating the current hover point by a random Euler rotation gives another point at
            // the same radius, which becomes MOVE's destination.
            Vector3 position = ufo.transform.position.normalized * ufo.GetFloatingHeight();
            Quaternion rotation = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
            ufo.SetTargetPoint(rotation * position);
            ufo.ChangeState(UFOState.MOVE);
        }
        else
        {
            // Clamping at zero lets the exact zero test above succeed on a later frame.
            mWaitSeconds = Mathf.Max(mWaitSeconds - ST_Singleton<ST_Time>.GetInstance().GetDeltaTime(), 0.0f);
        }
    }
}
