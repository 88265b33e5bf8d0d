/*
 * Drives the resolution dropdown. UpdatePanel, which the options screen calls every frame,
 * refreshes the current-resolution label, closes the list on a right click and relabels the live
 * elements. ShowResolutionElements builds one GUIResolutionElement for each distinct width and
 * height in Screen.resolutions, highest first. HideResolutionElements destroys those elements and
 * hides the list panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GUIResolutionOptionsPanel : MonoBehaviour
{
    public GUIResolutionElement resolutionElementPrefab;
    public RectTransform resolutionElementHolder;
    public RectTransform resolutionElementsPanel;
    public Text currentResolutionText;

    public List<GUIResolutionElement> resolutionElements = new List<GUIResolutionElement>();


    // Public Methods //
    public void UpdatePanel()
    {
        // Update Current Resolution Text //
        if (currentResolutionText)
        {
            currentResolutionText.text = OptionsManager.instance.resolution.width + " x " + OptionsManager.instance.resolution.height;
        }

        // Hide Resolution Elements #
        if (Input.GetMouseButtonDown(1))
        {
            // A right mouse press anywhere closes the open list.
            HideResolutionElements();
        }

        // Update Elements //
        UpdateElements();
    }

    // Events //
    public void OnClick()
    {
        ShowResolutionElements();
    }

    void UpdateElements()
    {
        foreach (var e in resolutionElements)
        {
            if (e)
            {
                e.UpdateElement();
            }
        }
    }

    // Private Methods //
    public void ShowResolutionElements()
    {
        if (resolutionElementPrefab == null
            || resolutionElementHolder == null
            || resolutionElementsPanel == null)
        {
            return;
        }

        // An active holder is treated as an already open list, so a second click leaves it as it
        // is.
        if (resolutionElementHolder.gameObject.activeInHierarchy)
        {
            return;
        }

        ClearResolutionElements();

        // Generate A List Of Clean Resolutions //
        var resolutions = Screen.resolutions.ToList();

        // Remove Duplicates //
        List<Resolution> cleanResolutions = new List<Resolution>();
        foreach (var addRes in resolutions)
        {
            // Screen.resolutions can list the same size at several refresh rates; only the first
            // entry for each width and height is kept, so 1920x1080 at 60 and at 144 Hz becomes a
            // single entry.
            if (cleanResolutions.Any(obj => obj.width == addRes.width && obj.height == addRes.height))
            {
                continue;
            }

            cleanResolutions.Add(addRes);
        }

        // Create Options //
        if (cleanResolutions.Count > 0)
        {
            // Reverse To Display Highest Resolution First //
            cleanResolutions.Reverse();

            // Generate Options //
            foreach (var r in cleanResolutions)
            {
                GUIResolutionElement element = Instantiate(resolutionElementPrefab, resolutionElementHolder);
                element.transform.SetParent(resolutionElementHolder, false);
                element.resolution = r;
                // The refresh rate comes from the current setting rather than the kept entry, so
                // picking a size keeps the refresh rate already in use.
                element.resolution.refreshRate = OptionsManager.instance.resolution.refreshRate;
                element.UpdateElement();
                // This back reference lets the element's click close this list.
                element.resolutionPanel = this;
                resolutionElements.Add(element);
            }

            // Show Panel //
            resolutionElementsPanel.gameObject.SetActive(true);
        }
    }

    void ClearResolutionElements()
    {
        foreach (var element in resolutionElements)
        {
            if (element)
            {
                Destroy(element.gameObject);
            }
        }

        // Emptied so the next build starts with no elements.
        resolutionElements.Clear();
    }

    public void HideResolutionElements()
    {
        ClearResolutionElements();

        if (resolutionElementsPanel)
        {
            resolutionElementsPanel.gameObject.SetActive(false);
        }
    }
}
