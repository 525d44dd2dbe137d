/*
 * Flies the UFO away from the planet, accelerating from rest, and destroys its game object on
 * arrival.
 */
using UnityEngine;

// 消える
public class UFOState_Disappear : UFOState_Core
{
    // 加速度
    private const float ACCELERATE = 5.0f;
    // 最大速度
    private const float MAX_SPEED = 5.0f;
    // 目標の高さ
    private const float TO_HEIGHT = 20.0f;
    // 上方向パラメータ
    private const float TO_UP = 1.0f;

    // 現在のスピード
    private float mSpeed;

    //===========================================================
    // <T>入った時に呼ばれます。</T>
    //===========================================================
    public override void Enter()
    {
        mSpeed = 0.0f;
        // Clearing the planet flag makes MoveTo travel in a straight line and makes the controller
        // turn the UFO toward the camera's up vector.
        GetThis().SetPlanet(false);
    }

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        UFOController ufo = GetThis();

        // 目的地の取得
        Vector3 targetPoint = ufo.transform.position;
        // The goal is the point 20 units out along the current direction, lifted 1 unit upward. It
        // is recomputed from the live position every frame.
        targetPoint.Normalize();
        targetPoint *= TO_HEIGHT;
        targetPoint += Vector3.up * TO_UP;

        // On the first frame the speed is 0, so the UFO arrives then only if it is already at the
        // goal.
        if (ufo.MoveTo(targetPoint, mSpeed))
        {
            Object.Destroy(ufo.gameObject);
            return;
        }

        // Speed grows by 5 times the fixed delta each frame, up to 5. With a fixed delta of 0.02
        // it gains 0.1 per frame and reaches the cap after 50 frames.
        float acceleration = ACCELERATE * ST_Singleton<ST_Time>.GetInstance().GetFixedDeltaTime();
        mSpeed = Mathf.Min(mSpeed + acceleration, MAX_SPEED);
    }
}
