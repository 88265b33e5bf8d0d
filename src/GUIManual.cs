/*
 * Runs the in-game manual window: it keeps a static reference to itself, switches which section is
 * shown, and each frame refreshes the page counter, the localized section title and the tooltip
 * while watching for Escape. OpenManual shows the requested section before activating the window.
 * CloseManual hides every section and the tooltip before deactivating it. Section list entries
 * call back into the shared instance to change section, so one live manual is expected at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIManual : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened manual.
    /// </summary>
    public static GUIManual instance;

    /// <summary>
    /// False until a manual has awakened, so callers can query it safely before one exists;
    /// otherwise it reports whether the manual object is active in the hierarchy, parents included.
    /// </summary>
    public static bool isActive
    {
        get
        {
            if(instance != null)
            {
                return instance.gameObject.activeInHierarchy;
            }

            return false;
        }
    }

    public List<GUIManualSection> allSections = new List<GUIManualSection>();
    public GUIManualSection activeSection;
    public Text pageNumberText;
    public Text sectionTitle;
    public GUIManualTooltip tooltip;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Escape is handled before the display refresh; after a close, activeSection is null, so
        // UpdateDisplay leaves both texts unchanged.
        CloseLogic();
        UpdateDisplay();


    }

    void Start()
    {
        // Starting on Introduction means a page is already showing the first time the window
        // appears.
        OpenSection(TutorialBookSectionType.Introduction);
    }

    void UpdateDisplay()
    {
        if(pageNumberText && activeSection)
        {
            // pageIndex is zero-based and is shifted by one for display, so index 2 of a 5-page
            // section shows as a bold 3 / 5.
            pageNumberText.text = TextTools.Bold(((activeSection.pageIndex + 1).ToString() + " / " + activeSection.pages.Count.ToString()));
        }

        if(sectionTitle && activeSection)
        {
            sectionTitle.text = LanguageManager.GetLocalization(GetSectionName(activeSection.sectionType));
        }

        if(tooltip)
        {
            tooltip.UpdateTooltip();
        }
    }

    public void OpenSection(TutorialBookSectionType sectionType)
    {
        // Every listed section is hidden first, so at most one stays visible; if none matches,
        // activeSection ends up null and no section is shown.
        CloseAllSections();

        // Null entries are skipped, and with duplicate types the first match in list order wins.
        GUIManualSection section = allSections.Find(obj => obj != null && obj.sectionType == sectionType);

        if(section)
        {
            section.OpenSection();
        }
        activeSection = section;
    }

    public void CloseAllSections()
    {
        foreach(GUIManualSection section in allSections)
        {
            if(section)
            {
                section.CloseSection();
            }
        }
        activeSection = null;
    }

    public void ClickNextPage()
    {
        if (activeSection)
        {
            activeSection.NextPage();
        }
    }

    public void PreviousPage()
    {
        if (activeSection)
        {
            activeSection.PreviousPage();
        }
    }

    public void OpenManual(TutorialBookSectionType sectionType, bool fromMainMenu = false)
    {
        // None is ignored outright, leaving the window in its current state.
        if (sectionType == TutorialBookSectionType.None)
            return;

        OpenSection(sectionType);

        if (tooltip)
        {
            tooltip.Close();
        }

        gameObject.SetActive(true);
    }

    public void CloseManual()
    {
        CloseAllSections();

        if (tooltip)
        {
            tooltip.Close();
        }

        gameObject.SetActive(false);
    }

    void CloseLogic()
    {
        // This only runs while the object is active, because Unity skips Update on inactive
        // objects; unlike ClickClose, it plays no click sound.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CloseManual();
        }
    }

    public void ClickClose()
    {
        CloseManual();
        SoundManager.PlayButtonClickSound();
    }

    /// <summary>
    /// Appends an upper-case suffix to a fixed prefix, so Heroes gives MANUAL_SECTION_NAME_HEROES;
    /// any type not listed, None included, returns the bare prefix.
    /// </summary>
    public static string GetSectionName(TutorialBookSectionType tType)
    {
        string result = "MANUAL_SECTION_NAME_";

        if (tType == TutorialBookSectionType.Introduction)
        {
            result += "INTRODUCTION";
        }
        else if (tType == TutorialBookSectionType.Prologue)
        {
            result += "PROLOGUE";
        }
        else if (tType == TutorialBookSectionType.UserInterface)
        {
            result += "USERINTERFACE";
        }
        else if (tType == TutorialBookSectionType.UnitControl)
        {
            result += "UNITCONTROL";
        }
        else if (tType == TutorialBookSectionType.Buildings)
        {
            result += "BUILDINGS";
        }
        else if (tType == TutorialBookSectionType.Heroes)
        {
            result += "HEROES";
        }
        else if (tType == TutorialBookSectionType.Enemies)
        {
            result += "ENEMIES";
        }
        else if (tType == TutorialBookSectionType.Lord)
        {
            result += "LORD";
        }
        else if (tType == TutorialBookSectionType.NeutralCamps)
        {
            result += "NEUTRALCAMPS";
        }
        else if (tType == TutorialBookSectionType.Acknowledgements)
        {
            result += "ACKNOWLEDGEMENTS";
        }

        return result;
    }

}
