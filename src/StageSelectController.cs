/*
 * Drives the stage-select view: a scroll value scrubs a frozen camera animation, a child "Binder"
 * transform under the animated camera carries angle and zoom for the shared camera controller, and
 * star panels and planets are shown or hidden each frame by depth-based LOD. Initialize caches the
 * animation state and allocates the UFO slots; SetUp must follow before the other calls, and
 * Terminate releases the binder and UFOs and restores the default clip planes. Planets are found
 * under Planets by child name and keyed by stage ID. SetSelectedStage puts up to three UFOs around
 * the chosen planet, each showing a different friend who is on that stage.
 */
using UnityEngine;

using System.Collections.Generic;

public class StageSelectController : ST_Singleton<StageSelectController>
{
	private const string CAMERA_ANIMATION_NAME = "Select_CameraAnimation";

	/// <summary>
	/// Animation time range that SetScroll maps a full scroll span onto.
	/// </summary>
	private const float SPAN_SECONDS = 0.16666667f;

	/// <summary>
	/// Range given to the single-level LOD built for a star panel that has none of its own.
	/// </summary>
	private const float STAR_PANEL_DISTANCE = 3000f;

	private const int STAGE_UFO_MAX = 3;

	public Transform CameraTransform;

	public Transform CompleteTransform;

	public Transform StarPanels;

	public Transform Planets;

	/// <summary>
	/// Paired by index with LODRanges when planet LODs are built, so LODRanges needs at least as
	/// many entries, in ascending order as UpdateLODs expects.
	/// </summary>
	public string[] LODNames;

	public float[] LODRanges;

	private Animation mCameraAnimation;

	private AnimationState mCameraState;

	private Transform mBinder;

	private Vector3 mBasePosition;

	private Quaternion mBaseRotation;

	private LOD[] mPanelLODs;

	private bool mIsRenderPlanet;

	/// <summary>
	/// Built lazily by GetPlanetMap and keyed by the stage ID parsed from each planet's name.
	/// </summary>
	private Dictionary<int, Transform> mPlanetMap;

	private LOD[] mPlanetLODs;

	private Vector3 mCameraPosition;

	private Vector3 mCameraForward;

	private SocialUser[] mFriends;

	private StageUFO[] mUFOs;

	private int mSelectedStageID;

	public void SetUp(SocialUser[] iFriends)
	{
		mFriends = iFriends;
		// Plays the clip, then freezes it at time 0 with speed 0 and samples it so the pose
		// applies at once; from then on only SetScroll moves the time.
		mCameraAnimation.Play(CAMERA_ANIMATION_NAME);
		mCameraState.time = 0f;
		mCameraState.speed = 0f;
		mCameraAnimation.Sample();
		CameraController cameraController = ST_Singleton<CameraController>.GetInstance();
		mBasePosition = new Vector3(0f, 0f, 15f);
		mBaseRotation = Quaternion.Euler(0f, 180f, 0f);
		// SetAngle rotates this child locally, so its tilt stacks on top of the animated
		// CameraTransform pose, and the camera controller is bound to it with the base offset.
		mBinder = new GameObject("Binder").transform;
		mBinder.parent = CameraTransform;
		mBinder.localPosition = Vector3.zero;
		mBinder.localRotation = Quaternion.identity;
		mBinder.localScale = Vector3.one;
		cameraController.Bind(mBinder, mBasePosition, mBaseRotation);
		cameraController.SetNear(0.1f);
		cameraController.SetFar(40000f);
		// One LOD per star panel; a panel without one gets a single level whose group is the whole
		// panel.
		mPanelLODs = new LOD[StarPanels.childCount];
		int index = 0;
		foreach (Transform starPanel in StarPanels)
		{
			LOD panelLOD = starPanel.GetComponent<LOD>();
			if (panelLOD == null)
			{
				panelLOD = starPanel.gameObject.AddComponent<LOD>();
				panelLOD.Levels = new LOD.Level[1];
				panelLOD.Levels[0] = new LOD.Level();
				panelLOD.Levels[0].Range = STAR_PANEL_DISTANCE;
				panelLOD.Levels[0].Group = starPanel.gameObject;
			}
			mPanelLODs[index] = panelLOD;
			index++;
		}
		mPlanetMap = GetPlanetMap();
		// Filled in stage-list order, only for stages whose ID has a planet.
		mPlanetLODs = new LOD[mPlanetMap.Count];
		index = 0;
		foreach (Stage stage in ST_Singleton<Stages>.GetInstance().GetStages())
		{
			if (!mPlanetMap.ContainsKey(stage.ID))
			{
				continue;
			}
			Stage.Level[] levels = stage.Levels;
			// Counts only the run of cleared levels from the start and stops at the first
			// uncleared one; clear flags true, true, false, true give 2.
			int clearedCount = 0;
			while (clearedCount < levels.Length && levels[clearedCount].IsClear())
			{
				clearedCount++;
			}
			Transform planet = mPlanetMap[stage.ID];
			planet.GetComponentInChildren<Animator>().SetInteger("Level", clearedCount);
			LOD planetLOD = planet.GetComponent<LOD>();
			if (planetLOD == null)
			{
				planetLOD = planet.gameObject.AddComponent<LOD>();
				// Each level's group is the first direct child whose name matches LODNames[j]; if
				// no child matches, Group stays null.
				planetLOD.Levels = new LOD.Level[LODNames.Length];
				for (int j = 0; j < LODNames.Length; j++)
				{
					LOD.Level level = new LOD.Level();
					level.Range = LODRanges[j];
					foreach (Transform child in planet)
					{
						if (child.name == LODNames[j])
						{
							level.Group = child.gameObject;
							break;
						}
					}
					planetLOD.Levels[j] = level;
				}
			}
			mPlanetLODs[index] = planetLOD;
			index++;
		}
	}

