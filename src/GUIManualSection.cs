/*
 * Holds the ordered pages of one manual section and shows them one at a time, tracking the shown
 * page in pageIndex. GUIManual opens and closes whole sections. NextPage and PreviousPage step the
 * index through OpenPage, which hides every page before showing the requested one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIManualSection : MonoBehaviour
{
    public TutorialBookSectionType sectionType;

    public int pageIndex = 0;
    public List<GUIManualPage> pages = new List<GUIManualPage>();

    public void OpenSection()
    {
        OpenPage(0);
        gameObject.SetActive(true);
    }

    public void OpenPage(int index)
    {
        // Out-of-range requests return before anything is hidden, so the current page stays
        // visible; NextPage on the last page of four asks for index 4 and is ignored.
        if(index < 0 || pages.Count <= 0 || index >= pages.Count)
        {
            return;
        }

        ClosePages();

        if(pages.Count >= pageIndex)
        {
            if(pages[index] != null)
            {
                pages[index].OpenPage();
            }

            pageIndex = index;
        }
        else
        {
            int tempIndex = pages.Count - 1;

            if(pages.Count >= tempIndex)
            {
                if(pages[tempIndex] != null)
                {
                    pages[tempIndex].OpenPage();
                    
                }
                pageIndex = tempIndex;
            }

        }
        
    }

    public void CloseSection()
    {
        ClosePages();
        // Setting the index back to zero stops the counter from reporting the closed section's
        // last page.
        pageIndex = 0;
        gameObject.SetActive(false);
    }

    public void ClosePages()
    {
        foreach(GUIManualPage page in pages)
        {
            if(page)
            {
                page.ClosePage();
            }
        }
    }

    public void NextPage()
    {
        OpenPage(pageIndex + 1);
    }
    
    public void PreviousPage()
    {
        OpenPage(pageIndex - 1);
    }



}
