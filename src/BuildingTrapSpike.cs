using UnityEngine;

public class BuildingTrapSpike : Building
{
	public GameObject spikes;

	/// <summary>
	/// The spikes are detached before DestroyBuilding, so they outlive the trap.
	/// </summary>
	public void TriggerTrap()
	{
		//Detach spike model and let it do the rest (and destroy itself when done)
		if (spikes)
		{
			spikes.transform.parent = null;
			spikes.gameObject.SetActive(true);
		}

		//Destroy this trap
		DestroyBuilding();
	}

	public override bool MeetsConstructionRequirements(bool showMessage = false)
	{
		// The count is refreshed first, so the cap of 15 reflects the traps that exist now.
		EntityManager.UpdateTrapCount();
		//Not allowed to have any more traps?
		if (EntityManager.trapCount >= 15)
		{
			if (showMessage)
			{
				GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_MAX_TRAPS"), true, 4f, true);
				GUITrapCountPanel.Flash();
			}
			return false;
		}

		return true;
	}
}
