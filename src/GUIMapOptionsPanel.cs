/*
 * Option bar on the map screen. Each Update copies manager state onto indicator objects: grid
 * overlay, hidden treetops and permanent bodies. It also shows or hides buttons according to
 * battle tester mode and whether an attack is running. Click handlers only flip that state on
 * WorldMapManager or GameManager and play the click sound. The indicators catch up on the next
 * Update. Awake publishes the bar as the static instance.
 */
using UnityEngine;

public class GUIMapOptionsPanel : MonoBehaviour
{
    public static GUIMapOptionsPanel instance;
    public GameObject gridOverlayIndicator;
    public GameObject toggleTreetopIndicator;
    public GameObject starWaveButton;
    public GameObject rewardsButton;

    public GameObject battleTesterItemsButton;
    public GameObject toggleTreetopButton;
    public GameObject togglePermanentBodiesButton;
    public GameObject togglePermanentBodiesIndicator;

    public GUIRewardsButtonFlash rewardFlash;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        GridOverlayButtonLogic();
        ToggleTreetopButtonLogic();
        TogglePermanentBodiesButtonLogic();
        StartWaveButtonLogic();
        UpdateButtonDisplay();
    }

    /// <summary>
    /// This runs every frame. Rewards and the treetop toggle appear only outside battle tester
    /// mode. The battle tester items button and the permanent bodies toggle appear only inside it.
    /// </summary>
    public void UpdateButtonDisplay()
    {
        if (rewardsButton)
        {
            rewardsButton.SetActive(!GameManager.instance.battleTesterMode);
        }

        if (battleTesterItemsButton)
        {
            battleTesterItemsButton.SetActive(GameManager.instance.battleTesterMode);
        }

        if (toggleTreetopButton)
        {
            toggleTreetopButton.SetActive(!GameManager.instance.battleTesterMode);
        }

        if (togglePermanentBodiesButton)
        {
            togglePermanentBodiesButton.SetActive(GameManager.instance.battleTesterMode);
        }
    }

    void GridOverlayButtonLogic()
    {
        if (gridOverlayIndicator == null)
        {
            return;
        }

        gridOverlayIndicator.gameObject.SetActive(WorldMapManager.instance.enableGridOverlay);
    }

    void StartWaveButtonLogic()
    {
        if (starWaveButton == null)
        {
            return;
        }

        bool show = true;

        // The start wave button is hidden while an attack is running and for the whole of battle
        // tester mode.
        if (InvasionManager.instance.attackInProgress || GameManager.instance.battleTesterMode)
        {
            show = false;
        }

        starWaveButton.SetActive(show);
    }

    public void ClickGridOverlay()
    {
        if (WorldMapManager.instance != null)
        {
            WorldMapManager.instance.enableGridOverlay = !WorldMapManager.instance.enableGridOverlay;
        }

        SoundManager.PlayButtonClickSound();
    }

    public void ClickToggleTreetops()
    {
        if (WorldMapManager.instance != null)
        {
            WorldMapManager.instance.ToggleTreeTops();
        }

        SoundManager.PlayButtonClickSound();
    }

    void ToggleTreetopButtonLogic()
    {
        if (toggleTreetopIndicator)
        {
            toggleTreetopIndicator.SetActive(WorldMapManager.instance.hideTreetops);
        }
    }

    public void ClickRewards()
    {
        if (GUIInGameRewardsPanel.instance != null)
        {
            GUIInGameRewardsPanel.instance.OpenPanel(false);
        }
    }

    public void ClickPermanentBodies()
    {
        // This is a static flag on GameManager, not on the instance, so the toggle is shared by
        // all code that reads it.
        GameManager.battleTesterPermanentBodies = !GameManager.battleTesterPermanentBodies;
        SoundManager.PlayButtonClickSound();
    }

    void TogglePermanentBodiesButtonLogic()
    {
        if (togglePermanentBodiesIndicator)
        {
            togglePermanentBodiesIndicator.SetActive(GameManager.battleTesterPermanentBodies);
        }
    }

    public void PlayRewardFlashAnim(bool stop = false)
    {
        if (rewardFlash == null)
        {
            return;
        }

        rewardFlash.Play(stop);
    }
    
	/// <summary>
	/// If an attack is already running, this returns before any confirmation or sound. Otherwise
	/// StartAttackWave is handed to the confirmation box together with the localized prompt, so the
	/// wave is not started here.
	/// </summary>
	public void ClickStartWave()
	{
        if (InvasionManager.instance.attackInProgress)
        {
            return;
        }

		GUIConfirmationBox.OpenBox(InvasionManager.instance.StartAttackWave, null,
			LanguageManager.GetLocalization("CONFIRM_START_WAVE"), null);

		SoundManager.PlayButtonClickSound();
	}
    
    /// <summary>
    /// Passing stop as true stops the reward flash. Unity also calls a public Reset in the editor
    /// when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        PlayRewardFlashAnim(true);
    }
}
