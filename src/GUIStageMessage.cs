/*
 * Shows a stage-start banner filled from the invasion state (stage number and current boss name),
 * plays its animation and optional sound, and is hidden by deactivating its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIStageMessage : MonoBehaviour {

    public Animation anim;
    public static GUIStageMessage instance;
    public Text stageText;
    public Text bossText;

    public void ShowMessage(bool playSound = false) {
        anim.Play();
        if (stageText) {
            // Each stage spans three waves: waves 0 to 2 give floor(1 + wave/3) = stage 1, and
            // wave 3 gives stage 2.
            stageText.text = string.Format(LanguageManager.GetLocalization("START_STAGE_MESSAGE"), Mathf.FloorToInt(1f + (InvasionManager.instance.currentWave / 3f)).ToString());
        }
        if (bossText) {
            string bossName = string.Empty;
            // With no current boss the text is cleared, so an earlier boss name is not left
            // showing.
            if (InvasionManager.instance.currentBoss != null) {
                bossName = InvasionManager.instance.currentBoss.LocalizedName;
            }
            bossText.text = bossName;
        }
        if (playSound) {
            SoundManager.Play2DSound("StageStart");
        }
        gameObject.SetActive(true);



    }

    public void Hide() {
        gameObject.SetActive(false);
    }



}
