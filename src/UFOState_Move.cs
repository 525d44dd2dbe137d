/*
 * Carries the UFO at speed 5 to the destination chosen by IDLE, playing the move sound on entry,
 * and returns to IDLE on arrival.
 */
using UnityEngine;

// 惑星の上を動く
public class UFOState_Move : UFOState_Core
{
    // 移動速度
    private const float MOVE_SPEED = 5.0f;

    // 目的値
    Vector3 mTargetPoint;

    //===========================================================
    // <T>入った時に呼ばれます。</T>
    //===========================================================
    public override void Enter()
    {
        // The destination is copied once on entry, so a later SetTargetPoint does not redirect a
        // move that is already under way.
        mTargetPoint = GetThis().GetTargetPoint();
        ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.UFO_MOVE);        
    }

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        UFOController ufo = GetThis();
        if (ufo.MoveTo(mTargetPoint, MOVE_SPEED))
        {
            ufo.ChangeState(UFOState.IDLE);
        }
    }
}
