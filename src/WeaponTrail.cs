using UnityEngine;

// Shows a weapon's swing trail only while its hit collider is live.
public class WeaponTrail : MonoBehaviour
{
    public WeaponCollider weaponCollider;
    public GameObject trailObject;

    public void ShowColliderLogic()
    {
        if (trailObject == null)
        {
            return;
        }
        bool show = weaponCollider != null && weaponCollider.weaponCollider != null && weaponCollider.weaponCollider.enabled;
        trailObject.SetActive(show);
    }
}
