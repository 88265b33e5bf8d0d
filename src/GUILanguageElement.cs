/*
 * One entry in the language list. UpdateDisplay writes the assigned language's name into the
 * label, OnClick makes that language active through LanguageManager, and Update shows the selected
 * indicator each frame when this entry matches the active language.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUILanguageElement : MonoBehaviour
{
    public LanguageData languageData;
    public GameObject selectedIndicator;
    public Text languageName;

    void Update()
    {
        // Update Visuals //
        SelectedIndicatorLogic();
    }

    // Private Methods //
    public void SelectedIndicatorLogic()
    {
        if (selectedIndicator == null)
        {
            return;
        }

        // Stays false when no language is assigned, so the indicator is hidden.
        bool showSelectedIndicator = false;
        if (languageData != null)
        {
            // active language displayed on element
            if (LanguageManager.instance.activeLanguage == languageData)
            {
                showSelectedIndicator = true;
            }
            // manager using default language and default language element being displayed on element
            if (LanguageManager.instance.activeLanguage == LanguageManager.instance.defaultLanguage && languageData.languageName == LanguageManager.instance.activeLanguage.languageName)
            {
                // Also counts as selected when the default language is active and this entry has
                // the same name, even if it holds a different LanguageData object from the
                // default.
                showSelectedIndicator = true;
            }
        }

        if (showSelectedIndicator)
        {
            selectedIndicator.gameObject.SetActive(true);
        }
        else
        {
            selectedIndicator.gameObject.SetActive(false);
        }
    }

    // Public Methods //
    public void UpdateDisplay()
    {
        if (languageData == null)
        {
            return;
        }

        // Update Language Name Text //
        if (languageName != null)
        {
            languageName.text = languageData.languageName;
        }
    }

    // Events //
    public void OnClick()
    {
        // Clicks do nothing until a language is assigned.
        if (languageData == null)
        {
            return;
        }

        LanguageManager.SetLanguage(languageData);
    }
}