	public void SetRenderPlanet(bool iIs)
	{
		mIsRenderPlanet = iIs;
	}

	/// <summary>
	/// True only while the complete animation is playing and its clip time has not reached the clip
	/// length.
	/// </summary>
	public bool IsCompleteAnimation()
	{
		Animation completeAnimation = CompleteTransform.GetComponent<Animation>();
		if (!completeAnimation.isPlaying)
		{
			return false;
		}
		AnimationState animationState = completeAnimation[completeAnimation.clip.name];
		return animationState.time < animationState.length;
	}

	/// <summary>
	/// true plays the complete animation and binds the camera to CompleteTransform; false stops it
	/// and binds back to the binder; iTime is passed to Bind in both cases.
	/// </summary>
	public void SetCompleteCamera(bool iIs, float iTime)
	{
		CameraController cameraController = ST_Singleton<CameraController>.GetInstance();
		Animation completeAnimation = CompleteTransform.GetComponent<Animation>();
		if (iIs)
		{
			completeAnimation.Play();
			completeAnimation.Sample();
			cameraController.Bind(CompleteTransform, mBasePosition, mBaseRotation, iTime);
		}
		else
		{
			completeAnimation.Stop();
			cameraController.Bind(mBinder, mBasePosition, mBaseRotation, iTime);
		}
	}

	public void Terminate()
	{
		CameraController cameraController = ST_Singleton<CameraController>.GetInstance();
		cameraController.Unbind();
		cameraController.SetNearDefault();
		cameraController.SetFarDefault();
		ST_Unity.DestroyGameObject(ref mBinder);
		// Destroys each UFO slot but keeps the array for reuse; clearing mSelectedStageID lets the
		// next SetSelectedStage run even for the same ID.
		for (int i = 0; i < mUFOs.Length; i++)
		{
			ST_Unity.DestroyGameObject(ref mUFOs[i]);
		}
		mSelectedStageID = 0;
	}

	public void SetSelectedStage(int iStageID)
	{
		// Selecting the same stage again is ignored, so its UFOs are not reshuffled.
		if (mSelectedStageID == iStageID)
		{
			return;
		}
		mSelectedStageID = iStageID;
		List<SocialUser> stageFriends = new List<SocialUser>();
		if (mFriends != null)
		{
			foreach (SocialUser socialUser in mFriends)
			{
				if (socialUser.StageID == iStageID)
				{
					stageFriends.Add(socialUser);
				}
			}
		}
		// The indexer throws if iStageID has no planet, so the caller must pass a stage that has
		// one.
		Transform planet = GetPlanetMap()[iStageID];
		StageUFO ufoResource = ST_Singleton<ST_Resources>.GetInstance().Get<StageUFO>("Objects/StageUFO");
		// Each slot takes a random friend, who is then removed so none repeats, and reuses the
		// existing UFO or instantiates one; slots beyond the friend count are destroyed, e.g. two
		// friends fill slots 0 and 1 and clear slot 2.
		for (int j = 0; j < STAGE_UFO_MAX; j++)
		{
			if (stageFriends.Count > 0)
			{
				SocialUser pickedFriend = stageFriends[Random.Range(0, stageFriends.Count)];
				StageUFO stageUFO = mUFOs[j];
				if (stageUFO == null)
				{
					stageUFO = ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<StageUFO>(ufoResource);
				}
				stageUFO.SetUp(iStageID, planet, j);
				stageUFO.SetUser(pickedFriend.FacebookID);
				mUFOs[j] = stageUFO;
				stageFriends.Remove(pickedFriend);
			}
			else
			{
				ST_Unity.DestroyGameObject(ref mUFOs[j]);
			}
		}
	}

