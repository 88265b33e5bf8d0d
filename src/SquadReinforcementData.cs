[System.Serializable]
public class SquadReinforcementData
{
	public bool canReinforce;
	public int amount; // troops queued
	public float progress;
	public float requiredProgress; // seconds of game time per troop
	public ResourceData cost; // per troop
}
