using UnityEngine;

public class GUIInGameRewardsPanel : MonoBehaviour
{
    // Assigned by GameGUI, since the panel starts inactive.
    public static GUIInGameRewardsPanel instance;

    public static bool isActive
    {
        get { return instance && instance.gameObject.activeInHierarchy; }
    }

    public GUIDebriefScreenRewardPanel rewardPanel;
    public GUILordAvailableItemsPanel itemInventoryPanel;

    int prevRewardCount;

    void Update()
    {
        // The reward panel refreshes only the debrief's inventory list when an item is taken, so
        // this one follows the reward count.
        int count = TownManager.instance.rewardList.Count;
        if (count != prevRewardCount)
        {
            prevRewardCount = count;
            if (itemInventoryPanel)
            {
                itemInventoryPanel.RefreshElements();
            }
        }
    }

    public void OpenPanel(bool silent)
    {
        gameObject.SetActive(true);

        if (rewardPanel)
        {
            rewardPanel.victoryPanel = true;
            rewardPanel.RefreshElements();
        }

        if (itemInventoryPanel)
        {
            itemInventoryPanel.RefreshElements();
        }

        prevRewardCount = TownManager.instance.rewardList.Count;

        if (GUIMapOptionsPanel.instance)
        {
            GUIMapOptionsPanel.instance.PlayRewardFlashAnim(true);
        }

        if (!silent)
        {
            SoundManager.PlayButtonClickSound();
        }
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
