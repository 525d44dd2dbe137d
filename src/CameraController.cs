/*
 * Drives a camera rig. It tweens the camera's field of view and near and far clip planes toward
 * requested values, makes the rig follow a helper transform parented to a target, adds the summed
 * offsets of active shakes to the camera's local position, and clamps the rig to a box on x and z.
 * The Set, Bind and Quake methods only record start, target and duration. LateUpdate does all the
 * movement, in that order, so the area clamp sees the followed pose and shakes move only the child
 * camera. Initialize reparents MainCamera under the rig and reads the default values from it.
 */
using UnityEngine;
using System;

public class CameraController : ST_Singleton<CameraController>
{
    /// <summary>
    /// Must be assigned before Initialize runs, because Initialize reparents it under this object
    /// and reads its Camera component. Shakes then write its local position every frame.
    /// </summary>
    public Transform MainCamera;

    private Transform mTransform;
    /// <summary>
    /// Default FOV, read from the camera at initialization and restored by SetFOVDefault.
    /// </summary>
    private float mDefaultFOV;
    /// <summary>
    /// Tween state. mPreviousFOV is the start value, mFOV the target, mFOVSeconds the duration
    /// (zero while idle) and mFOVElapsedSeconds the time spent so far. The near and far groups
    /// below follow the same pattern.
    /// </summary>
    private float mPreviousFOV;
    private float mFOV;
    private float mFOVSeconds;
    private float mFOVElapsedSeconds;
    private float mDefaultNear;
    private float mPreviousNear;
    private float mNear;
    private float mNearSeconds;
    private float mNearElapsedSeconds;
    private float mDefaultFar;
    private float mPreviousFar;
    private float mFar;
    private float mFarSeconds;
    private float mFarElapsedSeconds;
    /// <summary>
    /// Helper transform parented to the bind target. While it exists, its world pose is copied to
    /// this object every frame.
    /// </summary>
    private Transform mBinder;
    /// <summary>
    /// Binder local pose at the start of a bind move; the next two fields hold the target local
    /// pose.
    /// </summary>
    private Vector3 mBindPreviousPosition;
    private Quaternion mBindPreviousRotation;
    private Vector3 mBindPosition;
    private Quaternion mBindRotation;
    private float mBindSeconds;
    private float mBindElapsedSeconds;
    /// <summary>
    /// Sum of all active shake offsets for the current frame.
    /// </summary>
    private Vector3 mQuakeOffset;
    private QuakeList mQuakes;
    private BoxCollider mArea;
    /// <summary>
    /// World-space bounds of the area box, fixed when SetArea is called.
    /// </summary>
    private Vector3 mAreaMin;
    private Vector3 mAreaMax;

    public Camera GetCamera()
    {
        return this.MainCamera.camera;
    }

    public void SetFOVDefault()
    {
        this.SetFOVDefault(0f);
    }

    public void SetFOVDefault(float iSeconds)
    {
        this.SetFOV(this.mDefaultFOV, iSeconds);
    }

    public void SetFOV(float iFOV)
    {
        this.SetFOV(iFOV, 0f);
    }

    /// <summary>
    /// Starts from the camera's current FOV, so calling this mid-tween begins a new tween from
    /// wherever the previous one had reached. Example: current 60, target 40 over 2 s; after 0.5 s
    /// LateUpdate sets 60 + (-20 × 0.25) = 55.
    /// </summary>
    public void SetFOV(float iFOV, float iSeconds)
    {
        Camera camera = this.GetCamera();
        this.mPreviousFOV = camera.fieldOfView;
        this.mFOV = iFOV;
        // A zero or negative duration becomes 0.0001 s. This keeps the tween active, so the next
        // LateUpdate reaches the target in one step; a duration of zero means idle.
        this.mFOVSeconds = Mathf.Max(iSeconds, 0.0001f);
        this.mFOVElapsedSeconds = 0f;
    }

    public void SetNearDefault()
    {
        this.SetNearDefault(0f);
    }

    public void SetNearDefault(float iSeconds)
    {
        this.SetNear(this.mDefaultNear, iSeconds);
    }

    public void SetNear(float iNear)
    {
        this.SetNear(iNear, 0f);
    }

    public void SetNear(float iNear, float iSeconds)
    {
        Camera camera = this.GetCamera();
        // Same tween scheme as SetFOV, starting from the camera's current near plane.
        this.mPreviousNear = camera.nearClipPlane;
        this.mNear = iNear;
        this.mNearSeconds = Mathf.Max(iSeconds, 0.0001f);
        this.mNearElapsedSeconds = 0f;
    }

    public void SetFarDefault()
    {
        this.SetFarDefault(0f);
    }

    public void SetFarDefault(float iSeconds)
    {
        this.SetFar(this.mDefaultFar, iSeconds);
    }

