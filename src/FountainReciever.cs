/*
 * Moves a platform vertically while a fountain crosses it. OnIntersectionStart enables the
 * component and sets upward speed and acceleration, and OnIntersectionEnd switches to downward
 * values and marks it disconnected. LateUpdate turns speed into a per-frame displacement applied
 * to the transform or the rigidbody velocity, and it carries the player while the trigger area
 * reports them inside. On the way down it either snaps back to its start position or lands on
 * ground found by a raycast.
 */
using UnityEngine;

/// <summary>
/// target especifico de la fuente que eleva la plataforma
/// </summary>
public class FountainReciever : MonoBehaviour, ITriggerIdentifier
{
    Vector3 startPosition;
    public float upAcceleration = 1f;
    public float downAcceleration = 1f;
    float currentAcceleration = 0;

    public float upSpeed = 1f;
    public float downSpeed = 0.5f;
    public float maxSpeed = 9.4f;
    public float minSpeed = -1f;
    float currentSpeed = 0;
    float startSpeed;

    public Platform platform;

    bool disconnected = false;

    bool movePlayer = false;
    Transform player;

    public Transform left;
    public Transform right;

    public IdentifyTrigger area;

    public bool repositionOnEnd = true;

    public bool useRigidbody = false;
    FountainConnector connector;
    Vector3 movePosition;
    Rigidbody rig;

    public LayerMask mask;
    public float gravityIntensity = 1;

    float debugAcel;
    float debugSpeed;

    public Transform start
    {
        get
        {
            // The connector projects this line to screen space; without left it uses the
            // platform's line origin.
            return left != null ? left : platform.lineOrigin;
        }
    }

    public Transform end
    {
        get
        {
            return right != null ? right : platform.lineEnd;
        }
    }

    void Awake()
    {
        startPosition = movePosition = transform.position;
        // Stays still until a connector starts an intersection; registering with the area routes
        // its reports to Identify.
        enabled = false;
        area.AddTriggerIdentifier(this);
        rig = GetComponent<Rigidbody>();
    }

    void Start()
    {
        player = PlayerDot.instance.transform;
    }

    void LateUpdate()
    {
        // speed += (acceleration*0.5*dt + startSpeed)*dt, clamped to the range minSpeed to
        // maxSpeed; for example, from rest with upSpeed 1, upAcceleration 1 and dt 0.02 this gives
        // (0.01+1)*0.02 = 0.0202 units per frame.
        currentSpeed = Mathf.Clamp(currentSpeed + (((currentAcceleration * 0.5f) * Time.deltaTime) + startSpeed) * Time.deltaTime, minSpeed, maxSpeed);

        Vector3 move = Vector3.up * currentSpeed;

        if (useRigidbody)
        {
            rig.WakeUp();
            rig.velocity += move;
        }
        else
        {
            transform.position += move;
        }
        // The player moves by the same displacement so they ride the platform.
        if (movePlayer)
            player.position += move;

        if (repositionOnEnd)
        {
            Vector3 pos = transform.position;
            // Once it falls back to movePosition it snaps to the start, but it disables itself
            // only after OnIntersectionEnd.
            if (pos.y <= movePosition.y && currentSpeed < 0)
            {
                transform.position = startPosition;
                if (disconnected)
                {
                    enabled = false;
                }
                currentSpeed = 0;
            }
        }
        else
        {
            if (currentSpeed < 0)
            {
                RaycastHit rayResult;
                // Casts from 1 unit above, downward for |speed|+1 units; a hit snaps the platform
                // to the ground, a miss adds scaled gravity to the rigidbody. The speed returns to
                // 0 either way.
                if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out rayResult, Mathf.Abs(currentSpeed) + 1, mask, QueryTriggerInteraction.Ignore))
                {
                    transform.position = new Vector3(transform.position.x, rayResult.point.y, transform.position.z);
                }
                else
                {
                    rig.velocity += Physics.gravity * gravityIntensity;
                }
                currentSpeed = 0;
            }
        }

    }

    public void OnPerspectiveChange()
    {
        currentSpeed = 0;
        // Rebases the snap-back floor and the start position on the current position.
        startPosition = movePosition = transform.position;
    }

    public void OnIntersectionStart(FountainConnector c)
    {
        connector = c;
        enabled = true;
        disconnected = false;
        startSpeed = upSpeed;
        currentAcceleration = upAcceleration;
    }

    public void OnIntersectionEnd(FountainConnector c)
    {
        // Ignores an end from any connector other than the one that last started it.
        if (connector && connector != c)
            return;
        disconnected = true;
        startSpeed = -downSpeed;
        currentAcceleration = -downAcceleration;
    }


    public void Identify(IdentifyTrigger c, bool enter)
    {
        // Enter and exit reports from the area switch player carrying on and off.
        movePlayer = enter;
    }
}
