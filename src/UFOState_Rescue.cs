/*
 * Brings a newly placed rescue UFO straight in along its current direction to its lower hover
 * height at speed 5, then hands over to IDLE.
 */
using UnityEngine;

// 救出に来る
public class UFOState_Rescue : UFOState_Core
{
    // 移動速度
    private const float MOVE_SPEED = 5.0f;

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        // 到着したら待機中に遷移する
        UFOController ufo = GetThis();
        // 目的地の取得
        Vector3 targetPoint = ufo.transform.position;
        targetPoint.Normalize();
        targetPoint *= ufo.GetFloatingHeight();
        
        if (ufo.MoveTo(targetPoint, MOVE_SPEED))
        {
            ufo.ChangeState(UFOState.IDLE);
        }
    }
}
