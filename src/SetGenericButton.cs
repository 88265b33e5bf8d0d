/*
 * On Start, uses this object's own Button when none was assigned and asks ButtonManager, when one
 * exists, to apply its generic settings to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGenericButton : MonoBehaviour
{
    public Button button;

	void Start ()
	{
        if(button == null) {
            button = gameObject.GetComponent<Button>();
        }
        if (ButtonManager.instance) {
            ButtonManager.instance.SetGenericButtonSettings(button);
        }
    }

}
