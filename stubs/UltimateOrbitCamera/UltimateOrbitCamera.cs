// Stand-in for the Ultimate Orbit Camera asset: orbits its transform around a target with the mouse axes or keys and zooms with keys; written for this project.
using UnityEngine;

public class UltimateOrbitCamera : MonoBehaviour
{
    public Transform target;
    public float distance = 10f;
    public float minDistance = 2f;
    public float maxDistance = 200f;
    // Degrees per unit of mouse axis.
    public float xSpeed = 1f;
    public float ySpeed = 1f;
    public bool invertAxisX;
    public bool invertAxisY;
    public float yMinLimit = -20f;
    public float yMaxLimit = 85f;
    public float initialAngleX;
    public float initialAngleY = 30f;
    // Share of the orbit speed kept each 1/60 s after the mouse stops (0 = stops at once).
    public float dampening = 0.5f;
    // -1: any mouse movement orbits; otherwise only while this mouse button is held.
    public int orbitMouseButton = -1;
    public KeyCode zoomInKey = KeyCode.None;
    public KeyCode zoomOutKey = KeyCode.None;
    // Keys that turn the camera around its target, at orbitKeySpeed degrees per second.
    public KeyCode orbitLeftKey = KeyCode.None;
    public KeyCode orbitRightKey = KeyCode.None;
    public float orbitKeySpeed = 90f;
    // Distance units per second while a zoom key is held, and per unit of "Mouse ScrollWheel".
    public float zoomSpeed = 50f;
    public float scrollZoomSpeed = 20f;

    float x, y;
    float xVelocity, yVelocity;
    float initialDistance = -1f;
    Quaternion placedRotation;
    bool placed;

    void Awake() { initialDistance = distance; }

    public void Start()
    {
        if (initialDistance < 0f) initialDistance = distance;
        LoadCameraAngle();
        ResetVelocity();
        Place();
    }

    // Runs on unscaled time so the camera still moves while the game is paused.
    public void Update()
    {
        float dt = Time.unscaledDeltaTime;
        // Someone else turned the camera (e.g. a mode switch): orbit on from there.
        if (placed && transform.rotation != placedRotation) LoadCameraAngle();
        if (orbitMouseButton < 0 || Input.GetMouseButton(orbitMouseButton))
        {
            xVelocity += Input.GetAxis("Mouse X") * xSpeed * (invertAxisX ? -1f : 1f);
            yVelocity -= Input.GetAxis("Mouse Y") * ySpeed * (invertAxisY ? -1f : 1f);
        }
        if (orbitLeftKey != KeyCode.None && Input.GetKey(orbitLeftKey)) x += orbitKeySpeed * dt;
        if (orbitRightKey != KeyCode.None && Input.GetKey(orbitRightKey)) x -= orbitKeySpeed * dt;
        x += xVelocity;
        y = ClampPitch(y + yVelocity);
        float keep = Mathf.Pow(Mathf.Clamp01(dampening), dt * 60f);
        xVelocity *= keep;
        yVelocity *= keep;

        float zoom = 0f;
        if (zoomInKey != KeyCode.None && Input.GetKey(zoomInKey)) zoom -= zoomSpeed * dt;
        if (zoomOutKey != KeyCode.None && Input.GetKey(zoomOutKey)) zoom += zoomSpeed * dt;
        zoom -= Input.GetAxis("Mouse ScrollWheel") * scrollZoomSpeed;
        distance = Mathf.Clamp(distance + zoom, minDistance, maxDistance);
        Place();
    }

    // Takes the heading and pitch from where the transform looks now, keeping the distance.
    public void Reset()
    {
        LoadCameraAngle();
        ResetVelocity();
        Place();
    }

    // Back to the starting distance and angles.
    public void ResetValues()
    {
        if (initialDistance >= 0f) distance = initialDistance;
        x = initialAngleX;
        y = ClampPitch(initialAngleY);
        ResetVelocity();
    }

    public void ResetVelocity()
    {
        xVelocity = 0f;
        yVelocity = 0f;
    }

    public void LoadCameraAngle()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = ClampPitch(Mathf.DeltaAngle(0f, angles.x));
    }

    float ClampPitch(float pitch) { return Mathf.Clamp(pitch, yMinLimit, yMaxLimit); }

    void Place()
    {
        if (target == null) return;
        Quaternion rotation = Quaternion.Euler(y, x, 0f);
        transform.rotation = rotation;
        transform.position = target.position + rotation * new Vector3(0f, 0f, -distance);
        placedRotation = transform.rotation;
        placed = true;
    }
}
