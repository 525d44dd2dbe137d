/*
 * Drives one player UFO hovering over the puzzle planet. SetUp or SetUpRescue must run after
 * Awake, because Update does nothing while mSettings is null. Each frame Update advances the state
 * machine built in Awake and turns the body toward the planet normal or the camera's up vector. It
 * also refills the shot count on a timer and claims a free floating meteor as the target. The
 * state classes share the target point, shot count, target meteor and on-planet flag through the
 * accessors here and move the body with MoveTo. A rescue UFO gets a fixed shot count and flies off
 * once it has nothing to shoot.
 */
using UnityEngine;
using System;

// プレイヤーのUFO
public class UFOController : MonoBehaviour
{
    // 惑星に対しての位置
    private const float FLOATING_HEIGHT = 3.0f;
    // レスキュー時のみの位置
    private const float FLOATING_HEIGHT_RESCUE = 1.0f;
    // 回転速度(度/秒)
    private const float ROTATE_SPEED = 360.0f;

    // Facebookのアイコン
    private UI_FacebookIcon mFacebookIcon;

    // Transformコンポーネント
    private Transform mTransform;

    // FSM
    private ST_FSM<UFOState, UFOController> mFSM;

    // UFOの設定
    private Player.UFOSettings mSettings;

    // 救出のみか
    private bool mIsRescue;

    // 惑星
    private PlanetController mPlanet;
    // 中心から浮く高さ
    private float mFloatingHeight;

    // ISO惑星上にいるか
    private bool mIsPlanet;
    // 回転
    private Quaternion mRotation;

    // 目的値
    private Vector3 mTargetPoint;

    // 攻撃回数
    private int mShotCount;
    // 攻撃時間
    private float mSeconds;
    // 攻撃対象
    private MeteorController mTargetMeteor;

    //===========================================================
    // <T>救出のみか取得する。</T>
    // <RETURN>救出のみか</RETURN>
    //===========================================================
    public bool IsRescue()
    {
        return mIsRescue;
    }

    //===========================================================
    // <T>惑星を取得する。</T>
    //===========================================================
    public PlanetController GetPlanet()
    {
        return mPlanet;
    }

    //===========================================================
    // <T>浮く高度を取得する。</T>
    //===========================================================
    public float GetFloatingHeight()
    {
        return mFloatingHeight;
    }

    //===========================================================
    // <T>惑星上にいるかを設定する。</T>
    //===========================================================
    public void SetPlanet(bool iIs)
    {
        mIsPlanet = iIs;
    }

    //===========================================================
    // <T>惑星上にいるかを取得する。</T>
    //===========================================================
    public bool IsPlanet()
    {
        return mIsPlanet;
    }

    //===========================================================
    // <T>目的値を設定する。</T>
    //===========================================================
    public void SetTargetPoint(Vector3 iPoint)
    {
        mTargetPoint = iPoint;
    }

    //===========================================================
    // <T>目的値を取得する。</T>
    //===========================================================
    public Vector3 GetTargetPoint()
    {
        return (mTargetPoint);
    }

    //===========================================================
    // <T>攻撃回数を設定する。</T>
    //===========================================================
    public void SetShotCount(int iCount)
    {
        mShotCount = iCount;
    }

    //===========================================================
    // <T>攻撃回数を取得する。</T>
    //===========================================================
    public int GetShotCount()
    {
        return mShotCount;
    }

    //===========================================================
    // <T>攻撃対象を設定する。</T>
    //===========================================================
    public void SetTargetMeteor(MeteorController iMeteor)
    {
        mTargetMeteor = iMeteor;
    }

    //===========================================================
    // <T>攻撃対象を取得する。</T>
    //===========================================================
    public MeteorController GetTargetMeteor()
    {
        return mTargetMeteor;
    }

    //===========================================================
    // <T>回転を設定する。</T>
    //===========================================================
    public void SetRotation(Quaternion iRotation)
    {
        mRotation = iRotation;
    }

    //===========================================================
    // <T>回転を取得する。</T>
    //===========================================================
    public Quaternion GetRotation()
    {
        return mRotation;
    }

    //===========================================================
    // <T>セットアップする。</T>
    // <PARAM name="iSettings">UFOの設定</PARAM>
    //===========================================================
    public void SetUp(Player.UFOSettings iSettings)
    {
        mSettings = iSettings;
        mPlanet = ST_Singleton<PuzzleManager>.GetInstance().GetPlanet();
        // The hover radius is the planet radius plus 3, so with a radius of 10 the UFO floats 10 +
        // 3 = 13 units from the centre.
        mFloatingHeight = mPlanet.GetRadius() + FLOATING_HEIGHT;
        // Starting the timer at a full AttackSpan means no shots are granted until one whole span
        // has passed; Update adds Level.ShotCount each time the timer reaches zero.
        mSeconds = mSettings.Level.AttackSpan;

        // 上から登場
        mTransform.position = Vector3.up * mFloatingHeight;

        ChangeState(UFOState.IDLE);
    }

