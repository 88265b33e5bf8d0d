/*
 * Copies one shared ColorBlock onto any non-null Button handed to it; the last instance to wake
 * becomes the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

// Gives every generic button the same colour tints.
public class ButtonManager : MonoBehaviour
{
    public static ButtonManager instance;

    public ColorBlock colors = ColorBlock.defaultColorBlock;

    void Awake()
    {
        instance = this;
    }

    public void SetGenericButtonSettings(Button button)
    {
        if (button == null)
        {
            return;
        }

        button.colors = colors;
    }
}
