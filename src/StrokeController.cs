/*
 * Tracks one finger dragging across floating meteors and builds an ordered chain that is checked
 * again, extended or stepped back every frame. The chain is handed to a new VanishController when
 * the touch ends. StartStroke claims a finger that began on a connectable meteor. Update then
 * raycasts along the screen path between frames and ends the stroke when the finger lifts, time
 * runs out or a cancel is flagged. Three or more pieces vanish; two vanish only when the first was
 * a black hole or UFO. RemoveAll and RemoveFinish cancel any stroke and build vanishers directly,
 * and the chain is drawn each frame through a StrokeLocus.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/*
 * メテオ同士を繋げるやつ
 */
public class StrokeController : MonoBehaviour
{
    /// <summary>
    /// Chain of joined meteors in touch order: First is the piece the stroke began on, and Last is
    /// the piece the reach for the next piece is measured from.
    /// </summary>
    [Serializable]
    private class MeteorList : LinkedList<MeteorController>
    {
    }

    /// <summary>
    /// Added to the last piece's radius to give the reach for the next piece; see
    /// CalculateSelectableDistance.
    /// </summary>
    public float															SelectableRadius				= 1.5f;				//選択出来る距離
    /// <summary>
    /// Once the summed frame time of a stroke reaches this, Update ends it exactly as if the finger
    /// had lifted, so a valid chain still vanishes.
    /// </summary>
    public float															SelectableSeconds				= 3.0f;				//選択出来る時間
    public float															SelectAreaBuffer				= 0.005f;			//選択エリアのバッファ
    /// <summary>
    /// Number of evenly spaced screen samples raycast each frame between the previous and current
    /// touch positions, so pieces crossed between two frames are still tested.
    /// </summary>
    public int																RaycastCount					= 15;				//レイキャストする数
    public Material															LocusMaterial					= null;				//軌跡のマテリアル
    /// <summary>
    /// Indexed by the integer value of the first piece's MeteorColor, so every color that can start
    /// a stroke must map to an index inside this array.
    /// </summary>
    public Color[]															LocusColors						= new Color[] { Color.red, Color.blue, Color.green, Color.yellow, Color.white };			//軌跡のカラー達
    public ScoreCalculator													CalculatorResource				= null;				//スコア計算機のリソース

    private bool															mIsEnabled						= true;				//有効か
    private bool															mIsCancel						= false;			//取り消すフラグ
    /// <summary>
    /// -1 while no stroke is running; StartStroke and Update both test for that value.
    /// </summary>
    private int																mFingerID						= -1;				//指定された指IDを取得
    private Vector2															mPreviousPosition				= Vector2.zero;		//一個前のポジション
    private float															mSelectableDistance				= 0.0f;				//選択可能距離
    /// <summary>
    /// Created by StartStroke, scaled to the reach, moved onto the last piece every frame and
    /// destroyed when the stroke ends.
    /// </summary>
    private Transform														mSelectableArea					= null;				//選択エリアの球が入る
    private float															mSelectedSeconds				= 0.0f;				//選択された秒数（選択中の秒数）
    /// <summary>
    /// Set from the first piece only; together with mIsUFO it lifts the color rule and caps the
    /// chain at two pieces in IsConnectable.
    /// </summary>
    private bool															mIsBlackHole					= false;			//黒い穴が含まれているか
    private bool															mIsUFO							= false;			//UFOが含まれているか
    private MeteorList														mMeteors						= new MeteorList();	//つないだメテオ達
    private StrokeLocus														mLocus							= null;				//軌跡用のスクリプト
    /// <summary>
    /// Black when the first piece has MeteorColor.NONE.
    /// </summary>
    private Color															mColor							= Color.white;		//選択されたメテオのカラー

    /*
     * 有効かのセット
     */
    public void SetEnabled(bool iIs)
    {
        // StartStroke refuses to begin while this is false; a stroke that is already running
        // carries on, since Update never reads it.
        mIsEnabled = iIs;
    }
    
    /*
     * 有効か
     */
    public bool IsEnabled()
    {
        return mIsEnabled;
    }

    //すべて消すときのモード
    private static int sRemoveAllMode = 0;

