/*
 * Base for per-character behaviour hooks: every method is an empty virtual, and OnHit returns
 * true, so a subclass overrides only the events it handles.
 */
using UnityEngine;
using UnityEngine.AI;

public class CharacterScript : MonoBehaviour
{
    public Character character;

    public virtual void Start() { }

    public virtual void Update() { }

    public virtual bool OnHit(HitResult hitResult = null) { return true; }

    public virtual void OnDoHit(HitData hitData, Character hitChar = null) { }

    public virtual void OnDie() { }

    public virtual void OnCharacterDisable() { }

    public virtual void OnSkill1() { }

    public virtual void OnSkill2() { }

    public virtual void OnRangedAttack() { }
}