    public void SetFar(float iFar)
    {
        this.SetFar(iFar, 0f);
    }

    public void SetFar(float iFar, float iSeconds)
    {
        Camera camera = this.GetCamera();
        this.mPreviousFar = camera.farClipPlane;
        this.mFar = iFar;
        this.mFarSeconds = Mathf.Max(iSeconds, 0.0001f);
        this.mFarElapsedSeconds = 0f;
    }

    public void Bind(Transform iTransform, Vector3 iPosition, Quaternion iRotation)
    {
        this.Bind(iTransform, iPosition, iRotation, 0f);
    }

    /// <summary>
    /// Follows a target through a helper child. The first call creates the helper and later calls
    /// reuse it, so re-binding moves the existing helper instead of jumping.
    /// </summary>
    public void Bind(Transform iTransform, Vector3 iPosition, Quaternion iRotation, float iSeconds)
    {
        if(this.mBinder == null){
            this.mBinder = new GameObject().transform;
            this.mBinder.name = "CameraBinder";
        }

        // Setting parent keeps the helper's world pose. The previous local pose read next is
        // therefore its old place seen from the new parent, and the move eases from there to
        // iPosition and iRotation in the target's local space.
        this.mBinder.parent = iTransform;
        // Reset after reparenting so the helper inherits the target's scale like any child.
        this.mBinder.localScale = Vector3.one;
        this.mBindPreviousPosition = this.mBinder.localPosition;
        this.mBindPreviousRotation = this.mBinder.localRotation;
        this.mBindPosition = iPosition;
        this.mBindRotation = iRotation;
        this.mBindSeconds = Mathf.Max(iSeconds, 0.0001f);
        this.mBindElapsedSeconds = 0f;
    }

    /// <summary>
    /// Destroys the helper, and the rig stays where it last was. The field is cleared at once, so
    /// following stops from the next LateUpdate even though Destroy takes effect later.
    /// </summary>
    public void Unbind()
    {
        if(this.mBinder != null){
            UnityEngine.Object.Destroy(this.mBinder.gameObject);
            this.mBinder = null;
        }
    }

    /// <summary>
    /// Shakes equally on x and y, with no z movement.
    /// </summary>
    public void Quake(QuakeType iType, float iForce, float iSeconds)
    {
        this.Quake(iType, iForce, iForce, iSeconds);
    }

    public void Quake(QuakeType iType, float iX, float iY, float iSeconds)
    {
        // The two-argument Vector3 constructor leaves z at zero.
        Vector3 amplitude = new Vector3(iX, iY);
        this.Quake(iType, amplitude, iSeconds);
    }

    public void Quake(QuakeType iType, Vector2 iAmplitude, float iSeconds)
    {
        this.Quake(iType, (Vector3)iAmplitude, iSeconds);
    }

    /// <summary>
    /// Shakes stack. Each call adds an independent entry, and LateUpdate sums their offsets until
    /// each one runs out.
    /// </summary>
    public void Quake(QuakeType iType, Vector3 iAmplitude, float iSeconds)
    {
        this.mQuakes.Add(new QuakeParameter(iType, iAmplitude, iSeconds));
    }

    /// <summary>
    /// Passing null turns clamping off; the old bounds stay but are unused.
    /// </summary>
    public void SetArea(BoxCollider iArea)
    {
        this.mArea = iArea;

        if(this.mArea == null){
            return;
        }

        // Bounds come only from the area's transform position and its size, so the collider's
        // center, rotation and scale are not taken into account. Example: position (10,0,0) with
        // size (4,2,6) gives min (8,-1,-3) and max (12,1,3).
        Vector3 center = this.mArea.transform.position;
        Vector3 amplitude = (this.mArea.size * 0.5f);
        this.mAreaMin = (center - amplitude);
        this.mAreaMax = (center + amplitude);
    }

    protected override void Initialize()
    {
        this.mTransform = this.transform;
        this.mDefaultFOV = 0f;
        this.mPreviousFOV = 0f;
        this.mFOV = 0f;
        this.mFOVSeconds = 0;
        this.mFOVElapsedSeconds = 0;
        this.mDefaultNear = 0f;
        this.mPreviousNear = 0f;
        this.mNear = 0f;
        this.mNearSeconds = 0;
        this.mNearElapsedSeconds = 0;
        this.mDefaultFar = 0f;
        this.mPreviousFar = 0f;
        this.mFar = 0f;
        this.mFarSeconds = 0;
        this.mFarElapsedSeconds = 0;
        this.mBinder = null;
        this.mBindPreviousPosition = Vector3.zero;
        this.mBindPreviousRotation = Quaternion.identity;
        this.mBindPosition = Vector3.zero;
        this.mBindRotation = Quaternion.identity;
        this.mBindSeconds = 0;
        this.mBindElapsedSeconds = 0;
        this.mQuakeOffset = Vector3.zero;
        this.mQuakes = new QuakeList();
        this.mArea = null;
        this.mAreaMin = Vector3.zero;
        this.mAreaMax = Vector3.zero;

        // Puts the camera at the rig's origin with no local rotation, so the rig's pose is the
        // camera's pose before any shake.
        this.MainCamera.parent = this.mTransform;
        this.MainCamera.localPosition = Vector3.zero;
        this.MainCamera.localRotation = Quaternion.identity;
        this.MainCamera.localScale = Vector3.one;
        Camera camera = this.GetCamera();
        // Defaults come from the camera as set up in the scene, before any tween has touched it.
        this.mDefaultFOV = camera.fieldOfView;
        this.mDefaultNear = camera.nearClipPlane;
        this.mDefaultFar = camera.farClipPlane;
    }