    /*
     * すべて消すやり方のセット
     */
    public static void SetRemoveAllMode(int iMode)
    {
        // Only 0 or 1 are kept. 0 means REMOVE_ALL and 1 means REMOVE_ALL_DB in RemoveAll.
        // Adding past the range saturates, it does not wrap.
        sRemoveAllMode = Mathf.Clamp(iMode, 0, 1);
    }

    /*
     * すべて消すやり方のゲット
     */
    public static int GetRemoveAllMode()
    {
        return sRemoveAllMode;
    }

    /*
     * すべて消すやり方の足し
     */
    public static void AddRemoveAllMode(int iAdd)
    {
        // Example: mode 1 plus 1 stays 1, and mode 1 plus -1 gives 0.
        SetRemoveAllMode(GetRemoveAllMode() + iAdd);
    }

    /*
     * すべて消す
     */
    public GameObject RemoveAll()
    {
        // Flags any running stroke, so the next Update releases its pieces rather than building a
        // second vanisher for them.
        CancelStroke();

        // Mode 0 picks REMOVE_ALL, and the only other kept value, 1, picks REMOVE_ALL_DB.
        VanishType aType                = (sRemoveAllMode == 0) ? VanishType.REMOVE_ALL : VanishType.REMOVE_ALL_DB;
        MeteorManager aMeteorManager    = ST_Singleton<PuzzleManager>.GetInstance().GetMeteorManager();
        

        GameObject aVanishController = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
        // Every meteor the manager reports is handed over, not only the selected chain.
        aVanishController.AddComponent<VanishController>().SetUp(CalculatorResource, aType, aMeteorManager.GetMeteors());
		ST_Singleton<TutorialManager>.GetInstance().Feedback();
        return aVanishController;
    }

