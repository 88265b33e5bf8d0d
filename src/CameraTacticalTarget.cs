/*
 * Moves a singleton ground point for the tactical camera to orbit. Each Update it strips pitch and
 * roll, reads the pan speed option clamped to 0.25 to 3, and then acts by ControlManager's mode.
 * In action mode it snaps to the player. In tactical mode it follows terrain height, refreshes
 * edge-scroll flags from the mouse, and moves from keys and edge scrolling relative to the
 * camera's horizontal facing, clamped to the map bounds.
 */
using UnityEngine;

public class CameraTacticalTarget : MonoBehaviour
{
    public static CameraTacticalTarget instance;

    public float groundHeight;
    public TacticalEdgeScrollData edgeScrollData;
    public Transform myTransform;

    public float speedModifier = 1f;

    private void Awake()
    {
        // Set Instance
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        myTransform = transform;

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        
    }

    void Update()
    {
        // Keeps only the yaw, so the point's axes stay level with the ground.
        myTransform.rotation = Quaternion.Euler(0, myTransform.rotation.eulerAngles.y, 0);
        speedModifier = Mathf.Clamp(OptionsManager.instance.gameplayOptions.cameraPanSpeed, 0.25f, 3f);
        MainLogic();
    }

    /// <summary>
    /// Modes other than tactical and action leave the target untouched.
    /// </summary>
    public void MainLogic() {
        // Tactical Mode
        if (ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            TacticalModeLogic();
        }
        // Action mode
        else if (ControlManager.instance.controlMode == ControlMode.ActionMode) {
            ActionModeLogic();
        }
    }

    /// <summary>
    /// Height is sampled before the move, so the height at a newly reached position is applied on
    /// the next frame.
    /// </summary>
    void TacticalModeLogic() {
        // Update camera height
        UpdateHeight();

        // Edge Scrolling
        EdgeScrollLogic();

        // Movement
        MoveControl();
    }

    void ActionModeLogic() {
        if( EntityManager.instance.player != null ) {
            myTransform.position = EntityManager.instance.player.myTransform.position;
        }
    }

    /// <summary>
    /// Replaces y with the terrain height under the current x and z. Without an active terrain, the
    /// position is left as is.
    /// </summary>
    void UpdateHeight() {
        if( Terrain.activeTerrain == null ) {
            return;
        }

        Vector3 newPosition = myTransform.position;
        newPosition.y = Terrain.activeTerrain.SampleHeight(myTransform.position);

        myTransform.position = newPosition;
    }

    /// <summary>
    /// The y of the given position is overwritten whenever a terrain exists.
    /// </summary>
    public void FocusTo(Vector3 position) {
        myTransform.position = position;
        UpdateHeight();
    }

    /// <summary>
    /// Screen coordinates start at the bottom-left. Being within 2 pixels of the top edge counts as
    /// up, and within 2 pixels of the left edge counts as left.
    /// </summary>
    void EdgeScrollLogic()
    {
        Vector2 mousePos = Input.mousePosition;
        int marginWidth = 2;

        if (mousePos.y >= (Screen.height - marginWidth))
        {
            edgeScrollData.up = true;
        }
        else {
            edgeScrollData.up = false;
        }

        if (mousePos.y <= marginWidth)
        {
            edgeScrollData.down = true;
        }
        else {
            edgeScrollData.down = false;
        }

        if (mousePos.x <= marginWidth)
        {
            edgeScrollData.left = true;
        }
        else {
            edgeScrollData.left = false;
        }

        if (mousePos.x >= (Screen.width - marginWidth))
        {
            edgeScrollData.right = true;
        }
        else {
            edgeScrollData.right = false;
        }
    }

    void MoveControl()
    {
        if(GameManager.instance.gameStopped == true) {
            return;
        }
        // Check camera
        if (Camera.main == null) { return; }

        // With the help from : https://forum.unity.com/threads/get-direction-of-camera-in-world-space.32977/
        Vector3 facingDirection = Camera.main.transform.TransformDirection(Vector3.forward);
        facingDirection.y = 0;
        facingDirection = facingDirection.normalized;

        // Turns the facing a quarter turn clockwise about y, so facing (0, 0, 1) gives right (1,
        // 0, 0).
        Vector3 rightDir = new Vector3(facingDirection.z, 0f, -facingDirection.x);

        float hor = 0;
        float ver = 0;

        // PC Controls
        if (InputManager.KeyHold(InputFunction.Left))
        {
            hor = -1f;
        }
        if (InputManager.KeyHold(InputFunction.Right))
        {
            hor = 1f;
        }
        if (InputManager.KeyHold(InputFunction.Up))
        {
            ver = 1f;
        }
        if (InputManager.KeyHold(InputFunction.Down))
        {
            ver = -1f;
        }


        // Edge mouse control
        if (OptionsManager.instance.gameplayOptions.edgeScrolling)
        {
            if (edgeScrollData.up)
            {
                ver += 1f;
            }
            
            if (edgeScrollData.down)
            {
                ver += -1f;
            }

            if (edgeScrollData.left)
            {
                hor += -1f;
            }

            if(edgeScrollData.right)
            {
                hor += 1f;
            }
        }

        // Normalizing stops diagonal movement from being faster than straight movement.
        Vector3 tempMoveVect = (hor * rightDir + ver * facingDirection).normalized;

        // Apply movement
        if (tempMoveVect != Vector3.zero)
        {
            // Because hor and ver are whole numbers, any non-zero input has a magnitude of at
            // least 1, which clamps to 1. The speed is therefore panSpeed.
            float inputMagnitude = Mathf.Clamp01(new Vector2(hor, ver).magnitude);
            if (inputMagnitude < 0f)
            {
                inputMagnitude *= -1;
            }

            float tempMoveSpeed = inputMagnitude * CameraControl.instance.panSpeed;
            // Left Shift triples the speed: a panSpeed of 15 with modifier 1 gives 45 units per
            // second.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                tempMoveSpeed *= 3f;
            }

            Vector3 newPosition = myTransform.position + tempMoveVect * (tempMoveSpeed * speedModifier) * Time.deltaTime;
            // Only x and z are clamped to the map bounds; y is untouched.
            if( WorldMapManager.instance != null ) {
                MapBounds mapBounds = WorldMapManager.instance.mapBounds;
                newPosition = new Vector3(Mathf.Clamp(newPosition.x, mapBounds.minX, mapBounds.maxX), newPosition.y, Mathf.Clamp(newPosition.z, mapBounds.minZ, mapBounds.maxZ));
            }

            myTransform.position = newPosition;
        }
    }

}

/// <summary>
/// Holds the four flags that EdgeScrollLogic writes and MoveControl reads. Marking it serializable
/// exposes them in the Unity inspector.
/// </summary>
[System.Serializable]
public class TacticalEdgeScrollData {
    public bool up;
    public bool down;
    public bool left;
    public bool right;
}
