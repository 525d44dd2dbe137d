/*
 * SetUp places the rescue group in front of the camera and spawns three UFOs of one colour at the
 * first three Locators. Each UFO has the level-1 settings and 2 attacks. Update destroys the group
 * once every UFO reference compares equal to null, which Unity reports for destroyed objects.
 */
using UnityEngine;

public class RescueController : MonoBehaviour {
    private const int ATTACK_PER_UFO = 2;
    private const int UFO_COUNT = 3;
    public Transform [] Locators;
    private UFOController [] mUFOs;

    // ----- 公開メソッド

    public void SetUp ( MeteorColor iColor ) {
        Transform aTransform = transform;
        Transform aCamera = ST_Singleton<CameraController>.GetInstance().GetCamera ().transform;
        // Places the group 10 units from the world origin, in the direction of the camera's
        // position.
        aTransform.position = aCamera.position.normalized * 10f;
        // Takes only the camera's yaw, so the group stays upright.
        aTransform.rotation = Quaternion.AngleAxis ( aCamera.rotation.eulerAngles.y , Vector3.up );

        Player.UFOSettings aSettings = new Player.UFOSettings ();
        aSettings.IsUnlocked = true;
        aSettings.IsActive = true;
        aSettings.Color = iColor;
        aSettings.Level = ST_Singleton<UFOLevels>.GetInstance().GetUFOLevel ( 1 );
        ST_SceneManager aManager = ST_Singleton<ST_SceneManager>.GetInstance ();
        UFOController aResource = aSettings.GetResource < UFOController > ();
        for ( int i = 0 ; i < UFO_COUNT ; i++ ) {
            UFOController aClone = aManager.Instantiate ( aResource );
            aClone.SetUpRescue ( aSettings , ATTACK_PER_UFO );
            aTransform = aClone.transform;
            // Locators must hold at least UFO_COUNT entries.
            aTransform.position = Locators [ i ].position;
            aTransform.rotation = Quaternion.identity;
            mUFOs [ i ] = aClone;
        }
        aResource = null;
    }

    // ----- イベント

    private void Awake () {
        // Allocated in Awake so the array exists before SetUp fills it.
        mUFOs = new UFOController [ UFO_COUNT ];
    }

    private void Update () {
        for ( int i = 0 ; i < UFO_COUNT ; i++ ) {
            if ( mUFOs [ i ] != null ) {
                // Any UFO still alive keeps the group alive.
                return;
            }
        }
        Destroy ( gameObject );
    }
}
