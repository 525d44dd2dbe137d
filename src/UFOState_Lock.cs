/*
 * Flies the UFO at speed 20 to the spot on its hover sphere directly above the held target meteor,
 * then switches to SHOT. If the target is lost, the UFO returns to IDLE.
 */
using UnityEngine;

// 固定中
public class UFOState_Lock : UFOState_Core
{
    // 移動速度
    private const float MOVE_SPEED = 20.0f;

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        UFOController ufo = GetThis();
        
        MeteorController targetMeteor = ufo.GetTargetMeteor();
        if (targetMeteor == null)
        {
            ufo.ChangeState(UFOState.IDLE);
            return;
        }

        // 目的地の取得
        Vector3 targetPoint = targetMeteor.transform.position;
        // The meteor's position is read again every frame, so the UFO follows a moving meteor.
        targetPoint.Normalize();
        targetPoint *= ufo.GetFloatingHeight();

        // 到着したら弾を出す
        if (ufo.MoveTo(targetPoint, MOVE_SPEED))
        {
            ufo.ChangeState(UFOState.SHOT);
        }
    }
}
