using UnityEngine;

/*
 * Used on cape to fix cloth disabling on unity
 */
public class ClothFix : MonoBehaviour {

	private Cloth cloth;

	private void Awake () {
		cloth = GetComponent<Cloth>();
	} 

	//Turn off and on when cloth object becomes enable
	private void OnEnable () {
		// Turning the cloth off and on again restarts its simulation whenever the cape is
		// re-enabled.
		cloth.enabled = false;
		cloth.enabled = true;

		//Remove mesh colliders
		foreach(MeshCollider c in GetComponents<MeshCollider>()){
			Destroy(c);
		}
	}

	//Disable when object is turned off
	private void OnDisable () {
		cloth.enabled = false;
	}

}
