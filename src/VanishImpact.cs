/*
 * Passes each meteor hit to the meteor's own impact handling, together with the calculator.
 */
using UnityEngine;

public class VanishImpact : VanishBase
{
	protected override void OnVanish( MeteorController iMeteor )
	{
		iMeteor.OnVanishImpact( GetCalculator() );
	}
}
