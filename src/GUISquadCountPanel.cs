/*
 * Shows the player's active squad count against the maximum and can play a flash animation. Awake
 * stores the latest instance in a static field, so other code can call the static Flash without
 * holding a reference. If no panel exists, Flash does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISquadCountPanel : MonoBehaviour
{
    public static GUISquadCountPanel instance;
    public Text text;
    public Color colorEqual;
    public Color colorOver;
    public Animation flashAnim;

    private float flashDisableTimer;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if(text) {
            Color col = Color.white;
            int count = EntityManager.instance.activePlayerSquadCount;
            // The count is white below the limit, colorEqual exactly at the limit and colorOver
            // above it; for example, 8 of 8 uses colorEqual.
            if(count == EntityManager.instance.maxActiveSquads) {
                col = colorEqual;
            } else if(count > EntityManager.instance.maxActiveSquads) {
                col = colorOver;
            }
            text.text = TextTools.ApplyColor(EntityManager.instance.activePlayerSquadCount.ToString(), col) + " / " + EntityManager.instance.maxActiveSquads;
        }

        if(flashAnim) {
            // Counts down from the 1.5 seconds that _Flash sets, then hides the flash object until
            // the next flash.
            if(flashDisableTimer > 0f) {
                flashDisableTimer -= Time.deltaTime;
            }else {
                flashAnim.gameObject.SetActive(false);
            }
        }
    }

    public static void Flash()
    {
        if (instance) {
            instance._Flash();
        }
    }

    public void _Flash()
    {
        if(flashAnim == null) {
            return;
        }
        flashAnim.gameObject.SetActive(true);
        flashAnim.Play();
        flashDisableTimer = 1.5f;
    }

}
