using UnityEngine;

public class TrapSpikeTrigger : MonoBehaviour
{
	public BuildingTrapSpike trap;

	void OnTriggerEnter(Collider other)
	{
		if (trap == null)
		{
			return;
		}

		//Only activate on attacking characters
		Character attachedChar = other.gameObject.GetComponent<Character>();
		// Objects without a Character and defenders are ignored; a character on any other team
		// springs the trap.
		if (attachedChar == null || attachedChar.team == Team.Defender)
		{
			return;
		}

		//Signal trap that we ran into something dee evil
		trap.TriggerTrap();
	}
}
