/*
 * Lists LordItem elements built from TownManager's reward list on the debrief screen and, when
 * flagged as the victory panel, handles mouse input on hovered item elements. Left click on a
 * reward element moves its item into the player's available items if the player is below
 * maxLordItems; right click on a discard-enabled element asks for confirmation and then removes
 * that item from the player's items. Each change rebuilds this panel and the victory screen's
 * inventory panel so both lists match the shared data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIDebriefScreenRewardPanel  : MonoBehaviour
{	
	public List<GUILordItemElement> elements = new List<GUILordItemElement>();
	public bool victoryPanel;

	public GUILordItemElement elementPrefab;
	public Transform elementHolder;

	/// <summary>
	/// Holds the item chosen on right click until the confirmation box calls back, since that
	/// callback takes no arguments.
	/// </summary>
	private LordItem currentDiscardItem;

	void Update(){
		TakeItemLogic();
		RightClickDiscardLogic();
	}

	public void RefreshElements(){
		ClearElements();

		if(elementPrefab == null || elementHolder == null){
			return;
		}
		
		// The sorted list is written back, so the shared reward list keeps the displayed order.
		TownManager.instance.rewardList = LordItem.SortItemList(TownManager.instance.rewardList);
		foreach(LordItem item in TownManager.instance.rewardList){
			GUILordItemElement newElement = Instantiate(elementPrefab, elementHolder);
			newElement.item = item;
			newElement.isReward = victoryPanel;
			newElement.Update();
			elements.Add(newElement);
		}
	}

	public void ClearElements(){
		foreach(GUILordItemElement element in elements){
			if(element){
				Destroy(element.gameObject);
			}
		}
		elements.Clear();
	}

	private void TakeRewardItem(LordItem item){
		if(item == null){
			return;
		}

		PlayerManager.instance.CleanAvailableLordItems();
		// Stale entries are cleaned before counting, so the limit check uses the cleaned count; at
		// the limit the item stays in the rewards.
		if(PlayerManager.instance.availableLordItems.Count >= PlayerManager.instance.maxLordItems){
			// Reached max item limit.
			return;
		}
		TownManager.instance.rewardList.Remove(item);
		PlayerManager.instance.AddAvailableLordItem(item, false);
		RefreshElements();
		GUIDebriefScreen.instance.screenVictory.itemInventoryPanel.RefreshElements();
	}

	// Input logic

	private void TakeItemLogic(){
		if(!victoryPanel){
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			GUILordItemElement element = null;
			// Input reads GameGUI's hovered object and acts only when it carries a
			// GUILordItemElement.
			if (GameGUI.instance.hoverObject) {
				element = GameGUI.instance.hoverObject.GetComponent<GUILordItemElement> ();
			}

			if (element != null) {
				if (element.isReward && element.item != null) {
					TakeRewardItem (element.item);

					SoundManager.Play2DSound("ItemEquip");
				}
			}
		}
	}

	// Right click logic

	private void MoveItemToRewards(LordItem item){
		if(item == null){
			return;
		}

		PlayerManager.instance.RemoveAvailalbeLordItem(item, false);
		TownManager.instance.rewardList.Add(item);
		RefreshElements();
		GUIDebriefScreen.instance.screenVictory.itemInventoryPanel.RefreshElements();
	}

	/// <summary>
	/// Removes the item from the player's items without adding it to the reward list.
	/// </summary>
	private void DiscardInventoryItem(LordItem item){
		if(item == null){
			return;
		}

		PlayerManager.instance.RemoveAvailalbeLordItem(item, false);
		RefreshElements();
		GUIDebriefScreen.instance.screenVictory.itemInventoryPanel.RefreshElements();
	}

	private void RightClickDiscardLogic(){
		if (!victoryPanel) {
			return;
		}
		if (Input.GetMouseButtonDown (1)) {
			GUILordItemElement element = null;
			if (GameGUI.instance.hoverObject) {
				element = GameGUI.instance.hoverObject.GetComponent<GUILordItemElement> ();
			}

			if (element != null) {
				if (element.discardOnRightClick && element.item != null) {
					currentDiscardItem = element.item;
					
					Color blue = new Color(0.5f, 0.5f, 1f);
					GUIConfirmationBox.OpenBox(_DiscardInventoryItem, null, string.Format(LanguageManager.GetLocalization("CONFIRM_DISCARD_ITEM"), currentDiscardItem.LocalizedName.ApplyColor(blue).Bold()));
				}
			}
		}
	}

	private void _DiscardInventoryItem(){
		DiscardInventoryItem(currentDiscardItem);
		SoundManager.Play2DSound("ItemDiscard");
	}
}