    //===========================================================
    // <T>セットアップする。</T>
    // <PARAM name="iSettings">UFOの設定</PARAM>
    //===========================================================
    public void SetUpRescue(Player.UFOSettings iSettings, int iAttackCount)
    {
        // In rescue mode the shot count comes only from iAttackCount and is never refilled,
        // because Update skips the attack timer while mIsRescue is set.
        mSettings = iSettings;
        mIsRescue = true;
        mShotCount = iAttackCount;
        mPlanet = ST_Singleton<PuzzleManager>.GetInstance().GetPlanet();
        // Rescue UFOs hover lower, at the planet radius plus 1. The position is left where it is
        // so that the RESCUE state brings the UFO in along its current direction.
        mFloatingHeight = mPlanet.GetRadius() + FLOATING_HEIGHT_RESCUE;
        mSeconds = 0.0f;

        ChangeState(UFOState.RESCUE);
    }
    
    //===========================================================
    // <T>利用者を設定する。</T>
    //===========================================================
    public void SetUser(string iUserID)
    {
        // The icon component fetches the texture over later frames and shows the Emblem renderer
        // only once the texture has arrived.
        mFacebookIcon.SetUser(iUserID);
    }

    //===========================================================
    // <T>状態を変更する。</T>
    // <PARAM name="iState">状態</PARAM>
    // <RETURN>変更に成功したか</RETURN>
    //===========================================================
    public bool ChangeState(UFOState iState)
    {
        // Every transition made through this helper passes false as the second argument, and the
        // returned flag comes straight from the state machine.
        return mFSM.ChangeState(iState, false);
    }

    //===========================================================
    // <T>移動する。(球面線形補間)</T>
    // <PARAM name="iPoint">移動先の座標</PARAM>
    // <PARAM name="iSpeed">速度(m/sec)</PARAM>
    //===========================================================
    public bool MoveTo(Vector3 iPoint, float iSpeed)
    {
        // Arrival is tested on the straight-line distance against one frame's step, which is speed
        // times delta time. For example, speed 5 and a delta of 0.02 s give a step of 0.1, so the
        // UFO snaps onto iPoint and returns true once within 0.1 units; otherwise it moves and
        // returns false.
        Vector3 position = mTransform.position;
        Vector3 difference = iPoint - position;

        float deltaTime = ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        float delta = iSpeed * deltaTime;

        // 目的地に到着
        if (difference.magnitude <= delta)
        {
            mTransform.position = iPoint;
            return (true);
        }

        Vector3 direction = Vector3.zero;

        // On the planet the step follows the great circle. Crossing the two directions gives the
        // rotation axis, and crossing that axis with the start direction gives the tangent heading
        // toward iPoint. After the step, the position is pushed back out to mFloatingHeight so the
        // UFO stays on its hover sphere.
        if (mIsPlanet)
        {
            Vector3 fromDirection = position.normalized;
            Vector3 toDirection = iPoint.normalized;

            Vector3 axis = Vector3.Cross(fromDirection, toDirection).normalized;
            direction = Vector3.Cross(axis, fromDirection).normalized;

            position += direction * delta;
            position.Normalize();
            position *= mFloatingHeight;
        }
        else
        {
            // Off the planet the UFO moves in a straight line with the same step length, and its
            // distance from the centre is not held.
            direction = difference.normalized;
            position += direction * delta;
        }

        mTransform.position = position;

        return (false);
    }

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    void Awake()
    {
        mFacebookIcon = GetComponent<UI_FacebookIcon>();
        mTransform = transform;
        mFSM = new ST_FSM<UFOState, UFOController>().Initialize(this);
        // A null mSettings is what keeps Update idle until one of the setup methods has run.
        mSettings = null;
        mIsRescue = false;
        mPlanet = null;
        mFloatingHeight = 0.0f;
        mIsPlanet = false;
        mRotation = Quaternion.identity;
        mTargetPoint = Vector3.zero;
        mShotCount = 0;
        mSeconds = 0.0f;
        mTargetMeteor = null;

        // 枠生成
        Transform frame = GetComponent<ST_ObjectLinker>().Create();

        // 絵を貼る
        foreach (Transform child in frame.GetComponentsInChildren<Transform>())
        {
            // The first descendant named Emblem becomes the icon's renderer, and UpdateStatus
            // hides it until a texture has been downloaded.
            if (child.name == "Emblem")
            {
                mFacebookIcon.Icon = child.renderer;
                mFacebookIcon.UpdateStatus();
                break;
            }
        }

        //----------------------------------------
        // 状態登録
        //----------------------------------------
        mFSM.AddState(UFOState.IDLE,     new UFOState_Idle());
        mFSM.AddState(UFOState.MOVE,     new UFOState_Move());
        mFSM.AddState(UFOState.LOCK,     new UFOState_Lock());
        mFSM.AddState(UFOState.SHOT,     new UFOState_Shot());
        mFSM.AddState(UFOState.RESCUE,   new UFOState_Rescue());
        mFSM.AddState(UFOState.DISAPPEAR, new UFOState_Disappear());
    }

