/*
 * Controls the player while riding kites and jumping between them. OnEnable and ReInit seat the
 * player on firstKite through a "Kite Pos" helper placed 0.5 units above the kite. Move then
 * either pins the player to that point and passes steering to the KiteController, or runs airborne
 * movement and looks for a kite to land on. The airborne path starts after a jump or when the kite
 * stops being activated. FixedUpdate keeps the character model facing along the kite's right axis,
 * flipped by lastDir, and the ridden platform is shared through PlayerDot.instance.platform.
 */
using UnityEngine;

public class KiteState : MonoBehaviour, IPlayerState, IRespawn
{
    public Transform lookTransform;
    public Platform firstKite;
    public float speed = 5f;
    public float kiteControlSpeed = 5f;

    /// <summary>
    /// Reads and writes PlayerDot.instance.platform, so the ridden platform is visible outside this
    /// component.
    /// </summary>
    private Platform platform
    {
        get
        {
            return PlayerDot.instance.platform;
        }
        set
        {
            PlayerDot.instance.platform = value;
        }
    }
    private Camera cam;
    private Animator anim;
    private Rigidbody rig;
    private ScaleInterpolator interpolator;
    private KiteController lastKite;
    /// <summary>
    /// Helper parented to the current kite; because it moves with the kite, copying its position
    /// each Move keeps the player on board.
    /// </summary>
    private Transform platformPoint;
    /// <summary>
    /// Screen position of lookTransform taken at the start of each Move, used by LookForKite as one
    /// end of the landing test.
    /// </summary>
    private Vector2 position2D;
    private Vector3 velocity;
    private Transform characterModel;

    //variable
    private bool onKite;
    private float turnAmount;
    private float forwardAmount;
    /// <summary>
    /// +1 or -1, choosing which side of the kite the model faces.
    /// </summary>
    private float lastDir;

    void Awake()
    {
        cam = Camera.main;
        anim = GetComponent<Animator>();
        rig = GetComponent<Rigidbody>();
        interpolator = GetComponent<ScaleInterpolator>();
        // Registers for ReInit calls from Respawn with the value 100.
        Respawn.AddToRespawnList(this, 100);
    }

    void OnEnable()
    {
        if (characterModel == null)
        {
            characterModel = ModelSelectorSystem.GetCachedTransform();
        }

        if (!platformPoint)
        {
            // Created once and reused on later enables.
            platformPoint = new GameObject("Kite Pos").transform;
        }
        if (firstKite != null)
        {
            platform = firstKite;
            onKite = true;
            rig.useGravity = false;
            platformPoint.SetParent(platform.transform);
            platformPoint.localPosition = Vector3.up * 0.5f;
            Vector3 finalPos = platformPoint.position;
            // Receives the old and new positions, so it must run before the position is
            // overwritten.
            interpolator.RefreshScale(transform.position, finalPos);
            transform.position = finalPos;
            rig.velocity = Vector3.zero;

            lastKite = platform.GetComponent<KiteController>();
            if (lastKite)
            {
                lastKite.OnPlayerEnter();
            }
            anim.SetBool(PlayerDot.HashPara.onGround, true);
            anim.SetBool(PlayerDot.HashPara.customState, true);
            anim.SetBool(PlayerDot.HashPara.kite, true);
            anim.SetFloat(PlayerDot.HashPara.turn, 1);
            lastDir = 1;
            transform.forward = platform.transform.forward;
            characterModel.forward = platform.transform.right;
        }
    }

    void OnDisable()
    {
        if (lastKite)
        {
            lastKite.OnPlayerExit();
            lastKite = null;
        }
        onKite = false;
        anim.SetBool(PlayerDot.HashPara.customState, false);
        anim.SetBool(PlayerDot.HashPara.kite, false);
    }

