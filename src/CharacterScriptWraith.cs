/*
 * Fade swaps the character mesh to fadeMat and starts lowering its alpha each Update. When alpha
 * reaches zero, the smoke particles are detached, stopped and handed to DestroyParticle, and the
 * wraith object is destroyed.
 */
using UnityEngine;

public class CharacterScriptWraith : CharacterScript
{

	public Material fadeMat;
	private bool doFade = false;
	public ParticleSystem smokeParticles;


	private float fadeValue = 1.0f;


	public override void Update ()
	{
		base.Update();

		FadeLogic();
	}



	void FadeLogic()
	{
		if(!doFade || character == null)
		{ return; }


		// Alpha drops 0.5 per unit of deltaTime, so it goes from 1 to 0 after a total deltaTime of
		// 2.
		fadeValue -= 0.5f * TimeManager.deltaTime;
		fadeValue = Mathf.Clamp(fadeValue, 0.0f, 1.0f);


		SkinnedMeshRenderer characterMesh = character.skinnedMesh;
		if(characterMesh == null)
		{ return; }

		Color color = characterMesh.material.color;

		color.a = fadeValue;

		characterMesh.material.color = color;



		//Destroy
		if(fadeValue <= 0.0f)
		{
			if(smokeParticles)
			{
				smokeParticles.transform.parent = null;
				smokeParticles.Stop();

				ParticleSystem.EmissionModule emission = smokeParticles.emission;
				emission.rateOverDistance = 0.0f;
				emission.rateOverTime = 0.0f;

				smokeParticles.gameObject.AddComponent<DestroyParticle>();
			}

			Destroy(this.gameObject);
		}

	}



	public void Fade()
	{
		if(character == null || character.skinnedMesh == null)
		{ return; }

		character.skinnedMesh.material = fadeMat;

		doFade = true;
	}

}


//END
