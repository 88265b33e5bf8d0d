using UnityEngine;
using System.Collections.Generic;

public class BuildingGrainField : Building
{
	//Growing per second
	const float growthSpeed = 2.5f;
	public List<GameObject> stageModels = new List<GameObject>();
	int prevStage;

	public override void Start()
	{
		base.Start();

		// prevStage is set both before and after the forced refresh, so DetectStageChange does not
		// refresh again on the first frame.
		prevStage = stats.jobStage;
		//Force an update to stage models
		StageChanged();
		prevStage = stats.jobStage;
	}

	public override void Update()
	{
		base.Update();

		GrowthLogic();
		DetectStageChange();
	}

	void GrowthLogic()
	{
		//Only run when placed
		if (status.placed == false)
		{
			return;
		}
		//Quit when growth stages are outside boundary
		if (stats.jobStage < 1 || stats.jobStage >= 4)
		{
			stats.jobProgress = 0;
			return;
		}
		stats.jobProgress += growthSpeed * TimeManager.deltaTime;
		if (stats.jobProgress >= 100)
		{
			// Progress resets to 0 rather than carrying the overshoot into the next stage.
			stats.jobStage++;
			stats.jobProgress = 0;
		}
	}

	void DetectStageChange()
	{
		if (prevStage != stats.jobStage)
		{
			StageChanged();
			prevStage = stats.jobStage;
		}
	}

	void StageChanged()
	{
		UpdateDisplay();
	}

	//Updates the crop display growth for planting/harvesting
	public void UpdateDisplay()
	{
		//First check if current stage model exists and use it
		GameObject stageToActivate = null;
		// A stage outside the list leaves every stage model hidden.
		if (stageModels.Count > 0 && stats.jobStage >= 0 && stageModels.Count > stats.jobStage)
		{
			stageToActivate = stageModels[stats.jobStage];
		}
		//Enable current model
		if (stageToActivate != null)
		{
			stageToActivate.SetActive(true);
		}
		//Then disable all other stages
		foreach (GameObject obj in stageModels)
		{
			if ((obj != null) && (obj != stageToActivate))
			{
				obj.gameObject.SetActive(false);
			}
		}
	}

	public override bool MeetsConstructionRequirements(bool showMessage = false)
	{
		// Every occupied tile must be fertile. Null tiles are skipped, so a building with no tiles
		// passes.
		foreach (WorldMapTile tile in occupyingTiles)
		{
			if (tile != null)
			{
				if (tile.fertile == false)
				{
					if (showMessage)
					{
						GUIHeadsUpMessage.ShowMessage(LanguageManager.GetLocalization("WARNING_PLACE_FIELD"), true, 4f, true);
					}
					return false;
				}
			}
		}

		return true;
	}
}
