/*
 * Holds a character's blood and hit effect settings and spawns the matching visuals: hit
 * particles, a death burst, a blood pool under the body and flying gibs. Most methods look up the
 * BloodEffectData for bloodEffectType through Global.instance.effects and return null or do
 * nothing when that data or its prefab is missing. A position of Vector3.zero is treated as no
 * position, so hits exactly at the world origin produce no effect. CharacterGibData sets how many
 * gibs spawn at each listed position and how they are scaled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores particle effects and positions for blood on character.
/// Hit effect and dismemberment effects.
/// </summary>
[System.Serializable]
public class CharacterEffect {

    public Character character;

    public BloodEffectType bloodEffectType = BloodEffectType.None;
    public Transform bloodDeathPosition; //Position of blood effect when dying
    public HitEffectType hitEffectType = HitEffectType.None;

    public CharacterGibData gibData;
    public CharacterDeathGib deathGib;

    public Transform bloodPoolPosition;
    public bool useCustomBloodPoolSize = false; //Ignore size calculation for blood pool
    public float customBloodPoolSize;

    //Play effects
    public void HitEffect(Vector3 position) {
        if (position == Vector3.zero) {
            return;
        }

        //Play blood effect
        if (bloodEffectType != BloodEffectType.None) {
            BloodHitEffect(position);
        }
        //Play hit effect
        else if (hitEffectType != HitEffectType.None) {
            Global.instance.effects.PlayHitEffect(position, hitEffectType);
        }
    }

    //Play blood hit effect
    public void BloodHitEffect(Vector3 position, bool death = false, Transform parentTrans = null) {
        if (position == Vector3.zero) {
            return;
        }

        BloodEffectData bData = Global.instance.effects.GetBloodEffect(bloodEffectType);
        if (bData == null) {
            return;
        }

        ParticleBloodEffect bloodEffect = null;
        if (death) {
            bloodEffect = bData.bloodParticleDeath;
        }
        else {
            bloodEffect = bData.bloodParticleHit;
        }

        if (bloodEffect) {
            ParticleBloodEffect effect = (ParticleBloodEffect)GameObject.Instantiate(bloodEffect, position, Quaternion.identity);

            // Parenting makes the effect follow the given transform; BloodDeathEffect passes
            // bloodDeathPosition, so death blood moves with that point.
            if (parentTrans) {
                effect.transform.parent = parentTrans;
            }
        }
    }

    public void BloodDeathEffect() {
        if (bloodDeathPosition == null) {
            return;
        }

        BloodHitEffect(bloodDeathPosition.position, true, bloodDeathPosition);
    }

    //Spawn blood pool on death
    public BloodPool DeathBloodPool() {
        if (character == null) {
            return null;
        }

        BloodPool pool = GetBloodPool();
        if (pool == null)
            return null;

        // Position priority: bloodPoolPosition, then bloodDeathPosition, then the character's own
        // position.
        Vector3 poolPos = character.myTransform.position;
        if(bloodPoolPosition) {
            poolPos = bloodPoolPosition.position;
        }
        else if (bloodDeathPosition) {
            poolPos = bloodDeathPosition.position;
        }

        // Height is forced to 0, so the pool spawns at world y = 0 whatever the body's height.
        BloodPool bPool = (BloodPool)GameObject.Instantiate(pool, new Vector3(poolPos.x, 0f, poolPos.z), Quaternion.identity);
        // Size is radius × 20 with ±10%; e.g. radius 0.5 gives 9 to 11, and a custom size of 10
        // likewise gives 9 to 11.
        bPool.minSize = character.characterRadius * 0.9f * 20f;
        bPool.maxSize = character.characterRadius * 1.1f * 20f;

        if (useCustomBloodPoolSize) {
            bPool.minSize = customBloodPoolSize * 0.9f;
            bPool.maxSize = customBloodPoolSize * 1.1f;
        }

        SpriteRenderer bSpriteRend = bPool.spriteRend;
        if (bSpriteRend) {
            // A sprite alpha below 0.8 is raised to a random value from 0.8 to 0.9; more opaque
            // sprites keep their colour.
            if (bPool.spriteRend.color.a < 0.8f) {
                bSpriteRend.color = new Color(bSpriteRend.color.r, bSpriteRend.color.g, bSpriteRend.color.b, Random.Range(0.8f, 0.9f));
            }
        }
        bPool.attachedToObject = true;
        bPool.attachObject = character.gameObject;

        return bPool;
    }

    //Spawn gibs from data
    public List<GibModel> SpawnGibs() {
        List<GibModel> gibList = new List<GibModel>();

        if (gibData.gibPositions.Count <= 0) {
            return gibList;
        }

        foreach (Transform pos in gibData.gibPositions) {
            if (pos == null)
                continue;

            // The offset is drawn once per position, so every gib from that position starts at the
            // same point.
            Vector3 spawnPos = pos.position + UnityEngine.Random.insideUnitSphere * 0.5f;
            // Int Random.Range excludes maxGibs; e.g. min 2 and max 5 spawn 2 to 4 gibs, and equal
            // values spawn exactly that many.
            int gibNum = UnityEngine.Random.Range(gibData.minGibs, gibData.maxGibs);
            for (int i = 0; i < gibNum; i++) {
                gibList.Add(SpawnGib(spawnPos));
            }
        }

        // SpawnGib returns null when no effect data or gib model exists, and those entries are
        // dropped here.
        gibList.RemoveAll(obj => obj == null);

        return gibList;
    }

    //Spawn random gibs
    public GibModel SpawnGib(Vector3 position) {
        BloodEffectData bData = Global.instance.effects.GetBloodEffect(bloodEffectType);
        if (bData == null) {
            return null;
        }

        GibModel gibModel = bData.GetRandomGib();
        if (gibModel == null) {
            return null;
        }

        GibModel gibSpawn = (GibModel)GameObject.Instantiate(gibModel, position, Quaternion.identity);
        gibSpawn.transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(-360, 360), UnityEngine.Random.Range(-360, 360), UnityEngine.Random.Range(-360, 360));

        if (bData.bloodParticleGibTrail) {
            // The trail is parented to the gib so it travels with it, placed at bloodTrailPos when
            // the gib defines one.
            ParticleBloodEffect bEff = (ParticleBloodEffect)GameObject.Instantiate(bData.bloodParticleGibTrail, gibSpawn.transform);
            bEff.transform.rotation = gibSpawn.transform.rotation;
            Vector3 trailPos = gibSpawn.transform.position;
            if (gibSpawn.bloodTrailPos) {
                trailPos = gibSpawn.bloodTrailPos.position;
            }
            bEff.transform.position = trailPos;
        }
        //Change scale of gib
        if (gibData.minGibSize > 0f) {
            // Scaling happens only when minGibSize is above 0; the factor is clamped to at least
            // 0, e.g. a range of 0.5 to 1.5 multiplies the prefab's scale by a value in it.
            gibSpawn.transform.localScale = gibSpawn.transform.localScale * Mathf.Clamp(UnityEngine.Random.Range(gibData.minGibSize, gibData.maxGibSize), 0f, Mathf.Infinity);
        }

        gibSpawn.duration = UnityEngine.Random.Range(20f, 30f);

        return gibSpawn;
    }

    //Get blood pool of blood effect type
    public BloodPool GetBloodPool() {
        BloodEffectData bData = Global.instance.effects.GetBloodEffect(bloodEffectType);
        if (bData == null) {
            return null;
        }

        return bData.bloodPool;
    }

    //Play object hit effect
    public ParticleSystem PlayGroundHitEffect(GroundHitEffectType hitType, Vector3 position, bool onGround = true) {
        if (character.distanceFromCamera > 100f) { //Dont spawn far away from camera
            return null;
        }

        return GlobalEffects.PlayGroundHitEffect(hitType, position, onGround, true);
    }
}

//Stores min and max spawn gibs
[System.Serializable]
public class CharacterGibData {

    /// <summary>
    /// Gib count per position is drawn between these, with maxGibs excluded unless both are equal.
    /// </summary>
    public int minGibs;
    public int maxGibs;
    public List<Transform> gibPositions = new List<Transform>();
    /// <summary>
    /// Scale factor range for each gib; 1 leaves the prefab scale unchanged, and a min of 0 or less
    /// turns scaling off.
    /// </summary>
    public float minGibSize = 1f;
    public float maxGibSize = 1f;

}