    void FixedUpdate()
    {       
        if (onKite)
        {
            transform.forward = platform.transform.forward;
            // With lastDir -1 the model faces the kite's left instead of its right.
            characterModel.forward = platform.transform.right * lastDir;
        }
        else
        {
            characterModel.forward = transform.forward;
        }
    }

    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos)
    {
        if (!enabled)
            return;

        position2D = cam.WorldToScreenPoint(lookTransform.position);
        // convert the move direction input into player relative directions
        ConvertMoveInput(move);

        if (onKite)
        {
            transform.position = platformPoint.position;
            if (lastKite)
            {
                lastKite.playerDir = (turnAmount * speed) * kiteControlSpeed;
            }
            // Leaves the kite on jump, when the platform has no KiteController, or when its
            // platform is no longer activated; useGravity stays false, which the airborne branch
            // uses on the next Move to launch the jump.
            if (jump || !lastKite || !lastKite.platform.activated)
            {
                onKite = false;
                if (lastKite)
                {
                    lastKite.OnPlayerExit();
                }
                anim.SetBool(PlayerDot.HashPara.onGround, false);
            }

            velocity = Vector3.zero;
            anim.SetFloat(PlayerDot.HashPara.forward, 0f);
        }
        else
        {
            // Turns by turnAmount times 1080 degrees per second; a request of about 1.571 turns
            // roughly 1696 degrees per second.
            transform.Rotate(0, turnAmount * 1080f * Time.deltaTime, 0);
            velocity = transform.forward * speed * forwardAmount;
            velocity.y = rig.velocity.y;

            // Right after leaving a kite useGravity is still false, so this step turns gravity
            // back on and sets the upward jump speed.
            if (!rig.useGravity)
            {
                rig.useGravity = true;
                velocity.y = PlayerDot.instance.jumpPower;
            }
            // make the character fall a little faster
            rig.AddForce(Physics.gravity * 4f - Physics.gravity);

            LookForKite();

            anim.SetFloat(PlayerDot.HashPara.forward, forwardAmount);
            anim.SetFloat(PlayerDot.HashPara.jump, rig.velocity.y);
        }
        // Overwrites the rigidbody velocity each Move; on a kite this holds it at zero.
        rig.velocity = velocity;
    }

    void ConvertMoveInput(Vector3 moveInput)
    {
        // convert the world relative moveInput vector into a local-relative
        // turn amount and forward amount required to head in the desired
        // direction.
        Vector3 localMove = transform.InverseTransformDirection(moveInput);
        // Atan2 gives the heading in radians, from -π to π: input straight ahead gives 0, input to
        // the local right about 1.571, with forwardAmount 0.
        turnAmount = localMove.x == 0 && localMove.z == 0 ? 0 : Mathf.Atan2(localMove.x, localMove.z);
        forwardAmount = localMove.z;
    }

    void LookForKite()
    {
        // Searches only while falling.
        if (rig.velocity.y < 0)
        {      
            // Probe point two frames ahead along the current velocity and one unit lower.
            Vector3 pos = lookTransform.position + (rig.velocity * Time.deltaTime * 2) + Vector3.down;
            Vector3 screenPos = cam.WorldToScreenPoint(pos);

            Vector2 posOnPlane;
            Platform platMove = Platform.GetPlatformPlane(position2D, screenPos, out posOnPlane);
            if (platMove != null)
            {
                onKite = true;
                rig.useGravity = false;
                platformPoint.SetParent(platMove.transform);
                platformPoint.localPosition = Vector3.up * 0.5f;
                Vector3 finalPos = platformPoint.position;
                interpolator.RefreshScale(transform.position, finalPos);
                transform.position = finalPos;
                rig.velocity = Vector3.zero;
                platform = platMove;
                lastKite = platMove.GetComponent<KiteController>();
                if (lastKite)
                {
                    lastKite.OnPlayerEnter();
                }
                anim.SetBool(PlayerDot.HashPara.onGround, true);
                Vector3 kiteRight = platform.transform.right;
                // Side the player arrives from: forward pointing to the kite's right gives +1, to
                // its left -1; Mathf.Sign returns 1 for exactly 0.
                float sign = Mathf.Sign(platform.transform.InverseTransformDirection(transform.forward).x);
                transform.forward = platform.transform.forward;
                lastDir = sign;
                anim.SetFloat(PlayerDot.HashPara.turn, sign);
                characterModel.forward = kiteRight * sign;
            }

        }
    }

    KiteController GetKiteController(Transform t, int recursiveTries)
    {
        if (recursiveTries <= 0 || !t)
        {
            return null;
        }

        KiteController k = t.GetComponentInChildren<KiteController>();

        return k ?? GetKiteController(t.parent, recursiveTries - 1);
    }

    public void ReInit()
    {
        if (!enabled)
            return;
        // Seats the player like OnEnable but leaves the customState and kite animator flags as
        // they are.
        if (firstKite != null)
        {
            platform = firstKite;
            onKite = true;
            rig.useGravity = false;
            platformPoint.SetParent(platform.transform);
            platformPoint.localPosition = Vector3.up * 0.5f;
            Vector3 finalPos = platformPoint.position;
            interpolator.RefreshScale(transform.position, finalPos);
            transform.position = finalPos;
            rig.velocity = Vector3.zero;

            // The kite being ridden is left before the first one is entered.
            if (lastKite)
            {
                lastKite.OnPlayerExit();
            }
            lastKite = platform.GetComponent<KiteController>();
            if (lastKite)
            {
                lastKite.OnPlayerEnter();
            }
            anim.SetBool(PlayerDot.HashPara.onGround, true);
            anim.SetFloat(PlayerDot.HashPara.turn, 1);
            lastDir = 1;
            transform.forward = platform.transform.forward;
            characterModel.forward = platform.transform.right;
        }
    }
}
