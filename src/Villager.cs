/*
 * Moves a villager towards buildings for its job and links the villager to its character and job
 * components on the same object. A job calls MoveToBuilding every frame and reads back whether a
 * path exists and whether the entrance has been reached.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TeamUtility.IO;

/// <summary>
/// Manages Villager
/// Handles Jobs
/// </summary>
public class Villager : MonoBehaviour {

    [Header("Setup")]
    public Character character;
    public VillagerJob job;

    /// <summary>
    /// Seconds left before MoveToBuilding issues its next move order. One timer is shared by every
    /// building the method is asked about.
    /// </summary>
    public float movementUpdateTimer;

    /// <summary>
    /// Looks up character and job on this object only when they were not assigned beforehand.
    /// </summary>
    public void Awake() {
        if (character == null) {
            character = this.gameObject.GetComponent<Character>();
        }

        if (job == null) {
            job = this.gameObject.GetComponent<VillagerJob>();
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
		
	}

    public void JobSendMessage(string method) {
        if (job != null) {
            job.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Re-sends the move order at most every 0.5 s. Between orders it returns hasPath true and
    /// reached false, so arrival within 1 unit of the entrance's nav position is noticed only on an
    /// order frame, up to 0.5 s late. A nav position of Vector3.zero counts as having no path.
    /// </summary>
    public MoveToBuildingsResult MoveToBuilding(Building building) {
        MoveToBuildingsResult result = new MoveToBuildingsResult();
        result.hasPath = true;
        result.reached = false;

        if (building == null) {
            result.hasPath = false;
            result.reached = false;
            return result;
        }

        character.charAI.ResetMovementUpdateTimer();

        if (movementUpdateTimer > 0) {
            movementUpdateTimer -= TimeManager.deltaTime;
            return result;
        }

        Vector3 pos = CharacterAI.GetNavPos(building.entrancePosition);
        if (pos == Vector3.zero) {
            result.hasPath = false;
            return result;
        }

        if (!character.charAI.MoveToPosition(pos, false)) {
            result.hasPath = false;
            return result;
        }

        if (character.DistanceFromPosition(pos, false) <= 1) {
            result.reached = true;
        }

        movementUpdateTimer = 0.5f;
        return result;
    }
}


[System.Serializable]
public class MoveToBuildingsResult {
    public bool hasPath;
    public bool reached;
}
