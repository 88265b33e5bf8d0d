using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;   //  needed for unity to recognize the nav mesh agent

public class CharacterMovement : MonoBehaviour
{
    public float moveSpeed;             //  speed this unit moves
    public float sideMoveSpeed;         //  speed this unit moves side to side
    private float moveVelocity;
    private float sideVeclocity;

    public Vector3 localVelocity;       //  the local velocity, use currentForwardSpeed and currentSideSpeed for actual practical use

    public Vector3 curMovementVelocity;         //  current movement speed, very accurate
    public Vector3 curInverseMovementVelocity;

    public float currentForwardSpeed;           //  how fast this npc is currently going forwards/backwards
    public float currentSideSpeed;              //  how fast this npc is currently going sideways
    /// <summary>
    /// Speeds inside ±0.1 on both axes count as standing still, so small jitter does not register
    /// as movement.
    /// </summary>
    public bool isMoving {
        get
        {
            if (currentSideSpeed < 0.1f && currentSideSpeed > -0.1f && currentForwardSpeed < 0.1f && currentForwardSpeed > -0.1f)
            {
                return false;
            }
            return true;
        }
    }
    

    /// <summary>
    /// Both speeds are flipped because curMovementVelocity is measured as previous position minus
    /// current.
    /// </summary>
    [Space(3)]
    public float currentTurnSpeed;              //  how fast this npc is turning
    public bool calculateTurnSpeed;
    private Vector3 rotationLast;               //  last rotation
    private Vector3 rotationDelta;              //  how much has this npc rotated between previous frames
    private float turnSpeedModifier = 75f;      //  modifies the turn speed

    private NavMeshAgent navAgent;              //  reference to the character's nav mesh agent
    private Animator animator;                  //  reference character character's animator
    private Character character;               //  reference to self's character class
    private Transform myTransform;              //  reference to self's transform

    [Space(3)]
    public Vector3 impactMomentum = Vector3.zero;           //  the momentum of the character

    void Awake()
    {
        myTransform = transform;
        navAgent = gameObject.GetComponent<NavMeshAgent>();
        character = gameObject.GetComponent<Character>();
    }

    void Start()
    {
        // The starting rotation seeds CalculateTurnSpeed, so the first frame's delta does not
        // count the whole initial heading.
        rotationLast = myTransform.rotation.eulerAngles;
    }

    void FixedUpdate()
    {
        //  run the coroutine to calculate movement speed
        StartCoroutine(CalculateMovementSpeed());

        //  convert world speed into local space
        currentForwardSpeed = myTransform.InverseTransformDirection(curMovementVelocity).z * -1f;
        currentSideSpeed = myTransform.InverseTransformDirection(curMovementVelocity).x * -1f;
    }


    void Update()
    {
        //  keep the unit only turning on the y-axis
        myTransform.rotation = Quaternion.Euler(0f, myTransform.rotation.eulerAngles.y, 0f);
        // Pitch and roll are removed before the turn speed is measured, so only yaw change counts.
        CalculateTurnSpeed();

        ImpactMoveLogic();
    }

    //  moves the character via their sidemovespeed and movespeed
    private void MoveCharacter()
    {
        //  quick escape for if they don't need to move
        if (sideMoveSpeed == 0f && moveSpeed == 0f)
        {
            return;
        }

        // NavMeshAgent.Move is only called while the agent is enabled and on a nav mesh, which
        // Unity requires for the call to work.
        if (navAgent.enabled == true && navAgent.isOnNavMesh == true)
        {
            navAgent.Move(myTransform.right * sideMoveSpeed * TimeManager.deltaTime);
            navAgent.Move(myTransform.forward * moveSpeed * TimeManager.deltaTime);

        }
    }

