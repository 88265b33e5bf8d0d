/*
 * Passes its team to the attached fire before the base Start runs.
 */
using UnityEngine;

public class FireArrowExplosion : Explosion
{

	public RangerFireArrowFire fire;




	public override void Start ()
	{
		if(fire)
		{ fire.team = team; }


		base.Start();
	}

}


//END
