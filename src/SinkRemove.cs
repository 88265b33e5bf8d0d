/*
 * Sinks this object along its own down axis at 0.5 units per second of TimeManager time and
 * destroys it after 10 seconds, about 5 units of travel.
 */
using UnityEngine;

public class SinkRemove : MonoBehaviour {

    public Character character;

    const float sinkSpeed = 0.5f;
    float sinkRemovalTimer = 10.0f;
    Transform myTransform;

    private void Awake() {
        myTransform = transform;
        sinkRemovalTimer = 10f;
    }

    void Start () {
		
	}
	
	void Update () {
        MainLogic();
	}

    void MainLogic() {
        myTransform.position += myTransform.up * -1 * sinkSpeed * TimeManager.deltaTime;

        sinkRemovalTimer -= TimeManager.deltaTime;

        if(sinkRemovalTimer <= 0) {
            Destroy(gameObject);
        }
    }


}
