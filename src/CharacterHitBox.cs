using UnityEngine;


//  Character Hitbox that passes hit data to its assigned character
public class CharacterHitBox : MonoBehaviour
{
    public Character character;                         //  the character this hitbox belongs to
    public bool noGrounded;                             //  this hitbox disabled if the character is grounded


    public void Hit(HitData hitData)
    {
        if (character == null || hitData == null)
        {
            return;
        }
        
        // The hitbox stamps itself into the hit data before passing it on, so the receiving
        // character can tell which hitbox was struck.
        hitData.hitBox = this;
        character.charAct.GetHit(hitData);
    }

    public bool CanHit()
    {
        if (character == null)
        {
            return false;
        }
        bool canHit = true;

        // A hitbox marked noGrounded ignores hits while its character stands on the ground, and no
        // character means no hit at all.
        if (noGrounded && character.status.isGrounded)
        {
            canHit = false;
        }

        return canHit;
    }
}
