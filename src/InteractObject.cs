/*
 * Base component for interactable objects: objectName and interactText are keys resolved through
 * LanguageManager, and the virtual hooks do nothing by default.
 */
using UnityEngine;

public class InteractObject : MonoBehaviour
{
    public string objectName;
    public string interactText;
    public float interactTime;

    public virtual void Interact(Character character = null)
    {

    }

    /// <summary>
    /// Allows every caller by default, including a null character.
    /// </summary>
    public virtual bool CanInteract(Character character = null)
    {
        return true;
    }

    public virtual void Hovering()
    {

    }

    public string GetLocalizedInteractText()
    {
        return LanguageManager.GetLocalization(interactText);
    }

    public string GetLocalizedName()
    {
        return LanguageManager.GetLocalization(objectName);
    }
}
