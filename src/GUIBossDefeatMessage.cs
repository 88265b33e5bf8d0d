/*
 * Shows a boss-defeated banner with the boss's icon and localized name, then plays its animation.
 * Callers use the static PlayMessage, which forwards to the instance last registered in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBossDefeatMessage : MonoBehaviour
{
    //Refs
    public static GUIBossDefeatMessage instance;
    public Animation anim;
    public Image icon;
    public Text text;

    //Mono Behavior
    //--------------

    private void Awake() {
        // Each Awake overwrites the static reference, so the most recently awakened banner is the
        // one used.
        instance = this;
    }

    //Main
    public static void PlayMessage(Squad boss) {
        if (instance == null) {
            return;
        }

        // Does nothing if no banner has registered.
        instance._PlayMessage(boss);
    }

    public void _PlayMessage(Squad boss) {
        //Null check
        if (boss == null) {
            return;
        }

        //Fill basic info
        if (icon) {
            icon.sprite = boss.icon;
        }

        if (text) {
            // The boss's localized name is inserted at the {0} slot of the localized template.
            text.text = string.Format(LanguageManager.GetLocalization("BOSS_DEFEATED_MESSAGE"), boss.LocalizedName);
        }

        //Activate
        gameObject.SetActive(true);

        if (anim) {
            anim.Play();
        }
    }

    public void Hide() {
        if (anim) {
            anim.Stop();
        }

        // Stops the animation before deactivating, so a later PlayMessage starts it from the
        // beginning.
        gameObject.SetActive(false);
    }
}
