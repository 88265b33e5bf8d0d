/*
 * Controls the end-of-game debrief screen for both victory and defeat: UpdateDisplay sets the
 * title, description and which button group shows, and enabling the screen refreshes the inventory
 * panel, reward panel and tooltip. Finishing ends the game and deletes the save, and keeping
 * playing switches the invasion to endless mode; keeping playing always asks for confirmation
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDebriefScreenVictory  : MonoBehaviour
{
	public GUILordAvailableItemsPanel itemInventoryPanel;
	public GUIDebriefScreenRewardPanel rewardPanel;
	public GUIDefriefScreenTooltip toolTip;

	public Text titleText;
	public Text descriptionText;

	public Color titleColorVictory;
	public Color titleColorDefeat;

	public GameObject victoryButtons;
	public GameObject defeatButtons;

	//Buttons
	public void ClickFinish(){
		// Finish asks for confirmation only while unclaimed rewards remain; with an empty reward
		// list it runs at once.
		if(TownManager.instance.rewardList.Count > 0){
			GUIConfirmationBox.OpenBox(Finish, null, LanguageManager.GetLocalization("CONFIRM_DEBRIEF_FINISH_UNCLAIMED_REWARD"));
		}else{
			Finish();
		}

		SoundManager.PlayButtonClickSound();
	}

	private void Finish(){
		GameManager.instance.EndGameDeleteSave();
		GUIDebriefScreen.instance.Hide();
	}

	public void ClickKeepPlaying(){
		GUIConfirmationBox.OpenBox(KeepPlaying, null, LanguageManager.GetLocalization("CONFIRM_DEBRIEF_KEEPPLAYING"));
		SoundManager.PlayButtonClickSound();
	}

	private void KeepPlaying(){
		InvasionManager.instance.VictoryToEndlessMode();
	}

	void OnEnable(){
		if(itemInventoryPanel){
			itemInventoryPanel.RefreshElements();
		}
		if(rewardPanel){
			rewardPanel.RefreshElements();
		}
		if(toolTip){
			toolTip.UpdateDisplay();
		}
	}

	public void UpdateDisplay(bool defeat = false){
		if(titleText){
			if(defeat){
				titleText.text = LanguageManager.GetLocalization("DEBRIEF_DEFEAT_NAME");
				titleText.color = titleColorDefeat;
			}else{
				titleText.text = LanguageManager.GetLocalization("DEBRIEF_VICTORY_NAME");
				titleText.color = titleColorVictory;
			}
		}

		if(descriptionText){
			if(defeat){
				// The defeat text is a format string filled with the wave reached.
				descriptionText.text = string.Format(LanguageManager.GetLocalization("DEBRIEF_DEFEAT_DESC"), InvasionManager.instance.currentWave);
			}else{
				descriptionText.text = LanguageManager.GetLocalization("DEBRIEF_VICTORY_DESC");
			}
		}

		if(victoryButtons){
			victoryButtons.SetActive(!defeat);
		}

		if(defeatButtons){
			defeatButtons.SetActive(defeat);
		}
	}
}
