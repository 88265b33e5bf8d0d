/*
 * A spawned holy sword that plays its HolySword clip at TimeManager's time scale and can hide its
 * mesh. On Explode it activates its explosion and lightning effect, with hits credited to the
 * owning character and team.
 */
using UnityEngine;

public class PaladinHolySword : MonoBehaviour
{

	public Character character;

	public Animation anim;


	public Explosion explosion;
	public GameObject lightningExplosionEffect;

	public MeshRenderer swordMesh;




	void Update ()
	{
		if(anim)
		{ anim["HolySword"].speed = TimeManager.instance.timeScale; }
	}
	
	
	
	public void HideSwordMesh ()
	{
		if(swordMesh)
		{ swordMesh.enabled = false; }
	}


	public void Explode ()
	{
		if(explosion && character)
		{
			explosion.hitData.character = character;
			explosion.team = character.team;
			
			explosion.gameObject.SetActive(true);
		}


		if(lightningExplosionEffect)
		{ lightningExplosionEffect.SetActive(true); }
	}

}


//END
