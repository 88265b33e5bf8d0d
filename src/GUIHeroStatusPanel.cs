/*
 * Keeps three parallel lists: squads, their icon elements, and each icon's health bar.
 * SpawnElement appends to all three and RemoveElement removes from all three, so an index means
 * the same squad in each. Each frame, entries whose squad or element is gone are dropped and the
 * rest get a fresh icon and bars. Clicking a hovered icon selects that squad and focuses the
 * camera on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// One element per player hero squad; the element is an icon with a GUIHealthBar child.
public class GUIHeroStatusPanel : MonoBehaviour
{
    public static GUIHeroStatusPanel instance;

    public Image elementPrefab;
    public Transform elementHolder;

    List<Squad> squads = new List<Squad>();
    List<Image> elements = new List<Image>();
    List<GUIHealthBar> bars = new List<GUIHealthBar>();

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Walks backwards so RemoveElement can remove at i without skipping the next entry.
        for (int i = squads.Count - 1; i >= 0; i--)
        {
            Squad squad = squads[i];
            if (squad == null || elements[i] == null)
            {
                RemoveElement(i);
                continue;
            }

            Image element = elements[i];
            element.sprite = squad.smallIcon;

            if (bars[i])
            {
                // A squad with health 30 of maxHealth 120 fills the top bar to 0.25.
                bars[i].fillTopAmount = squad.stats.health / squad.stats.maxHealth;
                if (bars[i].fillBottom)
                {
                    bars[i].fillBottomAmount = (float)squad.troopCount / (float)squad.stats.maxTroops;
                }
                // Pushed the same frame instead of waiting for the bar's own Update.
                bars[i].Update();
            }

            if (GameGUI.instance.hoverObject == element.gameObject && Input.GetMouseButtonDown(0))
            {
                ControlManager.instance.SelectSingleSquad(squad);
                CameraTacticalTarget.instance.FocusTo(squad.myTransform.position);
            }
        }
    }

    public void SpawnElement(Squad squad)
    {
        if (squad == null || squads.Contains(squad) || elementPrefab == null || elementHolder == null)
        {
            return;
        }

        Image element = Instantiate(elementPrefab, elementHolder);
        element.gameObject.SetActive(true);
        element.sprite = squad.smallIcon;

        squads.Add(squad);
        elements.Add(element);
        // This is null if the element has no bar child; Update checks it before use.
        bars.Add(element.GetComponentInChildren<GUIHealthBar>());
    }

    void RemoveElement(int i)
    {
        if (elements[i])
        {
            Destroy(elements[i].gameObject);
        }

        squads.RemoveAt(i);
        elements.RemoveAt(i);
        bars.RemoveAt(i);
    }

    public void ClearElements()
    {
        for (int i = squads.Count - 1; i >= 0; i--)
        {
            RemoveElement(i);
        }
    }
}