    /*
     * ストローク終了（チェック）のほう！
     */
    public GameObject RemoveFinish(MeteorController iMeteor)
    {
        if (iMeteor == null) 
        {
            return null;
        }

        //すでに消えているやつ（黒い穴で一緒くたに消すと、多重指定することになる）
        if (iMeteor.IsVanish())
        {
            return null;
        }

        // The cancel comes after the null and vanish checks, so a rejected call leaves a running
        // stroke untouched.
        CancelStroke();

        MeteorController[] aMeteors = null;

        VanishType aType = VanishType.NORMAL;

        //黒い穴の場合
        if (iMeteor.Type == MeteorType.BLACK_HOLE)
        {
            aType                   = VanishType.BLACK_HOLE;
            MeteorManager aManager  = ST_Singleton<MeteorManager>.GetInstance();



            MeteorController aBestMeteor = null;
            Vector3 aCenterPos      = iMeteor.transform.position;
            // aBestDist2 is only read once aBestMeteor is set, so its starting value of zero never
            // takes part in a comparison.
            float aBestDist2        = 0f;
            //もっとも近い、黒い穴以外のメテオを探す
            foreach (MeteorController aMeteor in aManager.GetMeteors())
                {
                    // The black hole itself is skipped here by its own type, so it cannot pair
                    // with itself; hard, diamond and UFO pieces are passed over as well.
                    if (aMeteor.Type == MeteorType.BLACK_HOLE)
                    {
                        continue;
                    }
                    if (aMeteor.Type == MeteorType.HARD)
                    {
                        continue;
                    }
                    if (aMeteor.Type == MeteorType.DIAMOND)
                    {
                        continue;
                    }
                    if (aMeteor.Type == MeteorType.UFO_REQUEST)
                    {
                        continue;
                    }

                    // Squared distances order the same way as distances and need no square root;
                    // because of >=, a tie keeps the piece that came first in the manager's order.
                    float aDist2 = (aMeteor.transform.position - aCenterPos).sqrMagnitude;
                    if (aBestMeteor != null)
                    {
                        if (aDist2 >= aBestDist2) continue;
                    }
                    aBestMeteor = aMeteor;
                    aBestDist2 = aDist2;

                }

            //黒い穴同士で消すこともできる
            //黒い穴以外の単体が無い場合
            if (aBestMeteor == null) 
            {
                //一番近いメテオを選出
                foreach (MeteorController aMeteor in aManager.GetMeteors())
                {
                    // Any other piece, another black hole included.
                    if (aMeteor == iMeteor)
                    {
                    }
                    else
                    { 
                        // In this fallback the type is not checked at all, so hard, diamond and
                        // UFO pieces can be the partner as well.
                        float aDist2 = (aMeteor.transform.position - aCenterPos).sqrMagnitude;
                        if (aBestMeteor != null)
                        {
                            if (aDist2 >= aBestDist2) continue;
                        }
                        aBestMeteor = aMeteor;
                        aBestDist2 = aDist2;
                    }

                }
                
            }
            // With no other piece on the field, the black hole vanishes alone.
            if (aBestMeteor != null)
            {
                aMeteors = new MeteorController[] { iMeteor, aBestMeteor };
            }
            else
            {
                aMeteors = new MeteorController[] { iMeteor };
            }
        }

        //UFOの場合
        else if(iMeteor.Type == MeteorType.UFO_REQUEST)
        {
            aType = VanishType.UFO_REQUEST;

            // Same nearest search as the black hole's first pass, but with no fallback: a UFO with
            // no ordinary piece on the field vanishes alone.
            MeteorController aBestMeteor = null;
            Vector3 aCenterPos = iMeteor.transform.position;
            float aBestDist2 = 0f;
            //もっとも近い、UFO以外のメテオを探す
            foreach (MeteorController aMeteor in ST_Singleton<MeteorManager>.GetInstance().GetMeteors())
                {
                        if (aMeteor.Type == MeteorType.BLACK_HOLE)
                        {
                            continue;
                        }
                        if(aMeteor.Type == MeteorType.HARD)
                        {
                            continue;
                        }
                        if (aMeteor.Type == MeteorType.DIAMOND)
                        {
                            continue;
                        }
                        if (aMeteor.Type == MeteorType.UFO_REQUEST)
                        {
                            continue;
                        }

                        float aDist2 = (aMeteor.transform.position - aCenterPos).sqrMagnitude;
                        if (aBestMeteor != null)
                        {
                            if (aDist2 >= aBestDist2) continue;
                        }
                        aBestMeteor = aMeteor;
                        aBestDist2 = aDist2;
              
                }

            if (aBestMeteor != null)
            {
                aMeteors = new MeteorController[] { iMeteor, aBestMeteor };
            }
            else
            {
                aMeteors = new MeteorController[] { iMeteor };
            }
        }
        //その他
        else
        {
            // Any other type vanishes alone with VanishType.NORMAL.
            aMeteors = new MeteorController[] { iMeteor };
        }

        // Callers get null only from the two early exits; otherwise they get this object carrying
        // the VanishController.
        GameObject aVanishController = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
        aVanishController.AddComponent<VanishController>().SetUp(CalculatorResource, aType, aMeteors);

        return aVanishController;
    }


    /*
     * 接続開始
     */
    public bool StartStroke()
    {
        // Only one stroke at a time. A second finger is ignored until the first one ends. None
        // starts while strokes are switched off (SetEnabled; the puzzle tutorial does).
        if (mFingerID >= 0 || !mIsEnabled)
        {
            return false;
        }

        // Only the first touch that began this frame on a connectable meteor is taken; the break
        // below ignores later touches in the same frame.
        ST_InputManager aInput = ST_Singleton<ST_InputManager>.GetInstance();
        ST_InputManager.Touch aTouch = new ST_InputManager.Touch();
        for (int i = 0; i < aInput.GetTouchCount(); ++i)
        {
            if (aInput.GetTouch(ref aTouch, i) == false)
            {
                continue;
            }
            if (aTouch.Phase != TouchPhase.Began)
            {
                continue;
            }

            //メテオを取得
            MeteorController aMeteor = GetMeteor(aTouch.Position);
            if (aMeteor == null)
            {
                continue;
            }

            // With iFrom null and an empty chain only the basic checks apply: the piece exists, is
            // active, is neither hard nor diamond, and is floating.
            if (IsConnectable(null, aMeteor) == false)
            {
                continue;
            }

            mFingerID                   = aTouch.FingerID;
            mPreviousPosition           = aTouch.Position;

            if (aMeteor != null)
            {
                aMeteor.SetSelected(true);
                mMeteors.AddLast(aMeteor);
            }

            // The selectable-area effect is loaded per color by appending the MeteorColor's name
            // to the path, then instantiated.
            Transform aSelectAreaResource = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/SelectableArea_" + aMeteor.Color);
            mSelectableArea             = ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<Transform>(aSelectAreaResource);
            mSelectableArea.gameObject.SetActive(aMeteor != null);
            aSelectAreaResource = null;
            
            // Must come after the instantiation, because it writes the area's scale.
            CalculateSelectableDistance(aMeteor);
            // Both flags come from this first piece alone and stay fixed for the whole stroke.
            mIsBlackHole        = (aMeteor.Type == MeteorType.BLACK_HOLE);
            mIsUFO              = (aMeteor.Type == MeteorType.UFO_REQUEST);
            mColor              = Color.black;
            if (aMeteor != null && aMeteor.Color != MeteorColor.NONE)
            {
                mColor          = LocusColors[(int)aMeteor.Color];
            }
            break;
        }

        // Reset even when no touch was claimed, so the timer is at zero whenever a stroke starts.
        mSelectedSeconds = 0.0f;

        // True only if a finger was claimed by this call.
        return mFingerID >= 0;
    }

