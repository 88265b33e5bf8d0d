/// <summary>
/// Two serializable per-squad flags for selection and combat state.
/// </summary>
[System.Serializable]
public class SquadStatus
{
	public bool isSelected;
	public bool isInCombat;
}
