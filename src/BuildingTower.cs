/*
 * Tower building that hands itself to its turret on start and, each frame, scales and shows range
 * rings from the turret's range while the tower is selected, hovered or being placed.
 */
using UnityEngine;

public class BuildingTower : Building
{
	public Turret turret;
	public Transform minRangeIndicator;
	public Transform maxRangeIndicator;

	public override void Start()
	{
		base.Start();

		//Notify turret of this building
		if (turret)
		{
			turret.ResetTurret();
			turret.building = this;
		}
	}

	public override void Update()
	{
		base.Update();

		RangeIndicatorLogic();
	}

	void RangeIndicatorLogic()
	{
		//Is in highly selected state (used for showing range indicators)
		bool isHighlighted = false;
		// Any one of the three control states is enough to highlight the tower.
		if (ControlManager.instance.selectedBuilding == this ||
			ControlManager.instance.hoverBuilding == this ||
			ControlManager.instance.currentConstructBuilding == this)
		{
			isHighlighted = true;
		}

		//Min Range indicator control
		if (minRangeIndicator)
		{
			bool showIndicator = false;
			if (turret)
			{
				if (turret.range.x > 0 && isHighlighted)
				{
					// For example, range.x of 10 scales the ring to (10, 1, 10); with no turret, a
					// range of zero or less, or no highlight, the ring is hidden instead.
					minRangeIndicator.localScale = new Vector3(turret.range.x, 1, turret.range.x);
					showIndicator = true;
				}
			}
			minRangeIndicator.gameObject.SetActive(showIndicator);
		}

		//Max Range indicator control
		if (maxRangeIndicator)
		{
			bool showIndicator = false;
			if (turret)
			{
				if (turret.range.y > 0 && isHighlighted)
				{
					// The outer ring follows range.y under the same rules as the inner ring.
					maxRangeIndicator.localScale = new Vector3(turret.range.y, 1, turret.range.y);
					showIndicator = true;
				}
			}
			maxRangeIndicator.gameObject.SetActive(showIndicator);
		}
	}
}
