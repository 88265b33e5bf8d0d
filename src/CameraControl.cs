/*
 * Runs as a singleton on the camera and mirrors ControlManager's control mode every Update,
 * enabling one UltimateOrbitCamera (action or tactical) and disabling the other. Its own
 * controlMode field records the mode last switched to. As a result, the one-off switch routines
 * (far clip, velocity reset, saved angle) run only when the global mode changes. Each frame it
 * also pushes aim options and key bindings into the orbit cameras and keeps the minimap marker on
 * this transform.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public static CameraControl instance;
    public Camera attCamera;

    public ControlMode controlMode;

    public UltimateOrbitCamera orbitCamAction;
    public UltimateOrbitCamera orbitCamTactical;
    public MinimapMarker minimapMarker;
    
    public float panSpeed = 15f; 
    public float vertLookSpeed = 0.5f;

    public Transform myTransform;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        attCamera = gameObject.GetComponent<Camera>();
        myTransform = transform;
    }

    void Start()
    {
        
    }

    void Update()
    {
        CameraControlLogic();
        MinimapMarkerLogic();
        ZoomControlsLogic();
    }

    void CameraControlLogic()
    {
        // Check if control manager exists
        if (ControlManager.instance == null) {
            return;
        }

        // Tactical Mode
        if (ControlManager.instance.controlMode == ControlMode.TacticalMode)
        {
            if (orbitCamAction != null)
            {
                orbitCamAction.enabled = false;
            }

            if (orbitCamTactical != null)
            {
                // Stop tactical camera controls if game is over
                if (GameManager.instance.gameStopped == true)
                {
                    orbitCamTactical.enabled = false;
                }
                else
                {
                    // Passing false resets rotation and zoom but leaves the tactical target where
                    // it is.
                    if (InputManager.KeyDown(InputFunction.CamReset))
                    {
                        ResetTacticalCamera(false);
                    }

                    orbitCamTactical.enabled = true;
                }
            }

            // Comparing the local mode with the global one makes the switch routine run once per
            // change rather than every frame.
            if (controlMode != ControlMode.TacticalMode)
            {
                SwitchToTacticalMode();
            }

            if( attCamera ) {
                attCamera.farClipPlane = 500;
            }
        }
        // Action mode
        else if( ControlManager.instance.controlMode == ControlMode.ActionMode ) {
            if (orbitCamAction != null) {
                // Do not update if game is over
                if (GameManager.instance.gameStopped == true && GameManager.instance.isLoading == false)
                {
                    orbitCamAction.enabled = false;
                }
                else
                {
                    orbitCamAction.enabled = true;
                }

                // Aim speed is clamped, so 5 becomes 3 and 0.1 becomes 0.25. LookControl runs
                // later in the same frame and overwrites ySpeed, so only xSpeed keeps this value.
                float newAimSpeed = Mathf.Clamp(OptionsManager.instance.gameplayOptions.aimSpeed, 0.25f, 3f);
                orbitCamAction.xSpeed = newAimSpeed;
                orbitCamAction.ySpeed = newAimSpeed;
            }

            if (orbitCamTactical != null) {
                orbitCamTactical.enabled = false;
            }

            // Look Control
            LookControl();
            
            if (controlMode != ControlMode.ActionMode) {
                SwitchToActionMode();
            }

                
        }

    }

    /// <summary>
    /// Vertical look speed comes from vertLookSpeed, and axis inversion comes from the gameplay
    /// options.
    /// </summary>
    void LookControl()
    {
        if (orbitCamAction == null)
        {
            return;
        }

        float newLookSpeed = vertLookSpeed;
        orbitCamAction.ySpeed = newLookSpeed;
        orbitCamAction.invertAxisX = OptionsManager.instance.gameplayOptions.invertAimX;
        orbitCamAction.invertAxisY = OptionsManager.instance.gameplayOptions.invertAimY;
    }

    /// <summary>
    /// The far clip is set even when the method returns early. controlMode only changes once both
    /// references exist, so the switch is retried on every frame until it succeeds.
    /// </summary>
    void SwitchToActionMode()
    {
        if( attCamera ) {
            attCamera.farClipPlane = 300;
        }

        if (orbitCamAction == null || CameraActionTarget.instance == null) {
            return;
        }


        orbitCamAction.target = CameraActionTarget.instance.transform;
        orbitCamAction.ResetVelocity();
        orbitCamAction.LoadCameraAngle();
        controlMode = ControlMode.ActionMode;
    }

    void SwitchToTacticalMode()
    {
        if (attCamera)
        {
            attCamera.farClipPlane = 500;
        }

        if (orbitCamTactical != null) {
            orbitCamTactical.ResetValues();
            orbitCamTactical.ResetVelocity();
            orbitCamTactical.LoadCameraAngle();
        }


        // Sets a fixed 60 degree pitch while keeping the main camera's current yaw and roll.
        myTransform.localEulerAngles = new Vector3(60f, Camera.main.transform.localEulerAngles.y, Camera.main.transform.localEulerAngles.z);
        controlMode = ControlMode.TacticalMode;
    }

    /// <summary>
    /// Copies the key bindings every frame, so rebinding takes effect immediately.
    /// </summary>
    void ZoomControlsLogic()
    {
        if (orbitCamTactical)
        {
            orbitCamTactical.zoomInKey = InputManager.instance.settings.camZoomIn;
            orbitCamTactical.zoomOutKey = InputManager.instance.settings.camZoomOut;
            orbitCamTactical.orbitLeftKey = InputManager.instance.settings.camOrbitLeft;
            orbitCamTactical.orbitRightKey = InputManager.instance.settings.camOrbitRight;
        }
    }

    void MinimapMarkerLogic()
    {
        if (minimapMarker == null) {
            return;
        }

        minimapMarker.followTrans = myTransform;
        minimapMarker.UpdatePosition();
        minimapMarker.UpdateRotation();
    }

    /// <summary>
    /// Returns the main camera's forward direction flattened onto the ground plane. For example,
    /// (0, -0.5, 0.866) loses its y to become (0, 0, 0.866) and normalizes to (0, 0, 1). Without a
    /// main camera it returns the zero vector.
    /// </summary>
    public static Vector3 GetCameraFacingDirection()
    {

        // With the help from : https://forum.unity.com/threads/get-direction-of-camera-in-world-space.32977/
        // Checking if main camera exists
        if (Camera.main == null) {
            return Vector3.zero;
        }

        Vector3 facingDirection = Camera.main.transform.TransformDirection(Vector3.forward);
        facingDirection.y = 0;
        facingDirection = facingDirection.normalized;

        return facingDirection;
    }

    /// <summary>
    /// Zeroes the yaw while keeping pitch and roll. With resetPosition, it also moves the tactical
    /// target to the world origin. The zoom distance is then set to 100.
    /// </summary>
    public void ResetTacticalCamera(bool resetPosition = true) {
        if (orbitCamTactical == null) {
            return;
        }

        myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x, 0, myTransform.eulerAngles.z);
        if( resetPosition && CameraTacticalTarget.instance ) {
            Vector3 townPosition = Vector3.zero;
            CameraTacticalTarget.instance.FocusTo(townPosition);
        }
        
        orbitCamTactical.distance = 100f;
        orbitCamTactical.Reset();
    }

}
