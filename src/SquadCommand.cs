/*
 * Holds a squad's current orders (a move position, melee and ranged attack targets, a follow
 * target, an ability to cast and an attack-move flag); Reset clears them all and LoadData rebuilds
 * them from saved data.
 */
using UnityEngine;

[System.Serializable]
public class SquadCommand
{
	public Vector3 movePosition; // zero = no move order
	public Squad attackTarget;
	public Squad attackTargetRanged;
	public Squad followTarget;
	public AbilityScript castAbility;
	public bool attackMove;

	public void Reset()
	{
		movePosition = Vector3.zero;
		attackTarget = null;
		attackTargetRanged = null;
		followTarget = null;
		castAbility = null;
		attackMove = false;
	}

	// Targets are found by uniqueID, so every squad must be loaded first.
	public void LoadData(SquadCommandData data)
	{
		if (data == null)
			return;

		movePosition = VectorData.GetVector(data.movePosition);
		// castAbility is not touched here, so it keeps whatever it held before loading.
		attackTarget = EntityManager.instance.GetSquadByID(data.attackTargetID);
		attackTargetRanged = EntityManager.instance.GetSquadByID(data.attackTargetRangedID);
		followTarget = EntityManager.instance.GetSquadByID(data.followTargetID);
		attackMove = data.attackMove;
	}
}