    private void LateUpdate()
    {
        // Each tween runs only while its duration is positive. On the final frame the value snaps
        // exactly to the target and the duration resets to zero.
        if(0f < this.mFOVSeconds){
            Camera camera = this.GetCamera();
            this.mFOVElapsedSeconds += Time.deltaTime;
            if(this.mFOVSeconds <= this.mFOVElapsedSeconds){
                camera.fieldOfView = this.mFOV;
                this.mFOVSeconds = 0f;
                this.mFOVElapsedSeconds = 0f;
            }else{
                // Linear progress from 0 toward 1. The snap branch handles progress at or past 1,
                // so the value never overshoots.
                float progress = (this.mFOVElapsedSeconds / this.mFOVSeconds);
                camera.fieldOfView = this.mPreviousFOV + ((this.mFOV - this.mPreviousFOV) * progress);
            }
        }

        if(0f < this.mNearSeconds){
            Camera camera = this.GetCamera();
            this.mNearElapsedSeconds += Time.deltaTime;
            if(this.mNearSeconds <= this.mNearElapsedSeconds){
                camera.nearClipPlane = this.mNear;
                this.mNearSeconds = 0f;
                this.mNearElapsedSeconds = 0f;
            }else{
                float progress = (this.mNearElapsedSeconds / this.mNearSeconds);
                camera.nearClipPlane = this.mPreviousNear + ((this.mNear - this.mPreviousNear) * progress);
            }
        }

        if(0f < this.mFarSeconds){
            Camera camera = this.GetCamera();
            this.mFarElapsedSeconds += Time.deltaTime;
            if(this.mFarSeconds <= this.mFarElapsedSeconds){
                camera.farClipPlane = this.mFar;
                this.mFarSeconds = 0f;
                this.mFarElapsedSeconds = 0f;
            }else{
                float progress = (this.mFarElapsedSeconds / this.mFarSeconds);
                camera.farClipPlane = this.mPreviousFar + ((this.mFar - this.mPreviousFar) * progress);
            }
        }

        // Following continues after the move finishes. Every frame copies the helper's world pose
        // to the rig, so the rig tracks the target as it moves.
        if(this.mBinder != null){
            if(0f < this.mBindSeconds){
                this.mBindElapsedSeconds += Time.deltaTime;
                if(this.mBindSeconds <= this.mBindElapsedSeconds){
                    this.mBinder.localPosition = this.mBindPosition;
                    this.mBinder.localRotation = this.mBindRotation;
                    this.mBindSeconds = 0f;
                    this.mBindElapsedSeconds = 0f;
                }else{
                    float progress = (this.mBindElapsedSeconds / this.mBindSeconds);
                    // Position and rotation share one linear progress value, so both arrive
                    // together.
                    this.mBinder.localPosition = Vector3.Lerp(this.mBindPreviousPosition, this.mBindPosition, progress);
                    this.mBinder.localRotation = Quaternion.Lerp(this.mBindPreviousRotation, this.mBindRotation, progress);
                }
            }

            this.mTransform.position = this.mBinder.position;
            this.mTransform.rotation = this.mBinder.rotation;
        }

        // Reset every frame and rebuilt from the active shakes, so a removed shake stops
        // contributing at once.
        this.mQuakeOffset = Vector3.zero;
        foreach(QuakeParameter quake in this.mQuakes){
            quake.Update();
            this.mQuakeOffset += quake.GetOffset();
        }
        // Finished shakes are removed after the loop, because a List cannot be modified while
        // foreach enumerates it.
        this.mQuakes.RemoveAll(IsFinishQuake);

        if (this.MainCamera != null) {
            // With no shake active the offset is zero, so the camera comes back to rest.
            this.MainCamera.localPosition = this.mQuakeOffset;

            // Shakes move the camera without rotating it; all rotation comes from the rig.
            this.MainCamera.localRotation = Quaternion.identity;
        }

        // Clamps only x and z of the rig, after following. A bind target outside the box leaves
        // the rig at the box edge. Neither y nor the shake offset on the child camera is limited.
        if(this.mArea != null){
            Vector3 position = this.mTransform.position;
            position.x = Mathf.Clamp(position.x, this.mAreaMin.x, this.mAreaMax.x);
            position.z = Mathf.Clamp(position.z, this.mAreaMin.z, this.mAreaMax.z);
            this.mTransform.position = position;
        }
    }

