/*
 * Deals area damage once, as soon as the object starts, and then removes itself. Explode gives
 * each character that passes the filter its own copy of the hit data. It can scale damage and
 * knockback down linearly with distance, and it damages a building on the tile under the explosion
 * if that building is not a trap. The particle and sound children are detached before the object
 * is destroyed, so they outlive it. The character filter drops characters that are null or not
 * hittable, optionally drops allies, and then checks distance.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public GameObject particleEffect;

	public HitData hitData;

	public Team team;

	public bool hitAllies;

	public float radius;

	public bool applyDistanceDamageModifier;

	public bool squareRadius;

	public int buildingDamage;

	public string explodeSound;

	public SoundEffect soundEffect;

	public bool useCustomHitOrigin;

	public Vector3 customHitOrigin;

	public virtual void Start()
	{
		Explode();
	}

	public virtual void Explode()
	{
		// Cloning leaves the configured hitData untouched. The per-character clone below keeps one
		// target's scaling from carrying over to the next.
		HitData hitData = this.hitData.Clone();
		hitData.hitOrigin = transform.position;
		if (useCustomHitOrigin)
		{
			hitData.hitOrigin = customHitOrigin;
		}
		foreach (Character character in GetCharactersInRadius())
		{
			HitData characterHitData = hitData.Clone();
			if (applyDistanceDamageModifier)
			{
				float distance = character.DistanceFromPosition(transform.position);
				// Linear falloff: with radius 4, a character 1 unit away gets modifier 0.75, so
				// damage 20 becomes 15. A character past the radius is clamped to 0.
				float modifier = 1f - distance / radius;
				if (modifier < 0f)
				{
					modifier = 0f;
				}
				characterHitData.hitDamage.damage = Mathf.RoundToInt(characterHitData.hitDamage.damage * modifier);
				characterHitData.hitDamage.knockback = Mathf.RoundToInt(characterHitData.hitDamage.knockback * modifier);
			}
			character.charAct.GetHit(characterHitData);
		}
		if (buildingDamage > 0)
		{
			WorldMapTile tileAtPosition = WorldMapManager.instance.GetTileAtPosition(transform.position);
			if (tileAtPosition.building != null && !tileAtPosition.building.isTrap)
			{
				tileAtPosition.building.stats.health -= buildingDamage;
				tileAtPosition.building.OnBuildingHit(null);
			}
		}
		// Unparenting keeps the effect from being destroyed together with this object at the end
		// of Explode.
		if (particleEffect)
		{
			particleEffect.transform.parent = null;
		}
		if (explodeSound != string.Empty)
		{
			MasterAudio.PlaySound3DAtVector3AndForget(explodeSound, transform.position);
		}
		if (soundEffect)
		{
			soundEffect.transform.parent = null;
		}
		Destroy(gameObject);
	}

	private List<Character> GetCharactersInRadius()
	{
		List<Character> list = new List<Character>();
		list.AddRange(EntityManager.instance.allCharacters);
		// Nulls are removed first so the later filters can dereference every entry.
		list.RemoveAll(obj => obj == null || !obj.canHit);
		if (!hitAllies)
		{
			list.RemoveAll(obj => obj.team == team);
		}
		if (squareRadius)
		{
			// The square test is given a constant 5; radius is used only by the round test and by
			// the falloff.
			list.RemoveAll(obj => !obj.IsInSquareDistance(transform.position, 5f));
		}
		else
		{
			list.RemoveAll(obj => obj.DistanceFromPosition(transform.position) > radius);
		}
		return list;
	}
}
