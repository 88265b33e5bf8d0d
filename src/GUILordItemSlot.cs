/*
 * Stands for one equip slot of the lord inventory, found by item type and slot index. Each frame
 * it reads its item from the inventory and shows or hides the icon. It lights the equip indicator
 * when the dragged or hovered item could go in this slot, and lights the hover indicator. In
 * battle-tester mode it unequips its item on click. Enabling runs the same update, so the slot is
 * correct before its first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILordItemSlot: MonoBehaviour 
{
	public LordItem item;
	public LordItemType itemType;
	public Image icon;
	/// <summary>
	/// Skill slots use 1 or 2; accessory slots use a zero-based index into the accessory list.
	/// </summary>
	public int slotIndex;
	public GameObject equipIndicator;
	public GameObject hoverIndicator;
	public bool battleTester;

	//=============================================================
	// general logic

	private void Update()
	{
		item = GetItem();

		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		if(icon)
		{
			if(item)
			{
				icon.sprite = item.icon;
				icon.gameObject.SetActive(true);
			}
			else
			{
				icon.gameObject.SetActive(false);
			}
		}

		EquipIndicatorLogic();
		HoverIndicatorLogic();
		BattleTesterUnequipLogic();
	}

	//=============================================================
	// update logic

	private void EquipIndicatorLogic()
	{
		if(equipIndicator == null)
		{
			return;
		}

		LordItem compareItem = null;
		// In battle-tester mode the item to compare comes from the hovered item element. Otherwise
		// it comes from the loadout panel, where a dragged item wins over a hovered element.
		if(GameManager.instance.battleTesterMode)
		{
			GUILordItemElement compareElement = null;

			if(GameGUI.instance.hoverObject != null)
			{
				compareElement = GameGUI.instance.hoverObject.GetComponent<GUILordItemElement>();
			}

			if(compareElement != null)
			{
				compareItem = compareElement.item;
			}
		}
		else
		{
			GUILordLoadoutPanel lordLoadoutPanel = GUILordLoadoutPanel.instance;
			if(lordLoadoutPanel)
			{
				if(lordLoadoutPanel.dragItem != null)
				{
					compareItem = lordLoadoutPanel.dragItem;
				}
				else if(lordLoadoutPanel.hoverItemElement != null)
				{
					compareItem = lordLoadoutPanel.hoverItemElement.item;
				}
			}
		}

		// Only the type is compared, so every slot of that type lights up, e.g. both skill slots
		// while a skill is dragged.
		if(compareItem && compareItem.itemType == itemType)
		{
			equipIndicator.SetActive(true);
		}
		else
		{
			equipIndicator.SetActive(false);
		}
	}

	public LordItem GetItem()
	{
		LordInventory inventory = PlayerManager.instance.lordInventory;

		if(itemType == LordItemType.Ability)
		{
			return inventory.abilitySlot;
		}
		else if(itemType == LordItemType.Skill)
		{
			if(slotIndex == 1)
			{
				return inventory.skill1;
			}
			else if(slotIndex == 2)
			{
				return inventory.skill2;
			}
		}
		else if(itemType == LordItemType.Accessory)
		{
			// The index must be below the list count; e.g. with 2 accessories, index 2 returns
			// null.
			if(inventory.accessorySlots.Count > 0 && inventory.accessorySlots.Count > slotIndex)
			{
				return inventory.accessorySlots[slotIndex];
			}
		}

		return null;
	}

	private void HoverIndicatorLogic()
	{
		if(hoverIndicator == null)
		{
			return;
		}

		if(GameGUI.instance.hoverObject == gameObject)
		{
			hoverIndicator.gameObject.SetActive(true);
		}
		else
		{
			hoverIndicator.gameObject.SetActive(false);
		}
	}

	private void BattleTesterUnequipLogic()
	{
		if(!battleTester) 
		{
			return;
		}

		if(GameGUI.instance.hoverObject == gameObject)
		{
			if(item != null)
			{
				if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
				{
					PlayerManager.instance.lordInventory.RemoveItem(item);
					
					if(GUIBattleTesterItemPanel.instance)
					{
						GUIBattleTesterItemPanel.instance.RefreshElements();
					}

					SoundManager.Play2DSound("ItemUnequip");
				}
			}


		}
	}

	//=============================================================
	// cleanup logic

	private void OnEnable()
	{
		Update();
	}
}
