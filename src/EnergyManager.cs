/*
 * Tracks the player's energy, caps it at Game.ENERGY_MAX and refills it over time up to
 * Game.ENERGY_HEAL_MAX. Update runs each frame. When energy drops below the refill ceiling it
 * starts a timer, then adds one point for every Game.ENERGY_HEAL_SECONDS elapsed since mLastHeal
 * and saves. The value, the last refill time and the healing flag go through ST_GameData under the
 * "ENG" key, so time that passes between sessions still counts on the next Update. Other code
 * reads the countdown through GetSeconds and IsHealing.
 */
using UnityEngine;
using System;

public class EnergyManager : ST_Singleton<EnergyManager>, ST_ISaveLoad {
    private const string KEY = "ENG";
    private const string KEY_VALUE = "Value";
    private const string KEY_TIME = "Time";
    private const string KEY_IS_HEALING = "IsHealing";
    private int mEnergy;
    /// <summary>
    /// Start of the current refill interval. It advances in whole steps of
    /// Game.ENERGY_HEAL_SECONDS, so leftover time carries into the next point.
    /// </summary>
    private DateTime mLastHeal;
    private bool mIsHealing;
    /// <summary>
    /// Seconds left until the next point, for display; 0 when not healing.
    /// </summary>
    private float mSeconds;

    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        // A save with no stored energy starts with 5.
        mEnergy = iGameData.GetInt(KEY_VALUE, 5);
        mIsHealing = iGameData.GetBool(KEY_IS_HEALING, false);
        string aString = iGameData.GetString(KEY_TIME, string.Empty);
        // An empty stored time keeps the value mLastHeal already held.
        if (aString != null && aString != string.Empty) {
            // Save writes the round-trip form, which reads the same in any culture; a time saved
            // earlier in the current culture's form reads as before.
            mLastHeal = DateTime.Parse(aString);
        }
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        iGameData.SetInt(KEY_VALUE, mEnergy);
        iGameData.SetString(KEY_TIME, mLastHeal.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
        iGameData.SetBool(KEY_IS_HEALING, mIsHealing);
    }

    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {}

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {}

    public void SetEnergy(int iEnergy) {
        // Values outside 0..Game.ENERGY_MAX are clamped, e.g. 120 becomes 99 and -3 becomes 0.
        mEnergy = Mathf.Clamp(iEnergy, 0, Game.ENERGY_MAX);
    }

    public int GetEnergy() {
        return mEnergy;
    }

    public float GetSeconds() {
        return mSeconds;
    }

    public bool IsHealing() {
        return mIsHealing;
    }

    /// <summary>
    /// Only raises energy to Game.ENERGY_HEAL_MAX; a value above it, such as 12, is left unchanged.
    /// </summary>
    public void HealFull() {
        if (mEnergy < Game.ENERGY_HEAL_MAX) {
            mEnergy = Game.ENERGY_HEAL_MAX;
        }
    }

    /// <summary>
    /// Returns the change actually applied. The sum aEnergy + iEnergy can wrap past int range, and
    /// the sign checks catch that. With energy 10 and iEnergy int.MaxValue the sum goes negative,
    /// SetEnergy clamps it to 0, and the difference -10 contradicts an increase. Energy then
    /// becomes 99 and 89 is returned. Zero input takes the else branch and returns 0.
    /// </summary>
    public int AddEnergy(int iEnergy) {
        bool aIsIncrease = iEnergy > 0;
        int aEnergy = GetEnergy();
        SetEnergy(aEnergy + iEnergy);
        if (aIsIncrease) {
            if (GetEnergy() - aEnergy < 0) {
                SetEnergy(Game.ENERGY_MAX);
            }
        } else {
            if (GetEnergy() - aEnergy > 0) {
                SetEnergy(0);
            }
        }
        return GetEnergy() - aEnergy;
    }

    protected override void Initialize() {
        mEnergy = 0;
        mLastHeal = DateTime.Now;
        mIsHealing = false;
        mSeconds = 0.0f;
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
    }

    private void Update() {
        bool aIsSave = false;
        DateTime aNow = DateTime.Now;
        if (mIsHealing) {
            double aSeconds = 0.0;
            // Each pass adds a point for one full interval. Example: with energy 2 and mLastHeal
            // 3000 s ago, two passes add points and move mLastHeal 2400 s on. The third pass sees
            // 600 s and breaks, leaving energy 4 and mSeconds 600.
            while (mEnergy < Game.ENERGY_HEAL_MAX) {
                aSeconds = (DateTime.Now - mLastHeal).TotalSeconds;
                if (aSeconds < (double)Game.ENERGY_HEAL_SECONDS) {
                    break;
                }
                AddEnergy(1);
                mLastHeal = mLastHeal.AddSeconds((double)Game.ENERGY_HEAL_SECONDS);
                aIsSave = true;
            }
            // Reaching the ceiling stops healing; a later drop below it restarts the timer from
            // that moment in the else branch.
            mIsHealing = mEnergy < Game.ENERGY_HEAL_MAX;
            mSeconds = mIsHealing ? Mathf.Max((float)((double)Game.ENERGY_HEAL_SECONDS - aSeconds), 0.0f) : 0.0f;
        } else {
            // Energy is below the ceiling while idle, so the first point arrives one full interval
            // from now.
            if (mEnergy < Game.ENERGY_HEAL_MAX) {
                mLastHeal = aNow;
                mSeconds = Game.ENERGY_HEAL_SECONDS;
                mIsHealing = true;
                aIsSave = true;
            }
        }
        // Saves only when a point was added or the timer started, not every frame.
        if (aIsSave) {
            ST_Singleton<ST_GameData>.GetInstance().Save(KEY);
        }
    }
}
