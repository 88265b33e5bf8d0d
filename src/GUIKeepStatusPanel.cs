/*
 * Drives the keep's health bar and damage flash each frame. The top bar follows the keep's health
 * ratio, or 0 when there is no keep. The bottom bar jumps up with the top but drains only slowly,
 * leaving a trail of recent damage. DamageFlash shows and plays the flash, and Update hides it
 * after 1.5 seconds; StopFlash ends it at once.
 */
using UnityEngine;

public class GUIKeepStatusPanel : MonoBehaviour
{
    public static GUIKeepStatusPanel instance;

    public GUIHealthBar healthBar;
    public Animation flashAnim;

    float flashDisableTimer;
    const float bottomBarSpeed = 0.3f;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        BarLogic();
        FlashLogic();
    }

    void BarLogic()
    {
        if (healthBar == null)
        {
            return;
        }

        Building keep = TownManager.instance.keep;
        if (keep != null)
        {
            healthBar.fillTopAmount = keep.stats.health / keep.stats.maxHealth;
        }
        else
        {
            healthBar.fillTopAmount = 0f;
        }

        // The bottom bar trails down to show the damage just taken.
        if (healthBar.fillTopAmount >= healthBar.fillBottomAmount)
        {
            healthBar.fillBottomAmount = healthBar.fillTopAmount;
        }
        else
        {
            // Drains 0.3 per second: after a drop from 1.0 to 0.4, the bottom bar catches up in 2
            // seconds, then snaps to the top value.
            healthBar.fillBottomAmount -= bottomBarSpeed * Time.deltaTime;
        }

        healthBar.Update();
    }

    void FlashLogic()
    {
        if (flashAnim == null)
        {
            return;
        }

        if (flashDisableTimer > 0f)
        {
            flashDisableTimer -= Time.deltaTime;
        }
        else if (flashAnim.gameObject.activeSelf)
        {
            flashAnim.gameObject.SetActive(false);
        }
    }

    public void DamageFlash()
    {
        if (flashAnim == null)
        {
            return;
        }

        flashAnim.gameObject.SetActive(true);
        flashAnim.Play();
        // Calling this again during a flash restarts the animation and resets the timer to 1.5
        // seconds.
        flashDisableTimer = 1.5f;
    }

    public void StopFlash()
    {
        flashDisableTimer = 0f;

        if (flashAnim)
        {
            flashAnim.Stop();
            flashAnim.gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        Building keep = TownManager.instance.keep;
        if (keep != null)
        {
            CameraTacticalTarget.instance.FocusTo(keep.centerPosition);
        }
    }
}
