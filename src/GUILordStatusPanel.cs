/*
 * HUD panel for the lord's squad, refreshed every frame. The top fill of the health bar is health
 * over max health and the bottom fill is troops over max troops. Both fills are zero and the dead
 * indicator shows when TownManager has no lord squad. A combat indicator image flashes while the
 * squad is in combat. Awake publishes the panel as the static instance. Clicking selects the squad
 * and moves the tactical camera to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILordStatusPanel : MonoBehaviour
{
    public static GUILordStatusPanel instance;
    public GUIHealthBar healthBar;
    public GameObject deadIndicator;

	public bool combatIndicatorActive = false; //is set to true while lord is in combat	
	public Image combatIndicatorImage;
	bool combatIndicatorRaise; //flash indicator bright then fade
	const float combatIndicatorMaxAlpha = 0.5f;
	const float combatIndicatorFlashSpeed = 1;
		        
    /// <summary>
    /// This reads TownManager on every access, so the panel always reflects the current lord squad.
    /// </summary>
    Squad lordSquad
    {
        get { return TownManager.instance.lordSquad; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        Squad squad = lordSquad;

        DamageIndicatorLogic();

        if (healthBar)
        {
            if (squad != null)
            {
                healthBar.fillTopAmount = squad.stats.health / squad.stats.maxHealth;
                // The float casts prevent integer division: 7 troops of 10 gives 0.7 rather than
                // 0.
                healthBar.fillBottomAmount = (float)squad.troopCount / (float)squad.stats.maxTroops;
            }
            else
            {
                healthBar.fillTopAmount = 0f;
                healthBar.fillBottomAmount = 0f;
            }

            healthBar.Update();
        }

        if (deadIndicator)
        {
            if (squad == null)
            {
                deadIndicator.SetActive(true);
            }

            else
            {
                deadIndicator.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Alpha climbs at 1 per second from 0 to the 0.5 cap, then falls back to 0, and a new climb
	/// starts only if the squad is still in combat. Out of combat the image just fades to 0. Each
	/// half takes about 0.5 s, so a full flash lasts about one second.
	/// </summary>
	void DamageIndicatorLogic()
	{
		if (combatIndicatorImage == null)
		{
			return;
		}

		if (lordSquad && lordSquad.status.isInCombat)
		{
			combatIndicatorActive = true;
		}
		else
		{
			combatIndicatorActive = false;
		}

		float currentAlpha = combatIndicatorImage.color.a;

		float newAlpha = currentAlpha - combatIndicatorFlashSpeed * Time.deltaTime;

		// newAlpha is chosen from the flag as it stood last frame, so the direction flips a frame
		// late and alpha can overshoot 0.5 by one step. The clamp keeps it within 0 to 1.
		if (combatIndicatorRaise)
		{
			newAlpha = currentAlpha + combatIndicatorFlashSpeed * Time.deltaTime;
		}

		newAlpha = Mathf.Clamp(newAlpha, 0f, 1f);

		if (currentAlpha <= 0f && combatIndicatorActive)
		{
			combatIndicatorRaise = true;
		}

		if (currentAlpha >= combatIndicatorMaxAlpha)
		{
			combatIndicatorRaise = false;
		}

		combatIndicatorImage.color = new Color(combatIndicatorImage.color.r,
		                                       combatIndicatorImage.color.g,
		                                       combatIndicatorImage.color.b,
		                                       newAlpha);
	}

    public void OnClick()
    {
        if (lordSquad != null)
        {
            ControlManager.instance.SelectSingleSquad(lordSquad);
            CameraTacticalTarget.instance.FocusTo(lordSquad.myTransform.position);
        }
    }
}
