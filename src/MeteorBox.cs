/*
 * Binds the camera to the meteor stream controller's camera locator at a fixed offset of 0.2 left,
 * 1.6 up and BASED_UP forward, with no rotation; MeteorController reads ANGLE to tilt its stream
 * direction.
 */
using UnityEngine;

public class MeteorBox : MonoBehaviour
{
	/*==============================================================
	==============================================================*/
	public const float ANGLE = 60.0f;
	const float BASED_ZOOM = 10.0f;
	const float BASED_UP = 1.0f;
	/*==============================================================
	==============================================================*/
	public void SetUp()
	{
		var meteorStreamController = ST_Singleton<MeteorStreamController>.GetInstance();
		ST_Singleton<CameraController>.GetInstance().Bind(meteorStreamController.CameraLocator, Vector3.left * 0.2f + Vector3.up * 1.6f + Vector3.forward * BASED_UP, Quaternion.identity);
		return;
	}
}
