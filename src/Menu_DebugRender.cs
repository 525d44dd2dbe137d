/*
 * A debug overlay that, every UpdateFrameSpan frames, recomputes a measured FPS figure and, while
 * debug rendering is on, lists the current touches. Update counts frames and triggers
 * UpdateStatus. UpdateStatus measures the real time since its previous run and divides it by the
 * span to get seconds per frame. The target FPS label is set once in Awake from the delta time.
 */
using UnityEngine;

public class Menu_DebugRender : STEZ_Menu
{
	public Transform[] AnchorTops;
	/// <summary>
	/// Frames between refreshes. Update raises any value below 1 to 1.
	/// </summary>
	public int UpdateFrameSpan;
	public SpriteText FPSDefine;
	public SpriteText FPSReal;
	public SpriteText TouchCount;
	public SpriteText[] Touches;
	public SpriteText PlayerSpeedMin;
	public SpriteText PlayerSpeedMax;
	public SpriteText PlayerSpeed;
	public SpriteText PlayerAcceleration;
	public SpriteText WaveSpeed;
	public SpriteText WaveDistance;

	private int mFrameCount;
	private float mLastUpdateTime;

	public override void UpdateStatus()
	{
		Vector3 aPosition;
        ST_UIManager.Parameters aUIManagerParameters = ST_Core.Instance.UIManagerParameters;
		bool 	aDisableAds = Game.Instance.IsDisableAds();

		float aTop;
		aTop = aUIManagerParameters.BasedResolution.y * 0.5f;
		aTop -= aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y;
		foreach (Transform aAnchor in AnchorTops)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aTop;
			aAnchor.localPosition = aPosition;
		}


		ST_Time 		aST_Time = ST_Time.Instance;
		ST_DebugManager aDebugManager = ST_DebugManager.Instance;

		float aRealTime;
		float aLastUpdateTime;
		float aSPF;

		aRealTime = aST_Time.GetRealTime();
		aLastUpdateTime = mLastUpdateTime;
		// Real time across one span. Example: a span of 10 with 0.2 s elapsed gives 0.02 s per
		// frame, shown as "50.00". The first reading starts from mLastUpdateTime = 0.
		aSPF = aRealTime - aLastUpdateTime;

		if (aDebugManager.IsDebugRender())
		{
			FPSReal.Text = GetFPSString(aSPF / UpdateFrameSpan);

			ST_InputManager aST_InputManager = ST_InputManager.Instance;
			int 			aTouchCount;
			int 			i;
			ST_InputManager.Touch aTouch = new ST_InputManager.Touch();

			aTouchCount = aST_InputManager.GetTouchCount();
			TouchCount.Text = aTouchCount.ToString();
			// Every label slot is written each refresh. Slots past the touch count are cleared,
			// and touches beyond the slot count are not shown.
			for (i = 0; i < Touches.Length; i++)
			{
				if (i < aTouchCount)
				{
					aST_InputManager.GetTouch(ref aTouch, i);
					Touches[i].Text = string.Format("FingerID[{0}] Phase[{1}] {2}", aTouch.FingerID, aTouch.Phase, aTouch.Position);

				}
				else
				{
					Touches[i].Text = string.Empty;
				}
			}
		}

		// Stored even while debug rendering is off, so the next reading covers only one span.
		mLastUpdateTime = aRealTime;
	}

	protected override void OnBack()
	{
	}

	protected override void Awake()
	{
		base.Awake();

		mFrameCount = 0;
		mLastUpdateTime = 0.0f;
		
		FPSDefine.Text = GetFPSString(ST_Time.Instance.GetDeltaTime());
	}

	protected override void Update()
	{
		base.Update();

		UpdateFrameSpan = Mathf.Max(UpdateFrameSpan, 1);
		// The counter is checked before it is incremented. The first refresh comes on frame span +
		// 1, and later ones come every span frames, which matches the division by span.
		if (mFrameCount >= UpdateFrameSpan)
		{
			UpdateStatus();
			mFrameCount = 0;
		}
		mFrameCount++;
	}

	private string GetFPSString(float iSPF)
	{
		// Converts seconds per frame to frames per second. For example, 0.016667 becomes "60.00".
		return string.Format("{0:00.00}", 1.0f / iSPF);
	}
}
