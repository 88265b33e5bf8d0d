/*
 * Shows one lord item's icon, plus a hover highlight driven by the GUI's current hover object. In
 * battle-tester mode, clicking the hovered element with either mouse button equips the item
 * straight into the player's lord inventory. An ability replaces the ability slot, a skill fills
 * the first empty of two skill slots, and other types are not equipped. On success the
 * battle-tester panel is refreshed and an equip sound plays; otherwise a heads-up sound plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILordItemElement: MonoBehaviour 
{
	public LordItem item;
	public Image icon;
	public bool isReward;
	public bool battleTester;
	public bool discardOnRightClick;
	public GameObject hoverIndicator;

	//=============================================================
	// general logic

	public void Update()
	{
		if(item)
		{
			icon.sprite = item.icon;
		}

		if(hoverIndicator)
		{
			if(GameGUI.instance.hoverObject == gameObject)
			{
				hoverIndicator.SetActive(true);
			}
			else
			{
				hoverIndicator.SetActive(false);
			}
		}

		if(battleTester)
		{
			if(GameGUI.instance.hoverObject == gameObject)
			{
				if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
				{
					EquipBattleTester();
				}
			}
		}
	}

	//=============================================================
	// event functions

	private void EquipBattleTester()
	{
		if(item == null)
		{
			return;
		}

		bool equipSlotFull = false;
		PlayerManager playerManager = PlayerManager.instance;
		if(playerManager == null)
		{
			return;
		}

		// ability
		if(item.itemType == LordItemType.Ability)
		{
			playerManager.lordInventory.abilitySlot = item;
			equipSlotFull = true;
		}
		// skill
		else if(item.itemType == LordItemType.Skill)
		{
			// When both skill slots are taken nothing changes, and the failure sound plays below.
			if(playerManager.lordInventory.skill1 == null)
			{
				playerManager.lordInventory.skill1 = item;
				equipSlotFull = true;
			}
			else if(playerManager.lordInventory.skill2 == null)
			{
				playerManager.lordInventory.skill2 = item;
				equipSlotFull = true;
			}
		}

		if(equipSlotFull)
		{
			if(GUIBattleTesterItemPanel.instance)
			{
				GUIBattleTesterItemPanel.instance.RefreshElements();
			}
			SoundManager.Play2DSound("ItemEquip");
		}
		else
		{
			SoundManager.Play2DSound("HeadsUpMessage");
		}
	}
}
