using UnityEngine;

// A timed condition on a character (burning). The prefab in GlobalEffects.statusEffectPrefabs
// applies it; the instance under the character deals unblockable damage every tick.
public class StatusEffect : MonoBehaviour
{
    public StatusEffectType statusType;
    public float damagePerTick;
    public float tickDelay = 0.5f;
    public ParticleSystem effect;
    public LoopingSoundEffect loopSound;

    public Character character;
    public float durationTimer;
    float tickTimer;

    // Called on the prefab: a character already affected gets the longer of the two durations.
    public void ApplyEffect(Character target, float duration)
    {
        if (target == null || !target.status.isAlive)
        {
            return;
        }

        StatusEffect current = target.statusEffects.Find(obj => obj != null && obj.statusType == statusType);
        if (current != null)
        {
            current.durationTimer = Mathf.Max(current.durationTimer, duration);
            return;
        }

        StatusEffect newEffect = Instantiate(this, target.myTransform);
        newEffect.character = target;
        newEffect.durationTimer = duration;
        newEffect.tickTimer = tickDelay;
        target.statusEffects.Add(newEffect);
    }

    private void Update()
    {
        if (character == null || !character.status.isAlive)
        {
            EndEffect();
            return;
        }

        durationTimer -= TimeManager.deltaTime;
        tickTimer -= TimeManager.deltaTime;
        if (tickTimer <= 0f)
        {
            tickTimer += tickDelay;
            HitData hitData = new HitData();
            hitData.hitDamage.damage = damagePerTick;
            hitData.unblockable = true;
            hitData.hitPosition = Vector3.zero;
            character.charAct.GetHit(hitData, false, false, false, false);
        }

        if (durationTimer <= 0f)
        {
            EndEffect();
        }
    }

    // The particles and the looping sound are detached so they can die out after the effect is gone.
    private void EndEffect()
    {
        if (character != null)
        {
            character.statusEffects.Remove(this);
        }
        if (effect)
        {
            effect.transform.parent = null;
            effect.Stop();
            effect.gameObject.AddComponent<DestroyParticle>();
        }
        if (loopSound)
        {
            loopSound.transform.parent = null;
            loopSound.destroyOnFade = true;
            loopSound.fade = true;
        }
        Destroy(gameObject);
    }
}
