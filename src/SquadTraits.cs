/// <summary>
/// Serializable set of boolean flags that change how a squad is counted, targeted and behaves.
/// </summary>
[System.Serializable]
public class SquadTraits
{
	public bool isRanged;
	public bool ignoreRanged;
	public bool focusRanged;
	public bool isUnique;
	public bool ignoreSquadCount;
	public bool mysteriousCave;
	public bool battleAmbience;
	public bool moveAtTroopSpeed;
	public bool squadDiesWithLeader;
}
