using UnityEngine;
using DarkTonic.MasterAudio;

public class TrapSpikeSpikes : MonoBehaviour
{
	public Animation anim;
	public Explosion explosion;
	public LoopingSoundEffect rumbleSoundLoop;
	public ParticleSystem rumbleEffect;
	public MeshRenderer fadeRend;
	public Material fadeMat;
	public SoundEffect triggerSound;
	public SoundEffect explosionSound;
	//Time to the explosion
	public float explodeDelay;
	//Is this trap exploded?
	bool exploded;

	public void Update()
	{
		//Adjust Animation based on time scale
		if (anim)
		{
			// Animation speed follows the game time scale.
			anim["TrapSpikeSpikes"].speed = TimeManager.instance.timeScale;
		}

		//Explode check
		if (explodeDelay > 0)
		{
			// Counts down in game time. The exploded flag makes Explode run only once.
			explodeDelay -= TimeManager.deltaTime;
		}
		else if (exploded == false)
		{
			Explode();
			exploded = true;
		}
	}

	public void Explode()
	{
		StopRumbleEffect();
		//Enable explosion
		if (explosion)
		{
			explosion.gameObject.SetActive(true);
		}
		//Play spike animation
		if (anim)
		{
			anim.Play();
		}
		//Play explosion sound
		if (explosionSound)
		{
			explosionSound.gameObject.SetActive(true);
		}
	}

	void ApplyFadeMat()
	{
		//Just in case
		if (fadeRend == null || fadeMat == null)
		{
			return;
		}

		fadeRend.material = fadeMat;
	}

	/// <summary>
	/// The rumble sound and particles are detached, so they can fade and stop after the spikes are
	/// destroyed.
	/// </summary>
	void StopRumbleEffect()
	{
		//Rumble detach
		if (rumbleSoundLoop)
		{
			rumbleSoundLoop.transform.parent = null;
			rumbleSoundLoop.fade = true;
		}
		if (rumbleEffect)
		{
			rumbleEffect.transform.parent = null;
			rumbleEffect.Stop();
		}
	}

	/// <summary>
	/// The sounds are detached before Destroy, so they finish playing after the spikes are gone.
	/// </summary>
	public void DestroySpikes()
	{
		//Detach trigger sound but let it play
		if (triggerSound)
		{
			triggerSound.transform.parent = null;
		}
		//Detach explosion sound but let it blow after
		if (explosionSound)
		{
			explosionSound.transform.parent = null;
		}
		Destroy(gameObject);
	}
}
