/*
 * Acts as one entry in the manual's section list: whenever it is enabled, and again each frame, it
 * lights its indicator while the manual's active section has its type, and a click opens that
 * section.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManualListElement : MonoBehaviour
{
    public TutorialBookSectionType sectionType;

    public GameObject activeIndicator;

    public bool isActiveSection
    {
        get
        {
            if(GUIManual.instance && GUIManual.instance.activeSection != null && GUIManual.instance.activeSection.sectionType == sectionType)
            {
                return true;
            }

            return false;
        }
    }

    void Update()
    {
        IndicatorLogic();
    }

    void IndicatorLogic()
    {
        if(activeIndicator == null)
        {
            return;
        }

        activeIndicator.SetActive(isActiveSection);
        
    }

    public void OnClick()
    {
        // Clicking the section that is already open does nothing, so the section is not reset to
        // its first page and no sound plays.
        if(isActiveSection)
        {
            return;
        }

        if(GUIManual.instance)
        {
            GUIManual.instance.OpenSection(sectionType);
        }

        SoundManager.Play2DSound("ManualClickSection");
    }

    void OnEnable()
    {
        IndicatorLogic();
    }
}
