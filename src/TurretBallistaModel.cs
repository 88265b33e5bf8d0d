/*
 * Shows the bolt object on ShowBoltModel, and does nothing when none is assigned.
 */
using UnityEngine;

public class TurretBallistaModel : MonoBehaviour
{
    public GameObject boltModel;

    public void ShowBoltModel() {
        if( boltModel ) {
            boltModel.SetActive(true);
        }
    }
}