	//===========================================================
	// <T>毎フレーム呼ばれます。</T>
	//===========================================================
	void Update()
	{
        if (mSettings == null)
        {
            return;
        }
        
        // The state machine runs before the rotation and targeting below, so after a switch to
        // LOCK its movement begins on the next frame's update.
        mFSM.Update();

        // ISO表面に合わせて回転するか、カメラに合わせて回転する
        Vector3 position = mTransform.position;
        Quaternion fromRotation = mTransform.rotation;
        Quaternion toRotation = Quaternion.identity;
        if (mIsPlanet)
        {
            // On the planet the body's up axis turns toward the outward surface normal; off it,
            // the body turns toward the camera's up vector.
            toRotation = Quaternion.FromToRotation(Vector3.up, position.normalized);
        }
        else
        {
            Vector3 cameraUp = ST_Singleton<CameraController>.GetInstance().GetCamera().transform.up;
            toRotation = Quaternion.FromToRotation(Vector3.up, cameraUp);
        }
        float angle = Quaternion.Angle(fromRotation, toRotation);
        float moveAngle = ROTATE_SPEED * ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        // Rotation is eased at 360 degrees per second. With 90 degrees left and a delta of 0.1 s
        // the step is 36 degrees, so the Lerp ratio is 36 / 90 = 0.4. Once the remaining angle is
        // smaller than a step the ratio clamps to 1 and the rotation lands exactly.
        float ratio = Mathf.Min(moveAngle / angle, 1.0f);
        mTransform.rotation = Quaternion.Lerp(fromRotation, toRotation, ratio);
        
        if (mSettings == null)
        {
            return;
        }

        // ゲーム中か
        PuzzleManager puzzle = ST_Singleton<PuzzleManager>.GetInstance();
        if (puzzle == null)
        {
            return;           
        }
        // A normal UFO stops refilling and targeting while the puzzle is not playing, whereas a
        // rescue UFO carries on.
        if (!puzzle.IsPlaying() && !IsRescue())
        {
            return;            
        }

        // When mSeconds reaches exactly zero, Level.ShotCount shots are added and the timer
        // restarts at AttackSpan; Max keeps the countdown from dropping below zero so the equality
        // test is met. For example, AttackSpan 2 and ShotCount 3 add 3 shots roughly every 2
        // seconds, and unused shots accumulate.
        if (!IsRescue())
        {
            // 新しく弾を発射する
            if (mSeconds == 0.0f)
            {
                mShotCount += mSettings.Level.ShotCount;
                mSeconds = mSettings.Level.AttackSpan;
            }
            else
            {
                mSeconds = Mathf.Max(mSeconds - ST_Singleton<ST_Time>.GetInstance().GetDeltaTime(), 0.0f);
            }
        }

        // 攻撃対象を探す
        if ((mTargetMeteor == null) && (mShotCount > 0))
        {
            // A new target is sought only when none is held and at least one shot is available.
            MeteorManager manager = ST_Singleton<MeteorManager>.GetInstance();
            if (manager != null)
            {
                MeteorColor kindColor = mSettings.Color;
                foreach (MeteorController meteor in manager.GetMeteors())
                {
                    // A meteor qualifies only if it has a colour, matches this UFO's colour (any
                    // colour when the UFO's colour is NONE), is floating and is not already
                    // claimed by a UFO. The first match in the manager's order wins.
                    if (meteor.Color == MeteorColor.NONE)
                    {
                        continue;
                    }
                    else if ((kindColor != MeteorColor.NONE) && (meteor.Color != kindColor))
                    {
                        continue;
                    }

                    // 浮いているメテオかどうか
                    if (!meteor.IsFloating())
                    {
                        continue;
                    }

                    // 既にUFOがターゲットしていたら飛ばす
                    if (meteor.IsUFO())
                    {
                        continue;
                    }

                    mTargetMeteor = meteor;
                    // Marking the meteor as claimed stops other UFOs from picking the same one in
                    // their own search.
                    mTargetMeteor.SetUFO(true);
                    break;
                }
            }
        }

        // With a target, the UFO is sent to LOCK unless it is in SHOT, RESCUE or DISAPPEAR.
        // Without a target, a rescue UFO is sent to DISAPPEAR, which happens once its shots run
        // out or no meteor qualifies.
        if (mTargetMeteor != null)
        {
            // 発射・救出・消滅中でなければメテオを狙う
            UFOState state = mFSM.GetCurrentState();
            if ((state != UFOState.SHOT) && (state != UFOState.RESCUE) && (state != UFOState.DISAPPEAR))
            {
                ChangeState(UFOState.LOCK);
            }
        }
        else if (IsRescue())
        {
            // 攻撃対象がいなかったら消える
            ChangeState(UFOState.DISAPPEAR);
        }
    }
}
