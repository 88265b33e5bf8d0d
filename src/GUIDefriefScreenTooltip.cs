/*
 * Fills a tooltip's title and description every frame from whatever is under the pointer. A
 * hovered item element or a slot holding an item shows that item's localized name and description.
 * An empty slot shows its slot type's localized name and description. Anything else shows empty
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDefriefScreenTooltip : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;

	//MonoBehavior
	//---------------------------

    private void Update() {
        UpdateDisplay();
    }

    //Main
    //------------------

    public void UpdateDisplay() {
        // Rebuilt every frame from GameGUI.hoverObject, with no change check.
        LordItem hoverItem = GetHoverItem();

        // Both generic strings are computed even when a hover item exists; they are used only when
        // it does not.
        string genericTitle = GetSlotText();
        string genericDesc = GetSlotText(true);

        if (titleText) {
            if (hoverItem) {
                titleText.text = hoverItem.LocalizedName;
			}
            else {
                titleText.text = genericTitle;
            }
        }

        if (descriptionText) {
            if (hoverItem) {
                descriptionText.text = hoverItem.LocalizedDescription;
			}
            else {
                descriptionText.text = genericDesc;
            }
        }
    }

	//Hover Element Display
	//----------------------------

	private LordItem GetHoverItem() {
        // An item element takes priority over a slot when an object has both components.
        if (GameGUI.instance.hoverObject != null) {
            GUILordItemElement itemElement = GameGUI.instance.hoverObject.GetComponent<GUILordItemElement>();
            if (itemElement) {
                return itemElement.item;
			}
            else {
                GUILordItemSlot itemSlot = GameGUI.instance.hoverObject.GetComponent<GUILordItemSlot>();
                if (itemSlot) {
                    // This can still be null for an empty slot, which makes UpdateDisplay use the
                    // slot-type text.
                    return itemSlot.item;
                }
            }
        }
        return null;
    }

    private string GetSlotText(bool description = false) {
        string slotText = string.Empty;

        // Returns an empty string when nothing is hovered, which clears both texts.
        if (GameGUI.instance.hoverObject == null) {
            return slotText;
		}

        GUILordItemSlot itemSlot = GameGUI.instance.hoverObject.GetComponent<GUILordItemSlot>();
        if (itemSlot != null) {
            if (itemSlot.item != null) {
                if (description) {
                    slotText = itemSlot.item.LocalizedDescription;
                }
                else {
                    slotText = itemSlot.item.LocalizedName;
                }
			}
            else {
                // An empty slot falls back to localization keys built from its itemType.
                if (description) {
                    slotText = LanguageManager.GetLocalization(LordItem.GetItemSlotDesc(itemSlot.itemType));
				}
                else {
                    slotText = LanguageManager.GetLocalization(LordItem.GetItemSlotName(itemSlot.itemType));
                }
            }
		}

        return slotText;
	}
}