	public void SetScroll(float iSpan, float iScroll)
	{
		// Maps scroll linearly onto animation time, reversed: scroll equal to span gives 0 and
		// scroll 0 gives SPAN_SECONDS, so span 10 with scroll 5 gives half of SPAN_SECONDS; iSpan
		// must be nonzero.
		mCameraState.time = (iSpan - iScroll) / iSpan * SPAN_SECONDS;
	}

	public void SetAngle(float iAngle)
	{
		// Sets the binder's rotation outright each call rather than adding to it.
		mBinder.localRotation = Quaternion.AngleAxis(iAngle, Vector3.left);
	}

	public void SetZoom(float iZoom)
	{
		// Adds the zoom to the base distance and rebinds; zoom 5 gives z 20.
		Vector3 position = mBasePosition;
		position.z += iZoom;
		CameraController cameraController = ST_Singleton<CameraController>.GetInstance();
		cameraController.Bind(mBinder, position, mBaseRotation);
	}

	public Transform GetPlanet(int iID)
	{
		Dictionary<int, Transform> planetMap = GetPlanetMap();
		return (!planetMap.ContainsKey(iID)) ? null : planetMap[iID];
	}

	protected override void Initialize()
	{
		mCameraAnimation = CameraTransform.GetComponent<Animation>();
		mCameraState = mCameraAnimation[CAMERA_ANIMATION_NAME];
		mBinder = null;
		mBasePosition = Vector3.zero;
		mPanelLODs = null;
		mIsRenderPlanet = true;
		mPlanetMap = null;
		mPlanetLODs = null;
		mCameraPosition = Vector3.zero;
		mCameraForward = Vector3.forward;
		mFriends = null;
		// Three empty slots that SetSelectedStage fills and Terminate clears.
		mUFOs = new StageUFO[STAGE_UFO_MAX];
		mSelectedStageID = 0;
	}

	private Dictionary<int, Transform> GetPlanetMap()
	{
		if (mPlanetMap == null)
		{
			mPlanetMap = new Dictionary<int, Transform>();
			foreach (Transform planet in Planets)
			{
				// Planet children must be named "Planet_" followed by an integer, so "Planet_12"
				// maps to 12; int.Parse throws on any other name, and Add throws on a duplicate
				// ID.
				mPlanetMap.Add(int.Parse(planet.name.Substring("Planet_".Length)), planet);
			}
		}
		return mPlanetMap;
	}

	private void Update()
	{
		// Caches the main camera's position and forward each frame for the depth test in
		// UpdateLODs; nothing updates while there is no main camera.
		Camera mainCamera = Camera.main;
		if (mainCamera == null)
		{
			return;
		}
		Transform cameraTransform = mainCamera.transform;
		mCameraPosition = cameraTransform.position;
		mCameraForward = cameraTransform.forward;
		UpdateLODs(mPanelLODs, true);
		UpdateLODs(mPlanetLODs, mIsRenderPlanet);
	}

	/// <summary>
	/// Uses depth along the camera's forward axis, not straight-line distance. Objects behind the
	/// camera, or with rendering off, hide all groups. Otherwise levels whose range is at or below
	/// the depth are hidden, and the first level whose range is larger is shown along with every
	/// later one. Ranges 100 and 500 at depth 300 hide level 0 and show level 1; a depth past every
	/// range hides them all. Depth is positive here, so comparing squares keeps the order.
	/// </summary>
	private void UpdateLODs(LOD[] iLODs, bool iIsRender)
	{
		if (iLODs == null)
		{
			return;
		}
		foreach (LOD lod in iLODs)
		{
			Vector3 offset = lod.transform.position - mCameraPosition;
			float depth = Vector3.Dot(mCameraForward, offset);
			if (!iIsRender || depth <= 0f)
			{
				foreach (LOD.Level level in lod.Levels)
				{
					SetLOD(level.Group.transform, false);
				}
			}
			else
			{
				float sqrDepth = depth * depth;
				int count = lod.Levels.Length;
				int i;
				for (i = 0; i < count; i++)
				{
					float range = lod.Levels[i].Range;
					if (!(sqrDepth >= range * range))
					{
						break;
					}
					SetLOD(lod.Levels[i].Group.transform, false);
				}
				if (i >= count)
				{
					continue;
				}
				SetLOD(lod.Levels[i].Group.transform, true);
				for (i++; i < count; i++)
				{
					SetLOD(lod.Levels[i].Group.transform, true);
				}
			}
		}
	}

	/// <summary>
	/// Toggles a group's children and leaves the group itself active; a group with no children is
	/// toggled directly.
	/// </summary>
	private void SetLOD(Transform iGroup, bool iIs)
	{
		if (iGroup.childCount == 0)
		{
			iGroup.gameObject.SetActive(iIs);
			return;
		}
		foreach (Transform child in iGroup)
		{
			child.gameObject.SetActive(iIs);
		}
	}
}
