/*
 * Draws a floating banner over one squad. Every frame it is moved to a canvas point above the
 * leader and refreshed with health, troops, reinforcement progress, leader cooldown, icons,
 * selection group and combat state. On Start each banner adds itself to GameGUI's shared list,
 * which IsInBoxSelect and isVisibleOnScreen serve. The squad's team decides which of the paired
 * friend and enemy backgrounds, highlights and flashes are used. BackgroundLogic stores the chosen
 * highlight and flash in fields that HighlightLogic and OnEnable then read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUISquadBanner : MonoBehaviour
{

    public Squad squad;
    public GUIHealthBar healthBar;
    /// <summary>
    /// This field is not exposed to the inspector; BackgroundLogic points it at highlightFriend or
    /// highlightEnemy, so it stays null until a squad is set.
    /// </summary>
    private GameObject highlight;
    public GUISquadBannerFlash flash;
    public Text selectionGroup;
    public Image icon;
    public GameObject lordIcon;
    public Image veterancyIcon;

    public GameObject backgroundFriend;
    public GameObject highlightFriend;
    public GUISquadBannerFlash flashFriend;

    public GameObject backgroundEnemy;
    public GameObject highlightEnemy;
    public GUISquadBannerFlash flashEnemy;

    public GUIHealthBar taskBar;

    public GUIHealthBar leaderAbilityBar;
    public Image leaderAbilityBarFillImage;

    public GameObject combatIndicator;

    /// <summary>
    /// Cached in Awake for positioning and screen rectangles; UpdateTransform reads it again.
    /// </summary>
    private RectTransform rectTransform;

    void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    void Start () {
        // The Contains check keeps the banner from being added twice if it is already in the
        // shared list.
        if(!GameGUI.instance.allSquadBanners.Contains(this)) {
            GameGUI.instance.allSquadBanners.Add(this);
        }
    }

	public void Update ()
    {
        UpdatePosition();
        // HighlightLogic runs before BackgroundLogic. On a frame where the team changes, it
        // therefore toggles the previously stored highlight, and the new one is used from the next
        // frame.
        HighlightLogic();
        SelecionGroupLogic();
        BackgroundLogic();
        HealthBarLogic();
        TaskBarLogic();
        LeaderAbilityBarLogic();
        IconLogic();
        VeterancyIconLogic();
        IndicatorLogic();
    }

    void UpdatePosition()
    {
        if(squad == null) {
            return;
        }

        Vector3 pos = squad.myTransform.position;
        float leaderHeight = 0f;
        if(squad.leader) {
            leaderHeight = squad.leader.characterHeight;
        }
        // The banner sits 3 units above the squad plus the leader's height. For example, a squad
        // at y 0 with a leader 1.8 tall puts the banner at y 4.8; without a leader only the 3 is
        // added.
        Vector3 barPos = new Vector3(pos.x, pos.y + 3f + leaderHeight, pos.z);

        rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(barPos);
    }

    void HighlightLogic()
    {
        if(highlight == null || squad == null) {
            return;
        }

        if(squad.status.isSelected || ControlManager.instance.hoverSquad == squad) {
            highlight.SetActive(true);
        } else {
            highlight.SetActive(false);
        }
    }

    void BackgroundLogic()
    {
        if(!squad) {
            return;
        }

        bool friendly = true;
        // Only Attacker counts as the enemy; every other team value shows the friendly art.
        if(squad.team == Team.Attacker) {
            friendly = false;
        }

        if(backgroundEnemy) {
            backgroundEnemy.gameObject.SetActive(!friendly);
        }
        if(backgroundFriend) {
            backgroundFriend.gameObject.SetActive(friendly);
        }
        if(friendly) {
            highlight = highlightFriend;
        } else {
            highlight = highlightEnemy;
        }
        if(friendly) {
            flash = flashFriend;
        } else {
            flash = flashEnemy;
        }
    }

    void HealthBarLogic()
    {
        if(squad == null || healthBar == null) {
            return;
        }

        // The top fill is the health ratio. The bottom fill, when the bar has one, is the troop
        // ratio; both counts are cast to float, so 7 of 10 troops gives 0.7 rather than integer 0.
        healthBar.fillTopAmount = squad.stats.health / squad.stats.maxHealth;
        if(healthBar.fillBottom) {
            healthBar.fillBottomAmount = (float)squad.troopCount / (float)squad.stats.maxTroops;
        }
        healthBar.Update();
    }

    void TaskBarLogic()
    {
        if(taskBar == null) {
            return;
        }
        bool show = false;
        float amount = 0f;
        // The bar shows only while reinforcements are queued, and its fill is progress over
        // requiredProgress; for example, 2 of 8 gives 0.25.
        if(squad != null && squad.reinforcementData.amount > 0) {
            amount = squad.reinforcementData.progress / squad.reinforcementData.requiredProgress;
            show = true;
        }
        if (show) {
            taskBar.fillTopAmount = amount;
            taskBar.Update();
            taskBar.gameObject.SetActive(true);
        } else {
            taskBar.gameObject.SetActive(false);
        }
    }

    void LeaderAbilityBarLogic()
    {
        if(leaderAbilityBar == null) {
            return;
        }
        if (squad && squad.leader != null && squad.leader.equipment.ability != null) {
            AbilityScript ability = squad.leader.equipment.ability;
            bool show = false;
            if (ability.cooldown > 0) {
                show = true;
            }
            if (show) {
                // This fill shows the recovered part of the cooldown, the inverse of the ability
                // button. For example, 4 of 10 seconds left gives 0.6 drawn in red, while a ready
                // ability shows a full green bar.
                leaderAbilityBar.fillTopAmount = 1f - (ability.cooldown / ability.cooldownTime);
            } else {
                leaderAbilityBar.fillTopAmount = 1f;
            }
            leaderAbilityBar.Update();
            if (leaderAbilityBarFillImage) {
                if (show) {
                    leaderAbilityBarFillImage.color = Color.red;
                } else {
                    leaderAbilityBarFillImage.color = Color.green;
                }
            }
            leaderAbilityBar.gameObject.SetActive(true);
        } else {
            leaderAbilityBar.gameObject.SetActive(false);
        }
    }

    void IconLogic()
    {
        if(squad == null) {
            return;
        }

        if(icon) {
            icon.sprite = squad.smallIcon;
        }
        if(lordIcon) {
            // The lord icon depends on the leader's charTypeID matching the literal "LORD".
            if(squad.leader != null && squad.leader.charTypeID == "LORD") {
                lordIcon.SetActive(true);
            } else {
                lordIcon.SetActive(false);
            }
        }
    }

    void VeterancyIconLogic() {
        if(squad == null || veterancyIcon == null) {
            return;
        }
        // The icon needs both the veterancy flag and a rank above zero; rank 0 hides it.
        if (squad.hasVeterancy && squad.stats.veterancyRank > 0) {
            veterancyIcon.sprite = squad.GetVeterancyIcon(true);
            veterancyIcon.gameObject.SetActive(true);
        } else {
            veterancyIcon.gameObject.SetActive(false);
        }
    }

    void IndicatorLogic()
    {
        if(squad == null) {
            return;
        }

        if(combatIndicator) {
            combatIndicator.SetActive(squad.status.isInCombat);
        }
    }

    void SelecionGroupLogic()
    {
        if(squad == null || selectionGroup == null) {
            return;
        }

        // A selection group of zero or below means no group and shows as blank.
        if(squad.stats.selectionGroup > 0) {
            selectionGroup.text = squad.stats.selectionGroup.ToString();
        } else {
            selectionGroup.text = string.Empty;
        }
    }

    public bool IsInBoxSelect()
    {
        if(!ControlManager.instance.isBoxSelecting) {
            return false;
        }
        // Inclusion is decided by overlap between the banner's screen rectangle and the box, not
        // by the squad's position; any partial overlap counts.
        Rect rect = GameGUI.RectTransformToScreenSpace(rectTransform);
        return rect.Overlaps(ControlManager.instance.boxSelectRect);
    }

    public bool isVisibleOnScreen() {
        // A banner that is only partly on screen still counts as visible.
        Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
        var bannerRect = GameGUI.RectTransformToScreenSpace(rectTransform);
        return bannerRect.Overlaps(screenRect);
    }

    public void UpdateTransform()
    {
        rectTransform = transform as RectTransform;
    }

    void OnEnable()
    {
        // BackgroundLogic runs first so that flash refers to the team's flash object before it is
        // hidden. Without a squad, the stored or inspector flash is hidden instead.
        BackgroundLogic();
        if(flash) {
            flash.gameObject.SetActive(false);
        }
    }
}
