/*
 * Switches the IsPlaying flag on the camera and fire animators: StartProduction sets it to run the
 * stream sequence and ResetState clears it.
 */
using UnityEngine;

public class MeteorStreamController : ST_Singleton<MeteorStreamController>
{
    
    public Animator CameraAnimator;
    public Animator FireAnimator;
	public Transform CameraLocator;

    public void ResetState()
    {
        CameraAnimator.SetBool("IsPlaying", false);
        FireAnimator.SetBool("IsPlaying", false);
    }

    public void StartProduction()
    {
        CameraAnimator.SetBool("IsPlaying", true);
        FireAnimator.SetBool("IsPlaying", true);
    }
    
    
	// 初期化する.
	protected override void Initialize()
	{
	}
}
