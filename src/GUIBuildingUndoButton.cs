/*
 * Keeps an undo button over its building's center on the canvas each frame, and destroys the
 * button once the building is gone. A click asks the building to undo.
 */
using UnityEngine;

// The building destroys this button once undo is no longer allowed.
public class GUIBuildingUndoButton : MonoBehaviour
{
    public Building building;

    RectTransform rectTransform;

    void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    void Update()
    {
        if (building == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 pos = building.centerPosition;
        if (rectTransform == null)
        {
            rectTransform = (RectTransform)transform;
        }
        // The height is fixed at 5 world units and ignores the building's own y.
        rectTransform.localPosition = GameGUI.instance.WorldToCanvasPoint(new Vector3(pos.x, 5f, pos.z));
    }

    public void ClickUndo()
    {
        if (building != null)
        {
            building.Undo();
        }

        SoundManager.PlayButtonClickSound();
    }
}
