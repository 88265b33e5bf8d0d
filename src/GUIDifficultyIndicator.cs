/*
 * Sets an icon and tooltip from the current invasion difficulty when UpdateDisplay is called;
 * nothing refreshes it automatically.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDifficultyIndicator : MonoBehaviour
{
	public Image icon;
	public TooltipElement tooltip;
	public Sprite iconEasy;
	public Sprite iconMedium;
	public Sprite iconHard;
	public Sprite iconBrutal;

	//Main
	public void UpdateDisplay() {
		// Needs InvasionManager.instance to exist.
		DifficultyLevel difficulty = InvasionManager.instance.difficulty;

		if (tooltip) {
			tooltip.title = InvasionManager.GetDifficultyName(difficulty, false);
			tooltip.description = InvasionManager.GetDifficultyDescription(difficulty, false);
		}

		if (icon) {
			// A difficulty outside these four keeps the previous sprite.
			if (difficulty == DifficultyLevel.Easy) {
				icon.sprite = iconEasy;
			}
			else if (difficulty == DifficultyLevel.Medium) {
				icon.sprite = iconMedium;
			}
			else if (difficulty == DifficultyLevel.Hard) {
				icon.sprite = iconHard;
			}
			else if (difficulty == DifficultyLevel.Brutal) {
				icon.sprite = iconBrutal;
			}
		}
	}
}
