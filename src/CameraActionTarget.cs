/*
 * Keeps a persistent singleton point trailing the player. Each LateUpdate it first copies the
 * player's camPosition, or the player's own position, into followPosition, and then eases toward
 * that point. A second instance destroys itself so only the first survives scene loads.
 */
using UnityEngine;

public class CameraActionTarget : MonoBehaviour
{
    public static CameraActionTarget instance;

    private Vector3 followPosition;
    public float followSpeed;
    private float followSpeedPlayer = 20f;

    Transform myTransform;

    private void Awake() {
        
        myTransform = transform;

        if( instance == null ) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this) {
            Destroy(gameObject);
        }

    }

    void Start()
    {
        
    }

    /// <summary>
    /// Runs in LateUpdate so the player has already moved this frame before the target samples its
    /// position.
    /// </summary>
    private void LateUpdate() {
        UpdateFollowPosition();
        SmoothFollowPosition();
    }

    void Update()
    {
    }

    void SmoothFollowPlayer()
    {
        if(EntityManager.instance.player != null ) {
            Vector3 followPos = EntityManager.instance.player.myTransform.position;

            if( EntityManager.instance.player.camPosition != null ) {
                followPos = EntityManager.instance.player.camPosition.position;
            }

            myTransform.position = Vector3.Lerp(myTransform.position, followPos, 0.1f);
        }
        
    }

    void UpdateFollowPosition() {
        if (EntityManager.instance.player != null) {
            followPosition = EntityManager.instance.player.myTransform.position;

            if (EntityManager.instance.player.camPosition != null) {
                followPosition = EntityManager.instance.player.camPosition.position;
            }

            // Eases followSpeed toward 20 at a rate of about 1 per second, so a low followSpeed
            // ramps up over time instead of jumping.
            followSpeed = Mathf.Lerp(followSpeed, followSpeedPlayer, 1f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Skips smoothing and places the target exactly on the follow point.
    /// </summary>
    public void UpdateFollowPositionInstant()
    {
        if (EntityManager.instance.player != null)
        {
            Vector3 followPos = EntityManager.instance.player.myTransform.position;
            if (EntityManager.instance.player.camPosition != null)
            {
                followPos = EntityManager.instance.player.camPosition.position;
            }
            myTransform.position = followPos;
        }
    }

    void SmoothFollowPosition() {

        
        // The Lerp factor is followSpeed times deltaTime. At speed 20 and a delta of 0.016 that is
        // 0.32, closing about a third of the gap per frame. Factors above 1 clamp and snap the
        // target onto the point.
        myTransform.position = Vector3.Lerp(myTransform.position, followPosition, followSpeed * TimeManager.deltaTime);
    }

}
