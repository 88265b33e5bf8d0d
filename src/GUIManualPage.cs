/*
 * Shows or hides one manual page by toggling its own object; derived pages may override either
 * step.
 */
using UnityEngine;

public class GUIManualPage : MonoBehaviour
{

    public virtual void ClosePage()
    {
        gameObject.SetActive(false);
    }

    public virtual void OpenPage()
    {
        gameObject.SetActive(true);
    }
}
