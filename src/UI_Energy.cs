/*
 * Displays the current energy and the time until the next gain, rewriting the texts only when the
 * whole-number values change.
 */
using UnityEngine;

// エネルギー表示
public class UI_Energy : STEZ_ButtonGroup
{
    // エネジー
    public STEZ_String Energy;
    // 中特殊記号
    public SpriteText Center;
    // 分
    public SpriteText Minutes;
    // 秒
    public SpriteText Seconds;
    // 増加
    public GameObject Plus;

    // エネルギー
    private int mEnergy;
    // 秒
    private int mSeconds;

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    protected override void Awake()
    {
        base.Awake();
        // The -1 starting values make the first Update write both displays for any non-negative
        // reading.
        mEnergy = -1;
        mSeconds = -1;
    }
    
    //============================================================
    // <T>毎フレーム呼ばれます。</T>
    //============================================================
    protected override void Update()
    {
        base.Update();
        
        EnergyManager energy = ST_Singleton<EnergyManager>.GetInstance();

        // エネルギーの状態の更新
        int toEnergy = energy.GetEnergy();
        if (toEnergy != mEnergy)
        {
            mEnergy = toEnergy;
            Energy.SetString(mEnergy.ToString());
            // At the heal cap or more energy the timer shows MAX instead of a countdown.
            if (mEnergy >= Game.ENERGY_HEAL_MAX)
            {
                // Storing 0 keeps MAX on screen only while the timer reading truncates to 0; any
                // other reading makes the time block below replace it with a countdown in the same
                // frame.
                mSeconds = 0;
                Center.Text = "MAX";
                Minutes.Text = string.Empty;
                Seconds.Text = string.Empty;
            }
            // The plus marker appears only when the energy is exactly 0.
            Plus.SetActive(mEnergy == 0);
        }

        // 時間の状態の更新
        int toSeconds = (int)energy.GetSeconds();
        // The reading is truncated to whole seconds, so the texts change at most once per second.
        if (toSeconds != mSeconds)
        {
            mSeconds = toSeconds;

            Center.Text = ":";
            // The seconds split into minutes and a two-digit remainder, so 125 seconds show as 2
            // and 05.
            Minutes.Text = (mSeconds / 60).ToString();
            Seconds.Text = string.Format("{0:00}", mSeconds % 60);
        }
    }
}
