/*
 * Keeps a banner heightOffset units above a neutral camp on the canvas. Each frame it refreshes
 * the camp's name, reward icon, reward amount and defender health, and it destroys itself once the
 * camp is gone. On Start it registers once in GameGUI's banner list.
 */
using UnityEngine;
using UnityEngine.UI;

// Never deactivates itself: MysteriousCave shows and hides it.
public class GUINeutralCampBanner : MonoBehaviour
{
    public NeutralCamp neutralCamp;

    public Text nameText;
    public Image rewardIcon;
    public Text rewardAmountText;
    public GUIHealthBar healthBar;
    public float heightOffset = 5f;

    RectTransform rectTransform;

    void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    void Start()
    {
        // The Contains check keeps a banner from being listed twice.
        if (!GameGUI.instance.allNeutralCampBanners.Contains(this))
        {
            GameGUI.instance.allNeutralCampBanners.Add(this);
        }
    }

    // Public: the camp draws the banner as soon as it spawns it.
    public void Update()
    {
        if (neutralCamp == null)
        {
            Destroy(gameObject);
            return;
        }

        if (rectTransform == null)
        {
            rectTransform = (RectTransform)transform;
        }
        // Redrawn every frame so the banner stays on the camp as the camera moves.
        rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(neutralCamp.transform.position + Vector3.up * heightOffset);

        if (nameText)
        {
            nameText.text = neutralCamp.localizedName;
        }

        if (rewardIcon)
        {
            rewardIcon.sprite = ResourceData.GetResourceIcon(neutralCamp.stats.rewardType);
        }

        if (rewardAmountText)
        {
            rewardAmountText.text = neutralCamp.stats.rewardAmount.ToString();
        }

        if (healthBar)
        {
            // GUIHealthBar clamps this value, so anything above 1 shows a full bar.
            healthBar.fillTopAmount = neutralCamp.stats.defenderHealthPercent;
            healthBar.Update();
        }
    }
}
