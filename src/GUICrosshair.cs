/*
 * Each frame, shows the interact indicator while ControlManager reports a hovered interactable
 * object and hides it otherwise.
 */
using UnityEngine;

public class GUICrosshair : MonoBehaviour
{
    public GameObject interactIndicator;

    //MonoBehavior
    //---------------------

    private void Awake() {
        
    }

    private void Start() {
        
    }

    // Update is called once per frame
    void Update()
    {
        InteractIndicatorLogic();
    }

    //Main
    //-----------------------

    private void InteractIndicatorLogic() {
        if (!interactIndicator) {
            return;
        }

        // Needs ControlManager.instance to exist, since it is not null-checked.
        if (ControlManager.instance.hoverInteractObject != null) {
            interactIndicator.SetActive(true);
        }
        else {
            interactIndicator.SetActive(false);
        }
    }
}
