/*
 * Makes a normal meteor change color. An effect marks the meteor, and after every five seconds of
 * game time, once the meteor is floating, a coroutine swaps it for a new normal meteor of the next
 * color and moves this component onto the replacement. The component removes itself when play
 * stops, or when its meteor vanishes or is no longer of the normal type.
 */
using UnityEngine;
using System.Collections;

public class ChameleonController : MonoBehaviour {
    private const float CHANGE_SECONDS = 5f;

    private MeteorController mMeteor;
    private Transform mEffect;
    private Transform mColorChange;
    private float mSeconds;

    public void SetUp(MeteorController iMeteor)
    {
        this.mMeteor = iMeteor;

        {
            // Replaces any existing marker effect, so calling SetUp again for the swapped meteor
            // leaves only one marker.
            ST_Unity.DestroyGameObject(ref this.mEffect);
            Transform prefab = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/Chameleon");
            this.mEffect = ST_Unity.Instantiate(prefab, this.mMeteor.transform);
            prefab = null;
        }
    }

    private void Awake()
    {
        this.mMeteor = null;
        this.mEffect = null;
        this.mColorChange = null;
        this.mSeconds = 0f;
    }

    private void OnDestroy()
    {
        ST_Unity.DestroyGameObject(ref this.mEffect);
        ST_Unity.DestroyGameObject(ref this.mColorChange);
    }

    private void Update()
    {
        PuzzleManager puzzle = ST_Singleton<PuzzleManager>.GetInstance();

        if(!puzzle.IsPlaying() || this.mMeteor == null || this.mMeteor.IsVanish() || (this.mMeteor.Type != MeteorType.NORMAL)){
            {
                ST_Unity.DestroyGameObject(ref this.mColorChange);
                UnityEngine.Object.Destroy(this);
            }
            return;
        }

        // The timer keeps running while the meteor is not floating, so an overdue change fires on
        // the first floating frame. No new change starts while mColorChange still refers to a live
        // object.
        if((CHANGE_SECONDS <= this.mSeconds) && (this.mColorChange == null) && this.mMeteor.IsFloating()){
            this.StartCoroutine(this.ColorChangeProcess());
            this.mSeconds = 0f;
        }else{
            this.mSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
        }
    }

    private IEnumerator ColorChangeProcess()
    {
        ST_Unity.DestroyGameObject(ref this.mEffect);
        {
            Transform prefab = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/ColorChange");
            this.mColorChange = ST_Unity.Instantiate(prefab, this.mMeteor.transform);
            prefab = null;
        }
        // Lets the effect play on the old meteor for 0.2 s before the swap.
        yield return new WaitForSeconds(1f / 5f);

        if(this.mColorChange != null){
            // Moved under the scene root so the effect outlives the old meteor when it vanishes.
            this.mColorChange.parent = ST_Singleton<ST_SceneManager>.GetInstance().GetSceneRoot();
        }

        // Colors cycle and wrap. With three colors, color 2 becomes (2 + 1) % 3 = 0.
        MeteorColor color = (MeteorColor)(((int)this.mMeteor.Color + 1) % ST_Singleton<PuzzleManager>.GetInstance().GetColorCount());
        MeteorController meteor = ST_Singleton<MeteorManager>.GetInstance().CreateMeteor(MeteorType.NORMAL, color, false);
        this.mMeteor.VanishAndSwap(null, meteor, false);
        this.SetUp(meteor);
        meteor = null;

        ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.CHANGE_CHAMELEON);
    }
}
