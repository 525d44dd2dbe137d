/*
 * Moves one UFO in orbit around a planet while it spins, and keeps a friend's face icon in the UI
 * placed above it. SetUp parents it to the planet's centre; the model sits DISTANCE along local
 * forward, so turning the root about a random axis moves it around the planet. Each frame the
 * model's position is projected to the screen through the game camera, mapped back through the UI
 * camera and raised, and this places FaceIcon.
 */
using UnityEngine;


public class StageUFO : MonoBehaviour
{
	private const float ROTATE_SPEED = 24f;

	private const float DISTANCE = 3f;

	private const float SELF_ROTATE_SPEED = -120f;

	public Transform FaceIcon;

	private UI_FacebookIcon mFacebookIcon;

	private Transform mTransform;

	private int mStageID;

	private Transform mPlanet;

	private int mIndex;

	private Vector3 mAxis;

	private float mAngle;

	private float mSelfAngle;

	private Transform mUFO;

	public int GetStageID()
	{
		return mStageID;
	}

	public void SetUp(int iStageID, Transform iPlanet, int iIndex)
	{
		mStageID = iStageID;
		mPlanet = iPlanet;
		mIndex = iIndex;
		mTransform.parent = mPlanet;
		mTransform.localPosition = Vector3.zero;
	}

	public void SetUser(string iUserID)
	{
		mFacebookIcon.SetUser(iUserID);
		FaceIcon.GetComponent<UI_FacebookIcon>().SetUser(iUserID);
	}

	private void Awake()
	{
		mFacebookIcon = GetComponent<UI_FacebookIcon>();
		mTransform = base.transform;
		mStageID = 0;
		mPlanet = null;
		mIndex = 0;
		// A random axis for each instance, so UFOs around the same planet orbit on different
		// planes.
		mAxis = Quaternion.Euler(Random.Range(0f, 360f), 0f, Random.Range(0f, 360f)) * Vector3.up;
		mAngle = 0f;
		mSelfAngle = 0f;
		// The model comes from the linker and is offset from the root, which turns the root's
		// rotation into an orbit.
		mUFO = GetComponent<ST_ObjectLinker>().Create();
		mUFO.localPosition = Vector3.forward * DISTANCE;
		foreach (Transform aChild in mUFO.GetComponentsInChildren<Transform>())
		{
			// Uses the renderer of the first descendant named "Emblem" as the icon target for the
			// friend's picture.
			if (aChild.name == "Emblem")
			{
				mFacebookIcon.Icon = aChild.renderer;
				mFacebookIcon.UpdateStatus();
				break;
			}
		}
	}

	private void Update()
	{
		float deltaTime = ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
		mAngle += ROTATE_SPEED * deltaTime;
		mSelfAngle += SELF_ROTATE_SPEED * deltaTime;
		mTransform.rotation = Quaternion.AngleAxis(mAngle, mAxis);
		mUFO.rotation = Quaternion.AngleAxis(mSelfAngle, Vector3.up);
		Vector3 aScreenPoint = ST_Singleton<CameraController>.GetInstance().GetCamera().WorldToScreenPoint(mUFO.position);
		Vector3 aIconPosition = ST_Singleton<ST_UIManager>.GetInstance().GetCamera().ScreenToWorldPoint(aScreenPoint);
		aIconPosition.y += 48f;
		// Gives each slot its own icon depth, so slot 2 sits at 106 and the three icons stay
		// apart.
		aIconPosition.z = 100f + 3 * mIndex;
		FaceIcon.position = aIconPosition;
		FaceIcon.rotation = Quaternion.identity;
	}
}