    //  makes the character turn towards a position's direction, y axis is ignored
    public void TurnTowardsPosition(Vector3 position, float turnSpeed, bool ignoreCan = false)
    {
        if (!character)
        {
            return;
        }

        if (!ignoreCan && !character.canTurn)
        {
            return;
        }

        // turnSpeed is scaled by 75, so a turnSpeed of 2 turns up to 150 degrees per second. A
        // target straight above or below gives a zero or vertical look direction.
        myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, Quaternion.LookRotation(position - myTransform.position), turnSpeed * turnSpeedModifier * TimeManager.deltaTime);
        myTransform.rotation = Quaternion.Euler(0f, myTransform.rotation.eulerAngles.y, 0f);
    }

    //  makes the character turn towards a position and instantly snaps to it
    public void TurnTowardsPositionInstant(Vector3 position)
    {
        myTransform.LookAt(new Vector3(position.x, myTransform.position.y, position.z));
        myTransform.rotation = Quaternion.Euler(0f, myTransform.rotation.eulerAngles.y, 0f);
    }


    //  makes the character turn towards the rotation
    public void TurnTowardsRotation(Quaternion rotation, float turnSpeed, bool ignoreCan = false)
    {
        if (!character)
        {
            return;
        }

        if (!ignoreCan && !character.canTurn)
        {
            return;
        }

        myTransform.rotation = Quaternion.RotateTowards(myTransform.rotation, rotation, turnSpeed * turnSpeedModifier * TimeManager.deltaTime);
        myTransform.rotation = Quaternion.Euler(0f, myTransform.rotation.eulerAngles.y, 0f);
    }

    //  makes the character turn towards the rotation with snap timing
    public void TurnTowardsRotationInstant(Quaternion rotation)
    {
        myTransform.rotation = rotation;
        myTransform.rotation = Quaternion.Euler(0f, myTransform.rotation.eulerAngles.y, 0f);
    }

    //  MoveTowards this character by using the nav agents. Uses the magntitude to calculate how slow it should go towards it
    public void MoveTowardsPosition(Vector3 position, float speed)
    {
        if (!navAgent)
        {
            return;
        }

        if (navAgent.enabled == true && navAgent.isOnNavMesh == true)
        {
            Vector3 pos = myTransform.position;
            // The target's height is replaced with our own, so this moves at most speed×deltaTime
            // across the ground and never overshoots.
            pos = Vector3.MoveTowards(myTransform.position, new Vector3(position.x,myTransform.position.y, position.z) , speed * TimeManager.deltaTime);
            navAgent.Move(pos - myTransform.position);
        }
        
    }

    public void MoveForward(float speed)
    {
        if (!navAgent)
        {
            return;
        }

        if (!character || !character.canMove)
        {
            return;
        }

        if (navAgent.enabled == true && navAgent.isOnNavMesh == true)
        {
            navAgent.Move(myTransform.forward * speed * TimeManager.deltaTime);
        }
    }

    public void StopForward()
    {
    }

    public void MoveSide(float speed)
    {
        if (!navAgent)
        {
            return;
        }

        if (!character || !character.canMove)
        {
            return;
        }

        if (navAgent.enabled == true && navAgent.isOnNavMesh == true)
        {
            navAgent.Move(myTransform.right * speed * TimeManager.deltaTime);
        }
            
    }

    public void StopSideways()
    {
    }

    public void StopInstant()
    {
        moveSpeed = 0f;
        sideMoveSpeed = 0f;
    }

    ///  calculates the movement speed of the gameobject
    IEnumerator CalculateMovementSpeed()
    {
        //  stores the previous position the character is at
        Vector3 prevPos = myTransform.position;

        //  waits until the end of the frame
        yield return new WaitForEndOfFrame();

        ///  checks if the timescale is above 0
        if (TimeManager.instance.timeScale > 0f)
        {
            //  calculates the velocity by subtracting the previous position from the current
            curMovementVelocity = (prevPos - myTransform.position) / TimeManager.deltaTime;
            // FixedUpdate starts a new coroutine every physics step, and each measures movement
            // from its own start to the end of that frame.
            curInverseMovementVelocity = (myTransform.position - prevPos) / TimeManager.deltaTime;
        }
    }


    //  stores the direction this npc is turning in
    void CalculateTurnSpeed()
    {
        if (!calculateTurnSpeed)
            return;

        // Raw Euler subtraction jumps by about ±360 when yaw wraps past 0/360, which gives one
        // frame of huge turn speed.
        rotationDelta = myTransform.rotation.eulerAngles - rotationLast;
        rotationLast = myTransform.rotation.eulerAngles;

        currentTurnSpeed = rotationDelta.y * 0.75f;
    }


    //  moves the character by the impact momentum
    void ImpactMoveLogic()
    {
        // Momentum under 0.2 still decays but no longer moves the agent; the agent's isOnNavMesh
        // is not checked here.
        if (impactMomentum.magnitude > 0.2f && navAgent && navAgent.enabled)
        {
            navAgent.Move(impactMomentum * Character.GetHitStopSpeed(character.hitStopStrength) * TimeManager.deltaTime);
        }
        // Momentum eases toward zero at a rate of 8 times the hit-stop speed, so hit stop also
        // slows how fast knockback fades.
        impactMomentum = Vector3.Lerp(impactMomentum, Vector3.zero, 8f * Character.GetHitStopSpeed(character.hitStopStrength) * TimeManager.deltaTime);
    }

    //  moves the character away from a position by making a directional force of the impact momentum outwards from the origin position they are launched from
    public void KnockAwayFromPosition(float force, Vector3 origin = new Vector3())
    {
        // Height is flattened, so knockback stays horizontal. If the origin is directly below, the
        // direction is zero and no push is added.
        Vector3 dir = myTransform.position - new Vector3(origin.x, myTransform.position.y, origin.z);
        dir.Normalize();

        impactMomentum += dir * force;
    }

    //  stops this characters momentum that is pushing them back
    public void StopKnockback()
    {
        impactMomentum = Vector3.zero;
    }

    //  moves the character towards a position, using the y pos of the self object to ignore vertical movement
    public void KnockTowardsPosition(float force, Vector3 position = new Vector3())
    {
        Vector3 dir = new Vector3(position.x, myTransform.position.y, position.z) - myTransform.position;
        dir.Normalize();

        impactMomentum += dir * force;
    }


    //  add force to the impact momentum, stacking with other force additions, unlike the above knockback functions
    public void AddImpact(Vector3 force)
    {
        Vector3 dir = force.normalized;

        // Normalizing and then scaling by the magnitude gives back force unchanged; pushes add up
        // rather than replace each other.
        impactMomentum += dir.normalized * force.magnitude;
    }
}