    /// <summary>
    /// Predicate for RemoveAll, true once a shake's remaining time has reached zero.
    /// </summary>
    private static bool IsFinishQuake(QuakeParameter iQuake)
    {
        return iQuake.IsFinish();
    }

    /// <summary>
    /// One shake. Each Update computes a fresh offset from its pattern and scales it down linearly
    /// over its duration. The duration is measured in wall-clock time from DateTime.Now, not the
    /// game's frame time, so it counts down independently of Time.timeScale.
    /// </summary>
    [Serializable]
    private class QuakeParameter
    {
        private QuakeType mType;
        private Vector3 mOffset;
        private Vector3 mAmplitude;                                                         //振動振幅。
        /// <summary>
        /// Running phase of the sine pattern, kept separately for each axis.
        /// </summary>
        private Vector3 mSineAngle;
        private float mSeconds;
        private float mRemainingSeconds;                                                    //揺れ終了までの残り時間。
        /// <summary>
        /// True until the first Update, which counts as zero elapsed time so the shake starts at
        /// full amplitude.
        /// </summary>
        private bool mIsFirst;
        private DateTime mUpdateTime;

        public QuakeParameter(QuakeType iType, Vector3 iAmplitude, float iSeconds)
        {
            this.mType = iType;
            this.mOffset = Vector3.zero;
            this.mAmplitude = iAmplitude;
            this.mSineAngle = Vector3.zero;
            this.mSeconds = iSeconds;
            this.mRemainingSeconds = this.mSeconds;
            this.mIsFirst = true;
        }

        public bool IsFinish()
        {
            // An exact comparison works because Update floors the remaining time at zero.
            return (this.mRemainingSeconds == 0f);
        }

        public Vector3 GetOffset()
        {
            return this.mOffset;
        }

        public void Update()
        {
            DateTime nowTime = DateTime.Now;
            // Seconds since this shake's previous Update, or zero on the first call.
            float elapsedSeconds = mIsFirst ? (0f) : (float)((nowTime - this.mUpdateTime).TotalSeconds);

            switch(this.mType){
            case QuakeType.SINE:
                // Each update advances the phase by a random step between 0.2π and 0.6π, on each
                // axis independently. With an average step of 0.4π, one cycle takes about 2π /
                // 0.4π = 5 updates, with an uneven rhythm.
                this.mSineAngle.x += UnityEngine.Random.Range((Mathf.PI * 0.2f), (Mathf.PI * 0.6f));
                this.mSineAngle.y += UnityEngine.Random.Range((Mathf.PI * 0.2f), (Mathf.PI * 0.6f));
                this.mSineAngle.z += UnityEngine.Random.Range((Mathf.PI * 0.2f), (Mathf.PI * 0.6f));
                this.mOffset.x = this.mAmplitude.x * Mathf.Sin(this.mSineAngle.x);
                this.mOffset.y = this.mAmplitude.y * Mathf.Sin(this.mSineAngle.y);
                this.mOffset.z = this.mAmplitude.z * Mathf.Sin(this.mSineAngle.z);
                break;
            case QuakeType.RANDOM:
                // Uniform offset within ±amplitude on each axis, with no link between frames.
                this.mOffset.x = UnityEngine.Random.Range(-this.mAmplitude.x, this.mAmplitude.x);
                this.mOffset.y = UnityEngine.Random.Range(-this.mAmplitude.y, this.mAmplitude.y);
                this.mOffset.z = UnityEngine.Random.Range(-this.mAmplitude.z, this.mAmplitude.z);
                break;
            }

            // The decay uses the remaining time before this frame's decrement. Example: 1 s total
            // with 0.25 s left scales the offset to 25 %. A shake of no length moves nothing.
            this.mOffset *= (0f < this.mSeconds) ? (this.mRemainingSeconds / this.mSeconds) : 0f;
            // Floored at zero so that IsFinish can test for exact zero. A zero or negative
            // duration therefore ends after its first update.
            this.mRemainingSeconds = Mathf.Max(this.mRemainingSeconds - elapsedSeconds, 0f);
            this.mUpdateTime = nowTime;
            this.mIsFirst = false;
        }
    }

    [Serializable]
    private class QuakeList : System.Collections.Generic.List<QuakeParameter>
    {
    }
}
