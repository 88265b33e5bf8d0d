/*
 * Drives drag-and-drop on the lord loadout screen, as a singleton that slots, elements and the
 * tooltip read. Each frame it finds the element and slot under the cursor. It then handles
 * dropping an available item onto a slot or the discard panel, and dragging an equipped slot to
 * swap, discard or unequip. Last it updates the drag icon, discard highlight, right-click unequip
 * and empty-inventory panel. Equipping and unequipping move items between the player's available
 * list and lord inventory, then rebuild the available items panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUILordLoadoutPanel: MonoBehaviour 
{
	public static GUILordLoadoutPanel instance;

	public Image dragIcon;
	public RectTransform dragIconTrans;
	public LordItem dragItem;
	public GUILordItemSlot dragSlot;
	public GUILordItemSlot hoverItemSlot;
	public GUILordItemElement hoverItemElement;
	public GUILordAvailableItemsPanel availableItemsPanel;
	public GameObject discardPanel;
	public GameObject discardIndicator;
	/// <summary>
	/// Set by DiscardLogic, which runs after both drag handlers, so drops read the previous frame's
	/// value.
	/// </summary>
	private bool discardHover;
	public GameObject noItemsPanel;
	
	//=============================================================
	// general functions

	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		// Hover lookups run first so this frame's drag handlers use the current hover targets.
		UpdateHoverItemElement();
		UpdateHoverItemSlot();
		DragDropLogic();
		DragDropSlotLogic();
		DragIconLogic();
		DiscardLogic();
		RemoveItemLogic();
		NoItemsPanelLogic();

		GiveItemsCheatLogic();
    }

	//=============================================================
	// update logic

	// hover item slot logic, which item slot the cursor is hovering on
	private void UpdateHoverItemSlot()
	{
		if(GameGUI.instance.hoverObject == null)
		{
			hoverItemSlot = null;
			return;
		}

		hoverItemSlot = GameGUI.instance.hoverObject.GetComponent<GUILordItemSlot>();
	}

	// hover item element logic, which item element the cursor is hovering over
	private void UpdateHoverItemElement()
	{
		if(GameGUI.instance.hoverObject == null)
		{
			hoverItemElement = null;
			return;
		}

		hoverItemElement = GameGUI.instance.hoverObject.GetComponent<GUILordItemElement>();
	}

	// drag icon logic
	private void DragIconLogic()
	{
		if(dragIcon == null || dragIconTrans == null)
		{
			return;
		}

		if(dragItem != null || dragSlot != null)
		{
			if(dragItem != null)
			{
				dragIcon.sprite = dragItem.icon;
			}
			else if(dragSlot != null && dragSlot.item != null)
			{
				dragIcon.sprite = dragSlot.item.icon;
			}
			dragIconTrans.position = Input.mousePosition;
			dragIconTrans.gameObject.SetActive(true);
		}
		else
		{
			dragIconTrans.gameObject.SetActive(false);
		}
	}

	// drag drop logic
	private void DragDropLogic()
	{
		LordItem hoverItem = null;

		// check if hover on can drag
		if(dragItem == null && hoverItemElement != null)
		{
			hoverItem = hoverItemElement.item;
		}

		// start dragging
		if(hoverItem != null && Input.GetMouseButtonDown(0))
		{
			dragItem = hoverItem;
		}

		// stop dragging and check for drop logic
		if(dragItem != null && Input.GetMouseButtonUp(0))
		{
			UpdateHoverItemSlot();

			// drop on item slot
			if(hoverItemSlot != null && hoverItemSlot.item != dragItem && hoverItemSlot.itemType == dragItem.itemType)
			{
				if(hoverItemSlot.item != null)
				{
					PlayerManager.instance.AddAvailableLordItem(hoverItemSlot.item, true);
				}
				PlayerManager.instance.RemoveAvailalbeLordItem(dragItem, true);
				PlayerManager.instance.lordInventory.EquipItem(dragItem, hoverItemSlot.slotIndex);

				if(availableItemsPanel)
				{
					availableItemsPanel.RefreshElements();
				}

				SoundManager.Play2DSound("ItemEquip");
			}
			// drop on discard panel
			else if(discardHover)
			{
				PlayerManager.instance.RemoveAvailalbeLordItem(dragItem, true);

				if(availableItemsPanel)
				{
					availableItemsPanel.RefreshElements();
				}

				SoundManager.Play2DSound("ItemDiscard");
			}

			// Cleared on every left release, so releasing anywhere else just cancels the drag.
			dragItem = null;
		}
	}

	// drag drop slot logic
	private void DragDropSlotLogic()
	{
		if(dragSlot != null)
		{
			if(dragSlot.item == null)
			{
				dragSlot = null;
			}
		}

		// not allowing dragslot on dragging item
		if(dragItem != null)
		{
			dragSlot = null;
		}

		if(dragSlot == null && hoverItemSlot != null && hoverItemSlot.item != null)
		{
			if(Input.GetMouseButtonDown(0))
			{
				dragSlot = hoverItemSlot;
			}
		}

		if(dragSlot != null)
		{
			if(Input.GetMouseButtonUp(0))
			{
				// if dropping on itself, do nothing
				if(hoverItemSlot == dragSlot)
				{
				}
				else if(discardHover)
				{
					// Discarding from a slot removes the item from the inventory without returning
					// it to the available list.
					PlayerManager.instance.lordInventory.RemoveItemFromSlot(dragSlot.itemType, dragSlot.slotIndex);
				}
				// swap if dropping onto item slot of the same type
				else if(hoverItemSlot != null && hoverItemSlot.itemType == dragSlot.itemType)
				{
					// Both items are read before either write, so the second equip uses the
					// original contents; an empty target swaps null into the source slot.
					LordItem dragSlotItem = dragSlot.item;
					LordItem hoverSlotItem = hoverItemSlot.item;

					PlayerManager.instance.lordInventory.EquipItemToSlot(hoverItemSlot.itemType, hoverItemSlot.slotIndex, dragSlotItem);
					PlayerManager.instance.lordInventory.EquipItemToSlot(dragSlot.itemType, dragSlot.slotIndex, hoverSlotItem);

					SoundManager.Play2DSound("ItemEquip");
				}
				// dropping outside panel, unequip
				else if(hoverItemSlot == null)
				{
					PlayerManager.instance.lordInventory.RemoveItemFromSlot(dragSlot.itemType, dragSlot.slotIndex);
					PlayerManager.instance.AddAvailableLordItem(dragSlot.item, true);

					if(availableItemsPanel)
					{
						availableItemsPanel.RefreshElements();
					}

					SoundManager.Play2DSound("ItemUnequip");
				}

				// A release over a slot of another type matches no branch and only ends the drag.
				dragSlot = null;
			}
		}
	}

	// right click remove item logic
	private void RemoveItemLogic()
	{
		if(hoverItemSlot == null || dragItem != null)
		{
			return;
		}

		if(Input.GetMouseButtonDown(1))
		{
			// The item is read before removal so it can be returned to the available list; on an
			// empty slot it is null and no sound plays.
			LordItem prevItem = hoverItemSlot.GetItem();
			PlayerManager.instance.lordInventory.RemoveItemFromSlot(hoverItemSlot.itemType, hoverItemSlot.slotIndex);
			PlayerManager.instance.AddAvailableLordItem(prevItem, true);

			if(availableItemsPanel)
			{
				availableItemsPanel.RefreshElements();
			}

			if(prevItem != null)
			{
				SoundManager.Play2DSound("ItemUnequip");
			}
		}
	}

	// discard logic
	private void DiscardLogic()
	{
		if(discardPanel == null)
		{
			discardHover = false;
			return;
		}

		if(GameGUI.instance.hoverObject == discardPanel)
		{
			discardHover = true;
		}
		else
		{
			discardHover = false;
		}

		// discard indicator
		if(discardIndicator)
		{
			bool indicatorMode = false;

			// The discard highlight shows only while something is dragged over the panel.
			if(dragItem != null || dragSlot != null)
			{
				if(discardHover)
				{
					indicatorMode = true;
				}
			}

			discardIndicator.SetActive(indicatorMode);
		}
	}

	// no items panel logic
	private void NoItemsPanelLogic()
	{
		if(noItemsPanel == null)
		{
			return;
		}

		bool activeMode = false;

		// Shown only when the available list and the equipped inventory are both empty.
		if(PlayerManager.instance.availableLordItems.Count <= 0 
			&& PlayerManager.instance.lordInventory.GetAllItems().Count <= 0)
		{
			activeMode = true;
		}

		noItemsPanel.SetActive(activeMode);
	}

	//=============================================================
	// cleanup logic

	private void OnEnable()
	{
		// start fresh
		dragItem = null;
		dragSlot = null;
		// Runs one pass of frame logic with both drags cleared, then calls
		// ClearLordInventoryToList before redrawing the available panel from the player's list.
		Update();
		PlayerManager.instance.ClearLordInventoryToList();
		if(availableItemsPanel)
		{
			availableItemsPanel.RefreshElements();
		}
	}

	private void GiveItemsCheatLogic()
	{
		// With cheats enabled, pressing C replaces the available list with every lord item prefab.
		if(GameManager.instance.enableCheats)
		{
			if(Input.GetKeyDown(KeyCode.C))
			{
				PlayerManager.instance.availableLordItems.Clear();
				PlayerManager.instance.availableLordItems.AddRange(Global.instance.items.lordItemPrefabs);
				availableItemsPanel.RefreshElements();
			}
		}
	}
}
