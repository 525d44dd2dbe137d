/*
 * Blast volume that chains into special vanishes. Touching a black hole or UFO meteor starts a new
 * VanishController that shares this blast's calculator, and any other meteor it touches vanishes
 * on its own.
 */
using UnityEngine;

public class VanishExplosion : VanishBase
{
	protected override void OnVanish( MeteorController iMeteor )
	{
		if( iMeteor.Type == MeteorType.BLACK_HOLE )
		{
			var aGameObject = ST_Singleton< ST_SceneManager >.GetInstance().CreateGameObject( "Vanisher" );
			var aController = aGameObject.AddComponent< VanishController >();
			aController.SetUpDirect( GetCalculator(), VanishType.BLACK_HOLE, new MeteorController[]{ GetMeteor(), iMeteor } );
		}
		else if( iMeteor.Type == MeteorType.UFO_REQUEST )
		{
			var aGameObject = ST_Singleton< ST_SceneManager >.GetInstance().CreateGameObject( "Vanisher" );
			var aController = aGameObject.AddComponent< VanishController >();
			// The UFO meteor goes first, so UFO_REQUEST picks its colour when it has one.
			aController.SetUpDirect( GetCalculator(), VanishType.UFO_REQUEST, new MeteorController[]{ iMeteor, GetMeteor() } );
		}
		else
		{
			iMeteor.Vanish( GetCalculator(), false );
		}
	}
}
