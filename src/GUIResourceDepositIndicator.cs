/*
 * SpawnIndicator creates an indicator only in tactical mode, from GameGUI's prefab and holder. It
 * anchors the indicator to a world point and registers it in GameGUI's list. Update then lifts the
 * indicator above that point on the canvas, fades the icon and text linearly, and destroys it
 * after duration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

// "+amount" with the resource icon that rises over a world position and fades out.
public class GUIResourceDepositIndicator : MonoBehaviour
{
    public Image icon;
    public Text amountText;
    public float duration = 2f;
    public float riseSpeed = 30f;

    Vector3 anchor;
    float timer;
    RectTransform rectTransform;

    public static GUIResourceDepositIndicator SpawnIndicator(ResourceType resourceType, int amount, Building building = null, Vector3 pos = default(Vector3))
    {
        GameGUI gui = GameGUI.instance;
        if (gui == null || gui.resourceDepositIndicatorPrefab == null || gui.resourceDepositIndicatorHolder == null
            || ControlManager.instance.controlMode != ControlMode.TacticalMode)
        {
            return null;
        }

        // Without a position or building the delivery counts for the whole town, shown at the keep.
        Vector3 anchor;
        // A position of exactly Vector3.zero counts as not given, so a real point at the origin
        // falls through to the building or keep.
        if (pos != Vector3.zero)
        {
            anchor = pos;
        }
        else if (building != null)
        {
            anchor = building.centerPosition;
        }
        else if (TownManager.instance.keep != null)
        {
            anchor = TownManager.instance.keep.centerPosition;
        }
        else
        {
            return null;
        }

        GUIResourceDepositIndicator indicator = Instantiate(gui.resourceDepositIndicatorPrefab, gui.resourceDepositIndicatorHolder);
        indicator.gameObject.SetActive(true);
        indicator.anchor = anchor;
        if (indicator.icon)
        {
            indicator.icon.sprite = ResourceData.GetResourceIcon(resourceType);
        }
        if (indicator.amountText)
        {
            indicator.amountText.text = "+" + amount;
        }
        // Placed at spawn, so its first drawn frame is already at the anchor.
        indicator.Follow();

        gui.allResourceDepositIndicators.Add(indicator);
        return indicator;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= duration)
        {
            Destroy(gameObject);
            return;
        }

        Follow();

        // With duration 2 and timer 0.5, alpha is 0.75, and at riseSpeed 30 the indicator has
        // risen 15 canvas units.
        float alpha = 1f - timer / duration;
        if (icon)
        {
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, alpha);
        }
        if (amountText)
        {
            amountText.color = new Color(amountText.color.r, amountText.color.g, amountText.color.b, alpha);
        }
    }

    void Follow()
    {
        if (rectTransform == null)
        {
            rectTransform = (RectTransform)transform;
        }

        // The rise is added to the anchor's current canvas point, so the indicator stays over its
        // world spot as the camera moves.
        rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(anchor) + Vector3.up * riseSpeed * timer;
    }
}