    /*
     * ストロークキャンセル
     */
    public void CancelStroke()
    {
        // Acted on by the next Update, which releases the chain without vanishing; with no stroke
        // running the flag stays false, so nothing is left pending.
        mIsCancel = (mFingerID >= 0);
    }

    /// <summary>
    /// Replaces only the first node holding iFrom and keeps its place in the chain; does nothing if
    /// iFrom is absent. Reach and flags are not recomputed.
    /// </summary>
    public void SwapMeteor(MeteorController iFrom, MeteorController iTo)
    {
        for(LinkedListNode<MeteorController> node = mMeteors.First; node != null; node = node.Next)
        {
            if(node.Value == iFrom)
            {
                node.Value = iTo;
                break;
            }
        }
    }

    /*
     * 目印となるメテオを探す
     */
    private MeteorController GetMeteor(Vector2 iScreenPoint)
    {
        // A missing camera gives null, which StartStroke and Update treat like a miss.
        CameraController aCameraController = ST_Singleton<CameraController>.GetInstance();
        if (aCameraController == null)
        {
            return null;
        }
        Camera aCamera = aCameraController.GetCamera();
        if (aCamera == null)
        {
            return null;
        }

        MeteorController aMeteor = null;

        Ray aRay = aCamera.ScreenPointToRay(iScreenPoint);
        // Only the nearest hit is examined, so a nearer planet collider hides any meteor behind it
        // along the ray.
        LayerMask aLayerMask = ST_Unity.GetLayerMask(Layer.PLANET, Layer.METEOR);
        RaycastHit aHit;
        if (Physics.Raycast(aRay, out aHit, Mathf.Infinity, aLayerMask))
        {
            Rigidbody aHitRigidbody = aHit.rigidbody;
            if (aHitRigidbody != null)
            {
                // The component is looked up on the hit rigidbody, so a collider without an
                // attached rigidbody gives null.
                aMeteor = aHitRigidbody.GetComponent<MeteorController>();
            }
        }

        return aMeteor;
    }

    /*
     * リストの中から同じMeteorのいち（インデックス）を探す
     */
    private int SearchMeteor(MeteorController iMeteor)
    {
        // Returns the zero-based index, or Count when the piece is absent; for the chain A,B,C, B
        // gives 1 and D gives 3.
        int aPos = 0;
        foreach (MeteorController aMeteor in mMeteors)
        {
            if (aMeteor == iMeteor)
            {
                break;
            }
            ++aPos;
        }
        return aPos;
    }

    /*
     * 一個戻り
     */
    private bool BackConnect(int iIndex)
    {
        bool aRet = false;
        // Trims until iIndex is the last index: with Count 3 and iIndex 1, one piece is removed
        // and deselected.
        while (mMeteors.Count > iIndex + 1)
        {
            mMeteors.Last.Value.SetSelected(false);
            mMeteors.RemoveLast();
            aRet = true;
        }
        return aRet;
    }

