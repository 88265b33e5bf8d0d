/*
 * Removes this body object when its character is gone, or when that character is dead and the
 * town's lord squad exists and is a different squad.
 */
using UnityEngine;

public class LordBodyDestroy : MonoBehaviour
{
    public Character character;

    void Update()
    {
        bool destroy = false;

        if(character == null)
        {
            destroy = true;
        }

        if(character != null && !character.status.isAlive && TownManager.instance.lordSquad != null && TownManager.instance.lordSquad != character.squad)
        {
            destroy = true;
        }

        if(destroy)
        {
            GameObject.Destroy(gameObject);
        }
    }

}
