/*
 * Fires one laser at the held target when the state is entered, then waits about 0.2 seconds
 * before going back to IDLE.
 */
using UnityEngine;

// 弾を発射する
public class UFOState_Shot : UFOState_Core
{
    // ショットの間アイドルモードになるまで待つ時間
    private const float SHOT_WAIT_SECONDS = 0.2f;
    
    // 待つ時間
    private float mSeconds;
    
    //===========================================================
    // <T>入った時に呼ばれます。</T>
    //===========================================================
    public override void Enter()
    {
        UFOController ufo = GetThis();
        MeteorController targetMeteor = ufo.GetTargetMeteor();
        // With no target nothing is fired and no shot is spent, but the wait still runs.
        if (targetMeteor != null)
        {
            Transform transform = ufo.transform;

            // レーザーのプレハブを生成
            LaserController laserResource = GetLaserResource(targetMeteor.Color);
            LaserController laser = ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<LaserController>(laserResource, transform.position, Quaternion.identity);
            // The laser is spawned at the UFO's position from the prefab that matches the meteor's
            // colour and is aimed at that meteor.
            laser.SetUp(targetMeteor);

            // 弾を消費し、ターゲットを解除
            ufo.SetShotCount(ufo.GetShotCount() - 1);
            // Clearing the target lets the controller's Update search for the next one while shots
            // remain.
            ufo.SetTargetMeteor(null);

            // The integer form of Random.Range excludes its upper bound, so this picks 0 or 1 and
            // each laser sound has an even chance.
            SE se = (Random.Range(0, 2) == 1) ? SE.UFO_LASER_A : SE.UFO_LASER_B;
            ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(se);
        }

        mSeconds = 0.0f;
    }

    //===========================================================
    // <T>更新時に呼ばれます。</T>
    //===========================================================
    public override void Update()
    {
        UFOController ufo = GetThis();

        // The check runs before the time is added, so the switch happens on the first frame after
        // at least 0.2 seconds have built up.
        if (mSeconds >= SHOT_WAIT_SECONDS)
        {
            // アイドルモードに戻る
            ufo.ChangeState(UFOState.IDLE);
        }

        mSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
    }
}