    /*
     * 接続できるか
     * iFrom：すでにつないでいるメテオからTO
     * iTo：つなぎたいメテオ
     */
    private bool IsConnectable(MeteorController iFrom, MeteorController iTo)
    {
        //エラーチェック
        if (IsConnectable(iFrom, iTo, mMeteors.Count) == false)
        {
            return false;
        }

        // The reach check applies only when extending the chain. It compares squared lengths, so a
        // reach of 2.0 allows a centre gap of at most 2.0 (4.0 squared).
        if (iFrom != null)
        {
            //ターゲット範囲内にいるか
            float aDist2 = (iTo.transform.position - iFrom.transform.position).sqrMagnitude;
            if (aDist2 > mSelectableDistance * mSelectableDistance)
            {
                return false;
            }
        }

        return true;
    }

    //エラーチェック
    //基本的なもの？
    private bool IsConnectable(MeteorController iFrom, MeteorController iTo, int iCount) {
        // iCount is the number of pieces before iTo: the chain size when adding, or the piece's
        // index during Update's re-check.
        if (iTo == null)
        {
            return false;
        }

        if (iTo.gameObject.activeSelf == false)
        {
            return false;
        }

        //固いメテオは繋げられない！
        if (iTo.Type == MeteorType.HARD)
        {
            return false;
        }

        //ダイヤも繋げられない！（メチャ硬いので）
        if (iTo.Type == MeteorType.DIAMOND)
        {
            return false;
        }

        //固定されたメテオは繋げられない！
        if (iTo.IsFloating() == false)
        {
            return false;
        }

        // Black hole and UFO strokes skip the color check but refuse a third piece; at iCount 2
        // the pair is already complete.
        if (iFrom != null)
        {
            //黒い穴や、UFOには例外ルールがある
            if (mIsBlackHole || mIsUFO)
            {
                //黒い穴やUFOはつないだメテオリストのなかに一個だけしか含まれない
                if (iCount >= 2) {
                    return false;
                }

                //UFOは、黒い穴に選択されてはいけない！
                if (iTo.Type == MeteorType.UFO_REQUEST)
                {
                    return false;
                }

                //UFOで選択されている場合、黒い穴を探さない！
                if (iFrom.Type == MeteorType.UFO_REQUEST && iTo.Type == MeteorType.BLACK_HOLE)
                {
                    return false;
                }
        }
            //色がちがう場合は、選択できない（ただし、一番目のメテオは、最初のメテオはnullなので指定されません）
            else if (iFrom.Color != iTo.Color) { 

                        return false;
            }
        }

        return true;
    }

    /*
     * 選択出来る距離を計算
     */
    private void CalculateSelectableDistance(MeteorController iMeteor)
    {
        // Example: SelectableRadius 1.5 and a piece radius of 0.5 give a reach of 2.0 and an area
        // scale of (2.0 + 0.005) * 2 = 4.01 on every axis. mSelectableArea must already exist.
        mSelectableDistance = SelectableRadius + (iMeteor != null ? iMeteor.GetRadius() : 0.0f);
        mSelectableArea.localScale = Vector3.one * ((mSelectableDistance + SelectAreaBuffer) * 2.0f);
    }

    private void Awake()
    {
        // Repeats the field initializers, so a fresh component starts with no finger, no chain and
        // no area.
        mIsEnabled              = true;
        mIsCancel               = false;
        mFingerID               = -1;
        mPreviousPosition       = Vector2.zero;
        mSelectableDistance     = 0;
        mSelectableArea         = null;
        mSelectedSeconds        = 0;
        mIsBlackHole            = false;
        mIsUFO = false;
        mMeteors                = new MeteorList();

        // The trail lives on its own created object; SetMaterial relies on StrokeLocus.Awake
        // having already added its MeshRenderer.
        mLocus                  = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("StrokeLocus").AddComponent<StrokeLocus>();
        mColor                  = Color.white;
        mLocus.CircleDivide     = 8;
        mLocus.CircleRadius     = 0.2f;
        mLocus.SetMaterial(LocusMaterial);
    }

