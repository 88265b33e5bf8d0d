/*
 * Plays flesh golem effects. It spawns large ground-hit effects at the cleaver or the left hand,
 * plays a 3D flesh movement sound at the character and stops the blood particles. The ground-hit
 * and blood methods return quietly when their reference is unassigned.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CharacterScriptFleshGolem : CharacterScript
{

	public Transform cleaverEffectPosition;
	public Transform handLEffectPosition;

	public ParticleSystem bloodEffect;



	void GroundHitEffect()
	{
		if (cleaverEffectPosition == null)
		{ return; }

		character.effects.PlayGroundHitEffect(GroundHitEffectType.Large, cleaverEffectPosition.position, true);
	}
	
	void GroundHitEffectL()
	{
		if (handLEffectPosition == null)
		{ return; }
		
		character.effects.PlayGroundHitEffect(GroundHitEffectType.Large, handLEffectPosition.position, true);
	}


	void PlayFleshFallSound()
	{
		MasterAudio.PlaySound3DAtVector3AndForget("ArmorMovementFlesh", character.myTransform.position, 3.0f, 0.5f);

	}


	void StopBloodEffect()
	{
		if(bloodEffect)
		{ bloodEffect.Stop(); }
	}



}


//END
