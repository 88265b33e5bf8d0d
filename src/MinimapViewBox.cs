/*
 * Draws the camera's view area on the minimap. Each frame the box moves to the tactical camera
 * target and turns with the camera's yaw. Its image is resized from the screen aspect, camera
 * height and pitch. It is shown only in tactical mode.
 */
using UnityEngine;

public class MinimapViewBox : MonoBehaviour
{
    public Minimap minimap;
    public RectTransform viewRect;
    public RectTransform viewImageRect;
    public UnityEngine.UI.Image viewAreaImage;

    /// <summary>
    /// Same sentinel as Minimap's. When GetWorldToMapPosition returns it because the map is not
    /// ready, the box stays where it was.
    /// </summary>
    Vector2 nullPos = new Vector2(-1, -1);

    public Vector2 pos;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        PositionLogic();
        UpdateImageSize();

        EnableLogic();
    }

    void EnableLogic()
    {
        if(viewAreaImage == null)
        {
            return;
        }

        if(ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            viewAreaImage.enabled = true;
        }
        else
        {
            viewAreaImage.enabled = false;
        }
    }

    void PositionLogic()
    {
        if(minimap == null)
        {
            return;
        }

        if (CameraTacticalTarget.instance)
        {
            pos = minimap.GetWorldToMapPosition(CameraTacticalTarget.instance.myTransform.position);

            if (pos != nullPos)
            {
                viewRect.anchoredPosition = pos;
            }
        }

        Vector3 camRotation = CameraControl.instance.myTransform.localEulerAngles;

        // The yaw is negated, as for markers, so the box turns the same way as the camera view.
        viewRect.localEulerAngles = new Vector3(0, 0, -camRotation.y);
    }

    void UpdateImageSize()
    {
        if(minimap.mapTexture == null || viewImageRect == null)
        {
            return;
        }

        // UI units per tile, the inverse of the ratio Minimap uses.
        float tileRatio = minimap.mapRect.sizeDelta.x / minimap.mapTexture.width;
        float ratio = minimap.mapRect.sizeDelta.x * tileRatio / Screen.height;
        // The box grows linearly with camera height and shrinks as nodeSize grows.
        float scaleFactor = (0.0011875f * (10f / WorldMapManager.instance.mapNav.nodeSize)) * CameraControl.instance.myTransform.position.y;
        Vector2 size = new Vector2(Screen.width, Screen.height) * ratio * scaleFactor;

        float xAngle = CameraControl.instance.myTransform.localEulerAngles.x;
        // Pitch makes the box taller, and the image is raised by half the extra height so its
        // bottom edge stays put. Example: at a pitch of 45 with a height of 100, 33.75 is added
        // and the image moves up 16.875.
        float difSize = xAngle * (size.y * 0.0075f);
        float difPos = difSize * 0.5f;
        viewImageRect.localPosition = new Vector3(0, difPos, 0);

        size = new Vector2(size.x, size.y + difSize);

        viewImageRect.sizeDelta = size;
    }

}
