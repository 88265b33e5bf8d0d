// Squad references are saved as uniqueIDs; castAbility is not saved.
[System.Serializable]
public class SquadCommandData
{
	public VectorData movePosition;
	public string attackTargetID;
	public string attackTargetRangedID;
	public string followTargetID;
	public bool attackMove;

	public static SquadCommandData GetData(SquadCommand command)
	{
		// A null command saves as null, which LoadData then skips.
		if (command == null)
			return null;

		SquadCommandData data = new SquadCommandData();
		// Saved even when zero, so "no move order" survives a round trip.
		data.movePosition = VectorData.GetData(command.movePosition);
		// Unset targets leave their ID null, and LoadData hands that null straight to
		// GetSquadByID.
		if (command.attackTarget != null)
			data.attackTargetID = command.attackTarget.uniqueID;
		if (command.attackTargetRanged != null)
			data.attackTargetRangedID = command.attackTargetRanged.uniqueID;
		if (command.followTarget != null)
			data.followTargetID = command.followTarget.uniqueID;
		data.attackMove = command.attackMove;
		return data;
	}
}
