/*
 * A minimap icon that registers with Minimap.instance in Start. It can be placed from a followed
 * transform or a fixed world position, scaled by map width, and rotated to the followed object's
 * heading. It destroys itself once its target object is gone, unless dontDestroyOnNoTarget is set.
 * UpdatePosition, UpdateSize and UpdateRotation are not called by the marker itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapMarker : MonoBehaviour
{
    public Minimap minimap
    {
        get
        {
            return Minimap.instance;
        }
    }

    public Transform followTrans;
    public Vector3 worldPos;
    Vector2 defaultSize;
    public Image image;

    public bool dontDestroyOnNoTarget;
    public GameObject targetObject;
    RectTransform rectTrans;

    private void Awake()
    {
        rectTrans = (RectTransform)transform;
        // The original size is captured once, so repeated UpdateSize calls scale from it instead
        // of compounding.
        defaultSize = rectTrans.sizeDelta;
    }

    // Start is called before the first frame update
    void Start()
    {
        if(minimap != null)
        {
            minimap.markers.Add(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A destroyed target also compares equal to null. A marker left without a target is
        // destroyed on its first Update.
        if (!dontDestroyOnNoTarget && targetObject == null)
        {
            Destroy(gameObject);
        }
    }

    public void UpdatePosition()
    {
        if (minimap == null)
        {
            return;
        }

        Vector3 targetPos = worldPos;

        if(followTrans != null)
        {
            // A followed transform overrides the stored worldPos.
            targetPos = followTrans.position;
        }

        Vector2 mapPosition = minimap.GetWorldToMapPosition(targetPos);
        rectTrans.anchoredPosition = mapPosition;
    }

    public void UpdateSize()
    {
        if(minimap.mapNav == null)
        {
            return;
        }

        // Example: a 20 by 20 marker on a 100-tile-wide map is scaled by 0.1 to 2 by 2. On a
        // 10-tile map it keeps its default size.
        float sizeRatio = 10f / minimap.mapNav.mapHorizontalSize;
        rectTrans.sizeDelta = defaultSize * sizeRatio;
    }

    public void UpdateRotation()
    {
        if(followTrans == null)
        {
            return;
        }

        // The followed object's yaw is negated so the icon turns the same way on the map as it
        // does in the world.
        rectTrans.eulerAngles = new Vector3(0, 0, -followTrans.eulerAngles.y);
    }
}
