/*
 * Each frame, shows the panel only while ControlManager reports a hovered interact object, and
 * fills in that object's localized name and interact text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInteractHud : MonoBehaviour
{
    public GameObject panel;
    public Text nameText;
    public Text interactText;

    void Update()
    {
        InteractObject o = ControlManager.instance.hoverInteractObject;

        if (panel)
        {
            panel.SetActive(o != null);
        }

        if (o == null)
        {
            return;
        }

        if (nameText)
        {
            nameText.text = o.GetLocalizedName();
        }

        if (interactText)
        {
            interactText.text = o.GetLocalizedInteractText();
        }
    }
}
