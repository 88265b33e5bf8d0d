/*
 * Shows one resource's amount and icon. The amount comes from a fixed custom value, the town's
 * stock, or an assigned ResourceData, checked in that order. UpdateInfo is called from outside to
 * refresh the text, icon and visibility, while Update only re-runs the comparison colouring every
 * frame. With compareToTown set, the text turns reddish when the town holds less than the
 * displayed amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIResourceInfo : MonoBehaviour
{
    public ResourceType resourceType;
    public Text amount;
    public Image icon;
    public bool useCustom;
    public int customAmount;
    public bool townAmount;
    public ResourceData resourceData;
    public bool hideOnNoAmount;
    public bool compareToTown;

    public TooltipElement toolTipElement;

    private const string nullString = "---";
    /// <summary>
    /// This is the colour restored when the town has enough. It is fixed at white and is not read
    /// from the text's inspector colour.
    /// </summary>
    Color baseTextColor = Color.white;

    public void Start()
    {
        if (toolTipElement) {
            toolTipElement.description = ResourceData.GetResourceDescription(resourceType);
            toolTipElement.title = ResourceData.GetResourceName(resourceType);
        }
    }

    public void Update() {
        UpdateCompareToTown();
    }

    public void UpdateInfo() {
        UpdateIcon();
        int amount = GetAmount();
        if (this.amount) 
        {
            // Hide resource amount in battle tester mode
            if (townAmount && GameManager.instance.battleTesterMode) {
                this.amount.text = nullString;
            } else {
                this.amount.text = amount.ToString();
            }
        }
        if (hideOnNoAmount) {
            // Zero or negative amounts hide the whole object. Once it is inactive, Unity stops
            // calling its Update, but an outside call to UpdateInfo can activate it again.
            if (amount <= 0) {
                gameObject.SetActive (false);
            } else {
                gameObject.SetActive (true);
            }
        }
        UpdateCompareToTown();
    }

    void UpdateCompareToTown() {
        if (!compareToTown || this.amount == null) {
            return;
        }
        int amount = GetAmount();
        bool enoughInTown = true;
        // The town stock is compared with whatever GetAmount returns. For example, an amount of 50
        // against a stock of 30 turns the text red. With townAmount set, the stock is compared
        // with itself.
        if (TownManager.instance.resources.GetResourceAmount(resourceType) < amount) {
            enoughInTown = false;
        }
        if (enoughInTown) {
            this.amount.color = baseTextColor;
        } else {
            this.amount.color = new Color(1.0f, 0.4f, 0.4f);
        }
    }

    public void UpdateIcon() {
        // Custom entries keep the sprite assigned in the inspector.
        if (useCustom) {
            return;
        }
        if (icon) {
            icon.sprite = ResourceData.GetResourceIcon(resourceType);
        }
    }

    int GetAmount() {
        if (useCustom) {
            return customAmount;
        }
        // Falls back to zero when neither the town nor a ResourceData source is selected.
        int amount = 0;
        if (townAmount) {
            amount = TownManager.instance.resources.GetResourceAmount(resourceType);
        } else if (resourceData != null) {
            amount = resourceData.GetResourceAmount(resourceType);
        }
        return amount;
    }

}