    private void Update()
    {
        PuzzleManager aPuzzleManager            = ST_Singleton<PuzzleManager>.GetInstance();
        ST_InputManager aInput                  = ST_Singleton<ST_InputManager>.GetInstance();
        ST_InputManager.Touch aTouch            = ST_InputManager.Touch.DEFAULT;

        // Leaving play flags a cancel, so a running stroke is released without vanishing on this
        // frame.
        if (aPuzzleManager.IsPlaying() == false)
        {
            mIsCancel = true;
        }

        if (mIsCancel == false)
        {
            // The whole chain is checked again each frame, since a joined piece can later fail a
            // check, for example by going inactive or no longer floating. Each piece is tested
            // against its predecessor, with its index as the count. The flags are cleared for the
            // first piece and restored from the backup after it.
            bool aBackup = mIsBlackHole;
            bool aBackupUFO = mIsUFO;
            MeteorController aBackupMeteor = null;
            int aBackupCount = 0;

            mIsBlackHole = false;
            mIsUFO = false;
            foreach (MeteorController aMeteor in mMeteors)
            {
                if (IsConnectable(aBackupMeteor, aMeteor, aBackupCount) == false)
                {
                    ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
                    // The break notice is spawned even when the finger can no longer be found; it
                    // is only moved to the touch point when it can.
                    Transform aFrame = aUIManager.Create<Transform>("UI_Production_BreakChain");
                    if (aInput.GetTouchFromFingerID(ref aTouch, mFingerID))
                    {
                        Vector3 aPos = aUIManager.GetCamera().ScreenToWorldPoint(aTouch.Position);
                        aPos.z = 0.0f;
                        aFrame.position = aPos;    //ここの処理をUIManagerに行わせていい場所（UIレイ）
                    }
                    mIsCancel       = true;
                    break;
                }
                mIsBlackHole = aBackup;
                mIsUFO = aBackupUFO;
                aBackupMeteor = aMeteor;
                ++aBackupCount;
            }
        }

        bool aIsSelecting = false;
        // Selection goes on only while there is no cancel, the finger is still tracked and not
        // Ended, and the summed time is below SelectableSeconds. If any of these fails, the stroke
        // goes to the ending branch below.
        if (mIsCancel == false && aInput.GetTouchFromFingerID(ref aTouch, mFingerID))
        {
            aIsSelecting = (aTouch.Phase != TouchPhase.Ended && mSelectedSeconds < SelectableSeconds);
        }

        //指定時間の表示（本来は本家から）
        Menu_Puzzle aPuzzleMenu = aPuzzleManager.GetPuzzleMenu();
        if (aPuzzleMenu != null)
        {
			aPuzzleMenu.SetStrokeTime(aIsSelecting);
            if (aIsSelecting)
            {
                aPuzzleMenu.UpdateStrokeTime(mSelectedSeconds, SelectableSeconds);
            }
        }

        // No stroke: drop any stale cancel flag and return before the trail is touched.
        if (mFingerID < 0)
        {
            mIsCancel = false;
            return;
        }
        else if (aIsSelecting)
        {
            //途中がある場合の処理（ロジック）
            for (int i = 0; i < RaycastCount; ++i)
            {
                // Samples run from 1/RaycastCount of the way to the full current position. With
                // 15, the first is 1/15 along and the last is the touch point itself; the previous
                // position was already tested last frame.
                Vector2 aRayVector = Vector2.Lerp(mPreviousPosition, aTouch.Position, (float)(i + 1) / (float)RaycastCount);
                MeteorController aTarget = GetMeteor(aRayVector);
                if (aTarget != null)
                {
                    //１、今の指定値をもとに、探索する
                    int aPos = SearchMeteor(aTarget);

                    // SearchMeteor returns Count for a new piece. Hitting the second-to-last piece
                    // steps back one, and hitting any other piece already in the chain does
                    // nothing, so a piece never appears twice.
                    if (aPos < mMeteors.Count)
                    {
                        //２、そのうえで探索結果が指定データの中にあるか？
                        if (aPos == mMeteors.Count - 2)
                        {
                            //３、戻る
                            BackConnect(aPos);
                            // The reach is measured from the piece that is last again.
                            CalculateSelectableDistance(mMeteors.Last.Value);
                        }
                    }
                    else
                    {
                        //ターゲットにメテオが入ったかどうか
                        if (IsConnectable(mMeteors.Last.Value, aTarget))
                        {
                            // Target Meteor!
                            aTarget.SetSelected(true);
                            // Reach is recomputed from the new last piece, so later samples in
                            // this same loop measure from it.
                            CalculateSelectableDistance(aTarget);
                            mMeteors.AddLast(aTarget);

                            // Sound
                            ST_Singleton<ST_SoundManager>.GetInstance().PlaySE<SE>(SE.CHAIN);

                            //数が増えた！
                            ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
                            // Camera.main is used here, while GetMeteor uses the CameraController
                            // camera.
                            Vector3 aSwipePoint = Camera.main.WorldToScreenPoint(aTarget.transform.position);

                            // Counter art: 10 or more pieces uses _002, 3 to 9 uses _001, and 1 or
                            // 2 uses _000; the third piece joined shows 3 with _001.
                            int aCount = mMeteors.Count;
                            string aFrameName = null;
                            if (aCount >= 10)
                            {
                                aFrameName = "UI_Production_ChainCount_002";
                            }
                            else if (aCount >= 3)
                            {
                                aFrameName = "UI_Production_ChainCount_001";
                            }
                            else
                            {
                                aFrameName = "UI_Production_ChainCount_000";
                            }

                            Transform aFrame = aUIManager.Create<Transform>(aFrameName);
                            aFrame.localPosition = aUIManager.ConvertPositionByAspect(aSwipePoint);

                            aFrame.GetComponentInChildren<STEZ_String>().SetString(aCount.ToString());

                        }
                    }
                }
            }
            // Stored so the next frame's samples start where this frame's ended; the timer only
            // grows while selecting.
            mPreviousPosition = aTouch.Position;
            mSelectedSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();

            mSelectableArea.gameObject.SetActive(mMeteors.Count > 0);
            if (mMeteors.Count > 0)
            {
                MeteorController aTarget = mMeteors.Last.Value;
                if (aTarget != null)
                {
                    Transform aTargetTransform = aTarget.transform;
                    mSelectableArea.position = aTargetTransform.position;
                }
            }
        }
        else
        {
            //最後の処理
            mFingerID = -1;
            // Three or more pieces vanish as NORMAL whatever the flags. Exactly two vanish only in
            // a black-hole or UFO stroke, and anything else becomes a cancel.
            if (mIsCancel == false)
            {
                //消える処理
                if (mMeteors.Count >= 3)
                {
                    GameObject aVanishController = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
                    // Vanishing pieces are left selected here; only a cancel deselects them below.
                    aVanishController.AddComponent<VanishController>().SetUp(CalculatorResource, VanishType.NORMAL, mMeteors);
                    ST_Singleton<TutorialManager>.GetInstance().Feedback();
                }
                else if (mMeteors.Count >= 2)
                {
                    if (mIsBlackHole)
                    {
                        GameObject aVanishController = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
                        aVanishController.AddComponent<VanishController>().SetUp(CalculatorResource, VanishType.BLACK_HOLE, mMeteors);
                        ST_Singleton<TutorialManager>.GetInstance().Feedback();
                    }
                    else if (mIsUFO)
                    {
                        GameObject aVanishController = ST_Singleton<ST_SceneManager>.GetInstance().CreateGameObject("Vanisher");
                        aVanishController.AddComponent<VanishController>().SetUp(CalculatorResource, VanishType.UFO_REQUEST, mMeteors);
                        ST_Singleton<TutorialManager>.GetInstance().Feedback();

                    }
                    else
                    {
                        mIsCancel = true;
                    }
                }
                else
                {
                    mIsCancel = true;
                }
            }
            if (mIsCancel)
            {
                foreach (MeteorController aMeteor in mMeteors)
                {
                    aMeteor.SetSelected(false);
                }
            }
            mMeteors.Clear();

            // With the chain cleared and the area destroyed, the trail code below receives no
            // points and hides the tube.
            ST_Unity.DestroyGameObject(ref mSelectableArea);
            mIsBlackHole    = false;
            mIsUFO          = false;
            mIsCancel       = false;
        }

        //軌跡
        Vector3[] aLocusPoints = new Vector3[mMeteors.Count];
        // Reached on every stroke frame including the ending one, passing the chain's world
        // positions in order. An empty or one-piece chain draws nothing.
        int aLocusCounter = 0;
        foreach (MeteorController aMeteor in mMeteors)
        {
            aLocusPoints[aLocusCounter++] = aMeteor.transform.position;
        }
        mLocus.SetColor(mColor);
        mLocus.SetPoints(aLocusPoints);
    }
}
