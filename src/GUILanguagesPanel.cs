/*
 * Rebuilds the list of language buttons. RefreshElements destroys the previous instances, then
 * creates one GUILanguageElement for each non-null entry in LanguageManager's language list, fills
 * it in and keeps it in elements for the next clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUILanguagesPanel : MonoBehaviour
{
    public Transform elementHolder;
    public GUILanguageElement elementPrefab;
    public List<GUILanguageElement> elements = new List<GUILanguageElement>();

    public void RefreshElements()
    {
        // Clears first, so calling RefreshElements again replaces the buttons instead of adding
        // more, even when the return below skips rebuilding.
        ClearElements();

        if (elementPrefab == null 
            || elementHolder == null)
        {
            return;
        }

        foreach (var languageData in LanguageManager.instance.languageList)
        {
            if (languageData == null)
            {
                continue;
            }

            GUILanguageElement element = Instantiate(elementPrefab, elementHolder);
            element.languageData = languageData;
            element.UpdateDisplay();
            element.transform.SetParent(elementHolder, false);
            elements.Add(element);
        }
    }

    void ClearElements()
    {
        foreach (var element in elements)
        {
            if (element == null)
            {
                continue;
            }

            Destroy(element.gameObject);
        }

        elements.Clear();
    }
}
