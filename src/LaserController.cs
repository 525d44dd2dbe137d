using UnityEngine;

/// <summary>
/// A UFO's laser shot. It flies from where it was created to its target meteor, following it, and
/// on reaching it vanishes the meteor through a VanishController as the remove-all item does: no
/// chain, the meteor's own vanish score, its effect, sound, pop-up and mission count. The laser
/// destroys itself on the hit, or as soon as the target is no longer there to hit.
/// </summary>
public class LaserController : MonoBehaviour {
    /// <summary>
    /// Units per second of game time, so the shot stops while the game is paused.
    /// </summary>
    private const float SPEED = 30.0f;
    private Transform mTransform;
    private MeteorController mTarget;

    /// <summary>
    /// The target is the meteor the UFO marked with SetUFO(true).
    /// </summary>
    public void SetUp(MeteorController iTarget) {
        mTarget = iTarget;
        if (IsTarget()) {
            TurnTo(mTarget.transform.position - mTransform.position);
        }
    }

    private void Awake() {
        mTransform = transform;
        mTarget = null;
    }

    private void Update() {
        if (!IsTarget()) {
            Destroy(gameObject);
            return;
        }
        Vector3 aPosition = mTransform.position;
        Vector3 aDifference = mTarget.transform.position - aPosition;
        float aDelta = SPEED * ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        if (aDifference.magnitude <= aDelta) {
            mTransform.position = mTarget.transform.position;
            Hit();
            Destroy(gameObject);
            return;
        }
        mTransform.position = aPosition + aDifference.normalized * aDelta;
        TurnTo(aDifference);
    }

    /// <summary>
    /// A target that vanished, or went back to its pool and lost its UFO mark, is gone.
    /// </summary>
    private bool IsTarget() {
        return mTarget != null && !mTarget.IsVanish() && mTarget.IsUFO();
    }

    /// <summary>
    /// The prefab's up axis points along the flight, as the game's effects face along up.
    /// </summary>
    private void TurnTo(Vector3 iDirection) {
        if (iDirection.sqrMagnitude > 0.0f) {
            mTransform.rotation = Quaternion.FromToRotation(Vector3.up, iDirection);
        }
    }

    private void Hit() {
        MeteorController aMeteor = mTarget;
        mTarget = null;
        // The UFO mark stays on a meteor that is going to vanish, so no other UFO aims at it; the
        // pool clears the mark when the meteor is used again. A meteor whose score is already set
        // is booked by another vanish and goes with it.
        if (aMeteor.GetScore() != 0) {
            return;
        }
        PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
        if (aPuzzleManager == null || aPuzzleManager.GetStroke() == null) {
            aMeteor.SetUFO(false);
            return;
        }
        GameObject aVanisher = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
        aVanisher.AddComponent<VanishController>().SetUp(aPuzzleManager.GetStroke().CalculatorResource, VanishType.REMOVE_ALL, new MeteorController[] { aMeteor });
    }
}
