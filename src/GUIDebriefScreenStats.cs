/*
 * Writes the current game's losses, kills, buildings lost, duration and difficulty name into text
 * fields. It refreshes on enable and, when updateStats is set, every frame; both paths stop when
 * no GameManager instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDebriefScreenStats  : MonoBehaviour
{
	public Text lossesText;
	public Text killsText;
	public Text buildingsLostText;
	public Text difficulty;
	public Text gameDurationText;

	public bool updateStats;

	void Update(){
		// With updateStats off, the display only changes in OnEnable.
		if(!updateStats){
			return;
		}

		UpdateDisplay();
	}

	public void UpdateDisplay(){
		if(GameManager.instance == null){
			return;
		}

		CurrentGameStats stats = GameManager.instance.gameStats;

		// Update stats.
			
		if(lossesText){
			lossesText.text = stats.losses.ToString();
		}

		if(killsText){
			killsText.text = stats.kills.ToString();
		}

		if(buildingsLostText){
			buildingsLostText.text = stats.buildingsLost.ToString();
		}

		if(gameDurationText){
			gameDurationText.text = TextTools.FloatToTime(stats.gameDuration);
		}

		if (difficulty) {
			difficulty.text = InvasionManager.GetDifficultyName(InvasionManager.instance.difficulty, true);
		}
	}

	void OnEnable(){
		if(GameManager.instance == null){
			return;
		}
		
		UpdateDisplay();
	}
}
