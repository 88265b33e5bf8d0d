/*
 * Waits a random 120 to 180 seconds, pausing while GameManager.permanantBodies is set. It then
 * turns off the gibs' physics and colliders, sinks the object and destroys it at y = -10.
 */
using System.Collections.Generic;
using UnityEngine;

public class BodyRemover : MonoBehaviour {
	Transform myTransform;
	[SerializeField]
	float delayTimer;
	const float sinkSpeed = 0.25f;
	const float removalHeight = -10f;
	bool sinkStared = false;

	public List<GibModel> gibs = new List<GibModel>();

	float delay {
		get {
			// Each read gives a new random value, so Start reads it only once.
			return Random.Range (120f, 180f);
		}
	}

	void Awake () {
		myTransform = transform;
	}

	void Start () {
		delayTimer = delay;
	}

	void Update () {
		RemoveLogic ();
	}

	void RemoveLogic () {
		if (delayTimer > 0) {
			if (!GameManager.permanantBodies) {
				delayTimer -= TimeManager.deltaTime;
			}
		} else {
			Sink ();
		}
	}

	void DisableAllGibs () {
		foreach (GibModel gib in gibs) {
			if (gib == null) {
				continue;
			}
			gib.enabled = false;
			if (gib.rigBody) {
				gib.rigBody.isKinematic = true;
			}
			if (gib.gibCollider) {
				gib.gibCollider.enabled = false;
			}
		}
	}

	void Sink () {
		// Gibs are disabled only on the first Sink call, because sinkStared is set at its end.
		if (!sinkStared) {
			CharacterDeathGib gibController = gameObject.GetComponent<CharacterDeathGib> ();
			if (gibController) {
				gibController.DisableAllGibs ();
			}
			DisableAllGibs ();
		}
		// At 0.25 units per second, sinking from y = 0 to -10 takes about 40 seconds.
		myTransform.position = new Vector3 (myTransform.position.x, myTransform.position.y - sinkSpeed * Time.deltaTime, myTransform.position.z);
		if (myTransform.position.y <= removalHeight) {
			Destroy (gameObject);
		}
		sinkStared = true;
	}
}
