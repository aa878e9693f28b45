/*
 * Drives a Rigidbody character from per-step calls to Move, which copy the move, crouch and jump
 * inputs and turn the move vector into local turn and forward amounts. Move then sizes the capsule
 * for crouching, finds the ground and either steers the velocity for ground or air or, while the
 * animator's custom state is active, only buffers inputs; it ends by updating the animator and
 * writing back the velocity it worked on. While falling, the character's screen-space path is
 * tested against platforms so that it can land on one that only lines up on screen. Rolls run as
 * coroutines, and a streak of dizzyCount chained rolls triggers a wobble. OnAnimatorMove replaces
 * root motion with velocities computed from the same state.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerDot : MonoBehaviour, IPlayerState
{
    /// <summary>
    /// Set in Awake; the static GetPlatformPosition reads this instance's scale, so a PlayerDot
    /// must have woken before that method is used.
    /// </summary>
    public static PlayerDot instance;
    /// <summary>
    /// When non-empty and casos.BuscarPlataformasEnPies is on, Move averages these positions to get
    /// the screen point used in the platform search.
    /// </summary>
    public Transform[] lookTransform;

    /// <summary>
    /// Write-only; setting true also zeroes the rigidbody velocity and clears every current and
    /// buffered jump and roll flag, so no press carries over into the custom state.
    /// </summary>
    public bool CustomInside
    {
        set {
            custom.inside = value;
            if (value)
            {
                rig.velocity = Vector3.zero;
                jumpInput = rollInput = wasJumping = wasRolling = false;
            }
        }
    }
    /// <summary>
    /// Setting resets the controller's input first, then enables or disables it together with the
    /// physics; turning it off makes the rigidbody kinematic and puts the animator parameters back
    /// to neutral.
    /// </summary>
    public bool activate
    {
        get {
            return touchController.enabled;
        }
        set
        {            
            touchController.ResetInput();
            touchController.enabled = value;
            rig.isKinematic = !value;
            if (!value)
            {
                StopAnimation();
            }
        }
    }

    private void OnEnable()
    {
        animator.SetBool(PlayerDot.HashPara.customState, false);
    }

    /// <summary>
    /// Drops the look-at weight, restarts the idle behaviour and cancels any roll in progress, so
    /// the character comes back without leftover roll or jump state.
    /// </summary>
    private void OnDisable()
    {
        lookWeight = 0;
        if (idle != null) {
            idle.RestartIdle();
        }
        OnRollRestart();
    }

    /// <summary>
    /// Of these flags, Move, LookForPlatform and CheckPerspective read BuscarPlataformasEnPies,
    /// perspectiveWalls and footMask.
    /// </summary>
    [System.Serializable]
    public class Casos
    {
        public bool Solo4Ejes;
        public bool BuscarPlataformasEnPies;        
        public bool UnityRemote;
        public bool test;
        public bool perspectiveWalls;
        public LayerMask footMask;        
    }

    public Casos casos;
    public Transform shadow;

    /// <summary>
    /// Null is ignored, so RemovePlatform is the way to clear it. Each accepted value moves the
    /// previous platform into _lastPlatform and switches the sound set; assigning the same platform
    /// again makes _lastPlatform equal to it.
    /// </summary>
    public Platform platform {
        get {
            return _platform;
        }
        set {
            if (value != null) {
                if (_platform != null)
                {
                    _lastPlatform = _platform;
                }
                _platform = value;
                soundCharacter.ChangeSoundSet(_platform.soundSet);
            }
        }
    }

    public Transform lookTarget { get; set; }

    /// <summary>
    /// Writes last only until the next Move, because ConvertMoveInput recomputes forwardAmount on
    /// every call.
    /// </summary>
    public float forwardInput
    {
        get
        {
            return forwardAmount;
        }
        set
        {
            forwardAmount = value;
        }
    }
    /// <summary>
    /// The setter discards its value, so turnAmount can only change through ConvertMoveInput.
    /// </summary>
    public float turnInput { get { return turnAmount; } private set { } }
    public float LastGroundTime
    {
        get
        {
            return lastGroundTime;
        }
        set
        {
            lastGroundTime = value;
        }
    }
    public Vector3 MoveInput
    {
        get {
            return moveInput;
        }
    }

    /// <summary>
    /// True only while airborne after at least one second of movingTime; movingTime is reset
    /// whenever the character stands still on the ground and in InsideMesh.
    /// </summary>
    public bool canRagdoll
    {
        get
        {
            if (onGround)
            {
                return false;
            }
            if (movingTime < 1f)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Base upward speed of a jump. GroundCheck also uses half of it as a threshold: with 12, no
    /// ground check runs while rising faster than 6.
    /// </summary>
    public float jumpPower = 12f;
    /// <summary>
    /// Blended in by forward input: at forwardAmount 0 the jump speed is jumpPower, and at 1 it is
    /// jumpPower * extraJump.
    /// </summary>
    public float extraJump = 1;

    /// <summary>
    /// In the air, (multiplier - 1) * gravity is added as a force, so the default 2 adds one more
    /// gravity on top of the rigidbody's own.
    /// </summary>
    [Range(1f, 4f)] public float gravityMultiplier = 2f;
    [Range(0.1f, 3f)] public float moveSpeedMultiplier = 1f;
    [Range(0.1f, 3f)] public float animSpeedMultiplier = 1f;
    /// <summary>
    /// Target horizontal speed while airborne, the horizontal speed of a jump and the ground speed
    /// during a transition to ground.
    /// </summary>
    [SerializeField] private float airSpeed = 6f;
    [SerializeField] private float airControl = 2f;

    /// <summary>
    /// Longest time a roll lasts; it ends earlier if the character leaves the ground.
    /// </summary>
    public float rollDuration = 0.8835f;
    public float rollSpeed = 1.25f;
    /// <summary>
    /// Number of chained rolls that ends in a wobble when the streak finishes.
    /// </summary>
    public int dizzyCount = 3;
    
    public AdvancedSettings advancedSettings;

    /// <summary>
    /// Used by the downward raycast in GroundCheck and in HasGround; crouchCheckMask only limits
    /// the headroom sphere cast.
    /// </summary>
    public LayerMask groundCheckMask;
    public LayerMask crouchCheckMask;

    public float lookBlendTime;
    public float lookWeight;

    [HideInInspector]
    public Rigidbody rig;
    [HideInInspector]
    public bool pushPull;
    [HideInInspector]
    public bool onGround;
    [HideInInspector]
    public Platform _lastPlatform;

    [HideInInspector]
    public CapsuleCollider capsule;

    const float half = 0.5f;
    /// <summary>
    /// rollInput and jumpInput hold this step's presses; wasRolling and wasJumping keep a press
    /// buffered until Roll, Jump, CustomInside, OnRollRestart or a noJump-tagged state clears it.
    /// </summary>
    bool rollInput;
    bool jumpInput;
    bool wasRolling;
    bool wasJumping;
    float originalHeight;
    /// <summary>
    /// Time.time of the latest grounded step, read by TryJump for the grace window.
    /// </summary>
    float lastGroundTime;
    float turnAmount;
    float forwardAmount;
    float movingTime;
    Vector3 lookPosition;
    Vector3 shadowOriginalPosition;
    /// <summary>
    /// Screen point of the feet (or body) taken at the start of Move; posiblePosition2D is the
    /// predicted point a little ahead while falling.
    /// </summary>
    Vector3 position2D;
    Vector3 posiblePosition2D;
    Vector3 currentLookPos;
    Vector3 moveInput;
    /// <summary>
    /// Working copy of rig.velocity for the current Move; the helpers change it and Move writes it
    /// back as its last step.
    /// </summary>
    Vector3 velocity;
    Transform footLeft;
    Transform footRight;
    Platform _platform;
    PlayerController touchController;
    ScaleInterpolator interpolator;
    SoundCharacter soundCharacter;
    Animator animator;
    IdleBehaviour _idle;
    CustomState _custom;
    TransitionToGround _transitionToGround;
    ParticlesBehaviour particles;
    IComparer rayHitComparer;
    bool isRolling;
    Coroutine rollCoroutine;
    /// <summary>
    /// Rolls in the current chain; WobbleCheck compares it with dizzyCount and resets it.
    /// </summary>
    int rollCount;

    public ParticleSystem wobbleParticle;

    /// <summary>
    /// Hashes computed once for animator parameters and states; noJump is compared with a state's
    /// tag hash, not with a parameter.
    /// </summary>
    public static class HashPara {
        public static int forward = Animator.StringToHash("Forward");
        public static int turn = Animator.StringToHash("Turn");
        public static int crouch = Animator.StringToHash("Crouch");
        public static int onGround = Animator.StringToHash("OnGround");
        public static int jump = Animator.StringToHash("Jump");
        public static int jumpLeg = Animator.StringToHash("JumpLeg");
        public static int idle = Animator.StringToHash("Idle");
        public static int randomIdle = Animator.StringToHash("RandomIdle");
        public static int roll = Animator.StringToHash("Roll");
        public static int wobble = Animator.StringToHash("Wobble");
        public static int customState = Animator.StringToHash("CustomState");
        public static int find = Animator.StringToHash("Find");
        public static int touch = Animator.StringToHash("Touch");
        public static int slide = Animator.StringToHash("Slide");
        public static int death = Animator.StringToHash("Death");
        public static int dead = Animator.StringToHash("Dead");
        public static int fall = Animator.StringToHash("Fall");
        public static int climb = Animator.StringToHash("Climb");
        public static int pushpull = Animator.StringToHash("PushPull");
        public static int keyboard = Animator.StringToHash("Keyboard");
        public static int kite = Animator.StringToHash("Kite");
        public static int ttg = Animator.StringToHash("TTG");
        public static int noJump = Animator.StringToHash("NJ");
    }

    [System.Serializable]
    public class AdvancedSettings {
        public PhysicMaterial zeroFrictionMaterial;
        public PhysicMaterial highFrictionMaterial;
        public float stationaryTurnSpeed = 180f;
        public float movingTurnSpeed = 360f;
        public float headLookResponseSpeed = 2f;
        public float crouchHeightFactor = 0.6f;
        public float crouchChangeSpeed = 4f;
        public float autoTurnThresholdAngle = 100f;
        public float autoTurnSpeed = 2f;
        /// <summary>
        /// How long after the last grounded step a jump is still accepted.
        /// </summary>
        public float jumpGraceTime = 0.1f;
        public float jumpRepeatDelayTime = 0.25f;
        public float runCycleLegOffset = 0.2f;
        /// <summary>
        /// Step rate, per second, used when pulling the body toward the ground snap point or the
        /// platform's plane.
        /// </summary>
        public float groundStickyEffect = 5f;
        /// <summary>
        /// Below this absolute vertical speed the animator is still told the character is grounded.
        /// </summary>
        public float minAirSpeed = 1f;
    }
    public Transform footCheckTransform;

    /// <summary>
    /// The collider must be a CapsuleCollider, or capsule stays null before originalHeight is read.
    /// The center is placed at half the height so the capsule's bottom sits at the transform's
    /// origin, e.g. a height of 2 gives a center of (0,1,0).
    /// </summary>
    void Awake()
    {
        instance = this;
        interpolator = GetComponent<ScaleInterpolator>();
        touchController = GetComponent<PlayerController>();

        animator = GetComponentInChildren<Animator>();
        rig = GetComponent<Rigidbody>();
        capsule = GetComponent<Collider>() as CapsuleCollider;
        soundCharacter = GetComponent<SoundCharacter>();
        originalHeight = capsule.height;
        capsule.center = Vector3.up * originalHeight * half;
        rayHitComparer = new RayHitComparer();
        currentLookPos = Camera.main.transform.position;
        footLeft = transform.Find("FootLeft");
        footRight = transform.Find("FootRight");
        shadowOriginalPosition = shadow.localPosition;
        if (idle != null) {
            idle.Init(animator);
        }
        if (custom != null) {
            custom.Init(animator);
        }
        if (transitionToGround != null) {
            transitionToGround.Init(animator);
            // The transition behaviour gets the same custom state instance that Move and
            // OnAnimatorMove check through custom.
            transitionToGround.custom = custom;
        }

        particles = animator.GetBehaviour<ParticlesBehaviour>();
        if (particles != null)
        {
            particles.Init(this,animator);
        }
    }
    /// <summary>
    /// Fetched from the animator on first use and cached after that; it stays null if the animator
    /// has no such behaviour. custom and transitionToGround work the same way.
    /// </summary>
    IdleBehaviour idle
    {
        get
        {
            if(_idle == null && animator != null)
            {
                _idle = animator.GetBehaviour<IdleBehaviour>();
            }
            return _idle;
        }
    }

    CustomState custom
    {
        get
        {
            if (_custom == null && animator != null) 
            {
                _custom = animator.GetBehaviour<CustomState>();
            }
            return _custom;
        }
    }

    TransitionToGround transitionToGround {
        get
        {
            if (_transitionToGround == null && animator != null)
            {
                _transitionToGround = animator.GetBehaviour<TransitionToGround>();
            }
            return _transitionToGround;
        }
    }

    /// <summary>
    /// Per-step entry point. The call order matters: ConvertMoveInput feeds turn and speed;
    /// PreventStandingInLowHeadroom may force rollInput before ScaleCapsuleForCrouching reads it;
    /// GroundCheck must settle onGround before the branch picks ground, air or custom handling.
    /// </summary>
    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos)
    {
        if (!enabled) {
            return;
        }
        // Only rotation is frozen, so physics cannot tip the body while position stays free.
        rig.constraints = RigidbodyConstraints.FreezeRotation;
        
        // Averaged foot point, e.g. transforms at (0,0,0) and (1,0,0) give (0.5,0,0), which is
        // projected to screen space for the platform search.
        if (lookTransform.Length > 0 && casos.BuscarPlataformasEnPies) {
            lookPosition = Vector3.zero;
            foreach (Transform t in lookTransform) {
                lookPosition += t.position;
            }
            lookPosition /= lookTransform.Length;
            position2D = Camera.main.WorldToScreenPoint(lookPosition);
        } else {
            position2D = Camera.main.WorldToScreenPoint(transform.position);
        }

        moveInput = move;
        rollInput = crouch;
        jumpInput = jump;
        currentLookPos = lookPos;
        velocity = rig.velocity;        

        ConvertMoveInput();
        PreventStandingInLowHeadroom();
        ScaleCapsuleForCrouching();
        ApplyExtraTurnRotation();
        // Kept so that a landing in this step can be detected and the landing particle played
        // once.
        bool wasOnGround = onGround;
        GroundCheck();
        if (!custom.inside || transitionToGround.ttg)
        {
            if (onGround)
            {
                HandleGroundedVelocities();
                if (!wasOnGround)
                {

                    particles.UpdateLandParticle(platform);
                }
            }
            else
            {
                HandleAirborneVelocities();
                // A roll pressed in the air is kept so that TryRoll can use it on landing.
                wasRolling = rollInput || wasRolling;
            }
            // A jump pressed during a roll is kept; TryJump refuses it while any roll flag is set
            // and can use it once the roll has ended.
            if (wasRolling || isRolling) {
                wasJumping = jumpInput || wasJumping;
            }
        }
        else {
            // In the custom state no velocity is steered; presses are buffered unless the current
            // state is tagged noJump, in which case every press is dropped.
            if (animator.GetCurrentAnimatorStateInfo(0).tagHash != HashPara.noJump)
            {
                wasJumping = jumpInput || wasJumping;
                wasRolling = rollInput || wasRolling;
            }
            else {
                jumpInput = rollInput = wasJumping = wasRolling = false;
            }
            if (!onGround && !RagdollHelper.Ragdolled)
            {                
                LookForPlatform();
            }
        }
        CheckPerspective();
        UpdateAnimator();        
        rig.velocity = velocity;
    }

    /// <summary>
    /// turnAmount is the angle in radians from local forward to the input: local (1,0,0) gives
    /// atan2(1,0) ≈ 1.57, and (0,0,-1) gives π. forwardAmount is the local z part and is negative
    /// for input behind the character.
    /// </summary>
    void ConvertMoveInput()
    {
        Vector3 localMove = transform.InverseTransformDirection(moveInput);

        turnAmount = localMove.sqrMagnitude == 0 ? 0 : Mathf.Atan2(localMove.x, localMove.z);
        forwardAmount = localMove.z;
    }

    /// <summary>
    /// Runs only when no roll is requested or running. A sphere is cast up from crouch height: with
    /// scale 1, height 2 and radius 0.5, the sphere has radius 0.25, starts at y+1 and travels
    /// 0.75, so it reaches the full height of 2. Any solid hit forces a crouch and resets the roll
    /// streak, so forced crouching never counts toward dizziness.
    /// </summary>
    void PreventStandingInLowHeadroom()
    {
        if (!rollInput && !isRolling) {
            rollInput = false;
            float scale = transform.localScale.y;
            float crouchHeight = scale * originalHeight * half;
            float radius = capsule.radius * transform.localScale.x * (wasRolling ? 1 : half);

            RaycastHit[] hit = Physics.SphereCastAll(rig.position + Vector3.up * crouchHeight, radius, Vector3.up, crouchHeight - radius, crouchCheckMask);
            foreach (RaycastHit h in hit)
            {
                if (!h.collider.isTrigger)
                {
                    rollInput = true;                    
                    rollCount = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Crouch height is used only on the ground with roll input, e.g. 2 * 0.6 = 1.2 with a center
    /// at 0.6. While a roll runs, the size that Roll set is kept.
    /// </summary>
    void ScaleCapsuleForCrouching()
    {
        if (onGround && rollInput)
        {
            capsule.height = originalHeight * advancedSettings.crouchHeightFactor;
            capsule.center = Vector3.up * originalHeight * advancedSettings.crouchHeightFactor * half;
        }
        else if(!isRolling)
        {
            capsule.height = originalHeight;
            capsule.center = Vector3.up * originalHeight * half;
        }
    }

    /// <summary>
    /// turnSpeed is in degrees per second, blended by forwardAmount and scaled by turnAmount in
    /// radians: at forward 0.5 it is 270, and a turn of 1.57 gives about 424 degrees per second.
    /// </summary>
    void ApplyExtraTurnRotation()
    {
        if (custom.inside) {
            return;
        }
        // help the character turn faster (this is in addition to root rotation in the animation)
        float turnSpeed = Mathf.Lerp(advancedSettings.stationaryTurnSpeed, advancedSettings.movingTurnSpeed, forwardAmount);
        transform.Rotate(0, turnAmount * turnSpeed * Time.deltaTime, 0);
    }

    /// <summary>
    /// Skipped while rising at half of jumpPower or more, so onGround keeps the false that Jump
    /// set. The sweep starts half a unit up and covers at least 1 unit, or more when one step of
    /// fall is longer. The position is restored before the hits are sorted nearest first.
    /// </summary>
    void GroundCheck()
    {
        if (velocity.y < jumpPower * half) {    
            Vector3 newPos = rig.position;
            rig.position += Vector3.up * half;

            RaycastHit[] hits = rig.SweepTestAll(Vector3.down, Mathf.Max(1, Mathf.Abs(velocity.y * Time.deltaTime)));
            rig.position = newPos;
            System.Array.Sort(hits, rayHitComparer);
            
            bool wasOnGround = onGround;
            onGround = false;
            rig.useGravity = true;                    
            bool assigned = false;
            int numground = 0;
            foreach (RaycastHit hit in hits)
            {
                // Triggers and layer-14 colliders are ignored. Every other hit counts toward
                // numground, but only the nearest one snaps the body or sets the platform.
                if (hit.collider.isTrigger || hit.collider.gameObject.layer == 14) {
                    continue;
                }
                
                numground++;
                if (assigned) {
                    continue;
                }

                // Height at which a sphere of the capsule radius touches the hit point: with r =
                // 0.5, a hit straight below gives hit.y, and a hit 0.3 to the side gives hit.y -
                // 0.5 + 0.4, which is 0.1 lower.
                if (velocity.y <= 0) {
                    float radius = (capsule.radius * transform.localScale.x);
                    float xDist = hit.point.x - rig.position.x;
                    float zDist = hit.point.z - rig.position.z;
                    float sqrSpace = Mathf.Sqrt(radius * radius - xDist * xDist - zDist * zDist);
                    newPos.y = hit.point.y - radius + sqrSpace;
                    rig.position = Utiles.MoveTowards(rig.position, newPos, Time.deltaTime * advancedSettings.groundStickyEffect);
                }

                Platform tempPlatform = hit.collider.GetComponentInChildren<Platform>();
                if (tempPlatform != null) {
                    platform = tempPlatform;
                    // Flattens the position onto the platform's local z = 0 plane and pulls the
                    // body toward it.
                    Vector3 localPos = platform.transform.InverseTransformPoint(rig.position);
                    localPos.z = 0;
                    rig.position = Utiles.MoveTowards(rig.position, platform.transform.TransformPoint(localPos), Time.deltaTime * advancedSettings.groundStickyEffect);
                }

                onGround = true;
                rig.useGravity = false;
                assigned = true; 

                if (!wasOnGround) { //Transicion de cayendo a suelo
                    // A landing at -15 or faster always rolls. A softer landing only uses a
                    // buffered roll, or runs the wobble check. A second landing call in the same
                    // step finds isRolling already set, because the coroutine runs up to its first
                    // yield at once.
                    if (velocity.y <= -15)
                    {                        
                        StartRoll();
                    }
                    else
                    {
                        TryRoll();
                    }
                }
            }// fin foreach
            // With fewer than two solid sweep hits, a 1-unit downward raycast decides onGround
            // instead. Its nearest non-trigger hit wins, and a Platform is taken from it only on
            // layer 10.
            if (numground < 2) {
                Ray r = new Ray(rig.position + Vector3.up * half, Vector3.down);
                hits = Physics.RaycastAll(r, 1, groundCheckMask);
                System.Array.Sort(hits, rayHitComparer);
            
                onGround = false;
                rig.useGravity = true;
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.isTrigger)
                    {
                        continue;
                    }
                    else
                    {
                        onGround = true;
                        rig.useGravity = false;
                        
                        if (hit.collider.gameObject.layer == 10)
                        {
                            Platform tempPlatform = hit.collider.GetComponent<Platform>();
                            if (tempPlatform)
                            {
                                platform = tempPlatform;
                            }
                        }

                        if (!wasOnGround)
                        { //Transicion de cayendo a suelo
                            if (velocity.y <= -15) {                                
                                StartRoll();
                            }
                            else {
                                TryRoll();
                            }
                        }
                        break;
                    }
                }// fin foreach
            }
        }
    }

    /// <summary>
    /// High friction while there is no forward input stops sliding, and zero friction while moving
    /// keeps friction from braking the animation's motion. A negative forwardAmount counts as
    /// moving.
    /// </summary>
    void HandleGroundedVelocities()
    {        
        lastGroundTime = Time.time;
        if (forwardAmount == 0)
        {
            capsule.material = advancedSettings.highFrictionMaterial;
        }
        else
        {
            capsule.material = advancedSettings.zeroFrictionMaterial;
        }

        velocity.y = 0;
        if (forwardAmount == 0)
        {
            velocity.x = 0;
            velocity.z = 0;
            // Standing still while crouched keeps the idle timer restarting; standing plainly lets
            // the idle behaviour advance.
            if (rollInput)
            {
                idle.RestartIdle();
            }
            else {
                idle.Update();
            }
            movingTime = 0;
        }
        else {
            movingTime += Time.deltaTime;            
            idle.RestartIdle();
        }
        // Jump is tried before roll; both refuse while a roll is pending, so a buffered roll is
        // never replaced by a jump.
        TryJump();
        TryRoll();
        shadow.localPosition = shadowOriginalPosition;
    }


    /// <summary>
    /// TryJump still runs here, so a press within jumpGraceTime after walking off an edge still
    /// jumps. Horizontal velocity eases toward the forward input: with a step of 0.02 and
    /// airControl 2, it closes 4% of the gap each step while the vertical speed is kept.
    /// </summary>
    void HandleAirborneVelocities()
    {
        capsule.material = advancedSettings.zeroFrictionMaterial;

        //PLATAFORM PHYSICS
        TryJump();
        Vector3 predictVelocity = transform.forward * airSpeed * forwardAmount;
        predictVelocity.y = velocity.y;
        velocity = Vector3.Lerp(velocity, predictVelocity, Time.deltaTime * airControl);
        
        rig.useGravity = true;
        Vector3 extraGravityForce = (Physics.gravity * gravityMultiplier) - Physics.gravity;
        rig.AddForce(extraGravityForce);

        LookForPlatform();
    }

    /// <summary>
    /// Forward and turn are damped over 0.1 s. newOnGroud is also true near the top of a jump, when
    /// the vertical speed is under minAirSpeed.
    /// </summary>
    void UpdateAnimator()
    {
        // update the animator parameters
        animator.applyRootMotion = onGround;
        animator.SetFloat(PlayerDot.HashPara.forward, forwardAmount, 0.1f, Time.deltaTime);
        animator.SetFloat(PlayerDot.HashPara.turn, turnAmount, 0.1f, Time.deltaTime);
        animator.SetBool(PlayerDot.HashPara.crouch, rollInput);
        bool newOnGroud = onGround || Mathf.Abs(velocity.y) < advancedSettings.minAirSpeed;
        animator.SetBool(PlayerDot.HashPara.onGround, newOnGroud);
        animator.SetFloat(PlayerDot.HashPara.jump, velocity.y, 0.1f, Time.deltaTime);
        // calculate which leg is behind, so as to leave that leg trailing in the jump animation
        // (This code is reliant on the specific run cycle offset in our animations,
        // and assumes one leg passes the other at the normalized clip times of 0.0 and 0.5)
        
        if (newOnGroud) {
            // Wrapped clip phase: at a normalized time of 0.4 with an offset of 0.2 the phase is
            // 0.6, so the jump leg is -forwardAmount.
            float runCycle = Mathf.Repeat(animator.GetCurrentAnimatorStateInfo(0).normalizedTime + advancedSettings.runCycleLegOffset, 1);
            float jumpLeg = (runCycle < half ? 1 : -1)*forwardAmount;
            animator.SetFloat(PlayerDot.HashPara.jumpLeg, jumpLeg);
        }
        if (onGround && forwardAmount > 0)
        {
            animator.speed = animSpeedMultiplier;
        }
        else
        {
            // but we don't want to use that while airborne
            animator.speed = 1;
        }
    }

    /// <summary>
    /// Sets the neutral values at once, without damping, so a disabled character does not keep a
    /// running or jumping pose.
    /// </summary>
    void StopAnimation()
    {
        animator.SetBool(PlayerDot.HashPara.onGround, true);
        animator.SetFloat(PlayerDot.HashPara.jump, 0);
        animator.SetFloat(PlayerDot.HashPara.forward, 0);
        animator.SetFloat(PlayerDot.HashPara.turn, 0);
    }

    /// <summary>
    /// A set lookTarget overrides the look position given to Move.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {        
        animator.SetLookAtWeight(lookWeight, 0.2f, 2.5f);
        if (lookTarget != null)
        {
            currentLookPos = lookTarget.position;
        }

        animator.SetLookAtPosition(currentLookPos);
    }

    /// <summary>
    /// Root rotation is always applied. Velocity is replaced only on the ground and when deltaTime
    /// is positive, which keeps the division from running with a zero step: a constant speed while
    /// rolling, zero in the custom state, airSpeed during a transition to ground, and otherwise the
    /// scaled animation motion. Motion against moveInput is dropped.
    /// </summary>
    public void OnAnimatorMove()
    {
        // we implement this function to override the default root motion.
        // this allows us to modify the positional speed before it's applied.
        rig.rotation = animator.rootRotation;

        if (onGround && Time.deltaTime > 0)
        {
            Vector3 v;
            if (isRolling)
            {
                v = transform.forward * rollSpeed;
            }
            else if (custom.inside && !transitionToGround.ttg)
            {
                v = Vector3.zero;
            }
            else {
                if (transitionToGround.ttg)
                {
                    v = transform.forward * airSpeed * forwardAmount;
                }
                else {
                    v = (animator.deltaPosition * moveSpeedMultiplier) / Time.deltaTime;
                }                

                if (Vector3.Dot(v, moveInput) < 0f)
                {
                    v = Vector3.zero;
                }
            }

            // we preserve the existing y part of the current velocity.
            v.y = rig.velocity.y;
            rig.velocity = v;
        }
    }

    /// <summary>
    /// Ramps lookWeight linearly: with a lookBlendTime of 0.5 it is 0.5 after 0.25 s, and it ends
    /// at exactly 1. With a lookBlendTime of 0 the loop is skipped and the weight becomes 1 at
    /// once.
    /// </summary>
    IEnumerator BlendLookWeight()
    {
        float t = 0;
        while (t < lookBlendTime)
        {
            lookWeight = t / lookBlendTime;
            t += Time.deltaTime;
            yield return null;
        }
        lookWeight = 1;
    }

    /// <summary>
    /// Needs a current or buffered press, no roll in any form, and a time within the grace window:
    /// with 0.1, after leaving the ground at 5.00 s a press at 5.08 jumps and one at 5.12 does not.
    /// </summary>
    void TryJump()
    {
        if ((!jumpInput && !wasJumping) || (isRolling || rollInput || wasRolling || Time.time > lastGroundTime + advancedSettings.jumpGraceTime))
        {
            return;
        }

        Jump();
    }

    /// <summary>
    /// Public and unchecked. Horizontal velocity comes from the world-space move input; vertical
    /// speed is, for example, 12 * lerp(1, 1.5, 0.5) = 15. Moving lastGroundTime back by the grace
    /// time closes the window from the next frame on, until a grounded step sets it again.
    /// </summary>
    public void Jump()
    {
        jumpInput = false;
        wasJumping = false;
        onGround = false;
        velocity = moveInput * airSpeed;
        velocity.y = jumpPower * Mathf.Lerp(1, extraJump, forwardAmount);
        lastGroundTime -= advancedSettings.jumpGraceTime;
        idle.RestartIdle();
        particles.UpdateLandParticle(platform);
        animator.SetFloat(PlayerDot.HashPara.jump, velocity.y);
    }

    public bool IsRolling { get { return isRolling; } }

    /// <summary>
    /// With no request it ends the roll streak through WobbleCheck. A request stays buffered while
    /// a roll runs, in the custom state, or while |forwardAmount| is under 0.1, and rolls as soon
    /// as these clear.
    /// </summary>
    void TryRoll()
    {
        if (!rollInput && !wasRolling)
        {                        
            WobbleCheck();
            return;
        }
        if (isRolling || Mathf.Abs(forwardAmount)<0.1f || custom.inside)
        {
            return;
        }
        rollCoroutine = StartCoroutine(Roll());
    }

    /// <summary>
    /// Hard-landing roll: ignores input and speed, and stops any leftover coroutine handle before
    /// starting a new one.
    /// </summary>
    void StartRoll() {
        if (isRolling || custom.inside) {
            return;
        }
        if (rollCoroutine != null) {
            StopCoroutine(rollCoroutine);            
        }
        rollCoroutine = StartCoroutine(Roll());
    }

    /// <summary>
    /// Clears every press so the one that started the roll is not reused, and keeps the capsule at
    /// crouch size until the roll ends or the ground is lost. rollCoroutine is cleared before
    /// TryRoll so that a chained roll keeps its own handle; if one starts, isRolling makes
    /// WobbleCheck return early.
    /// </summary>
    IEnumerator Roll()
    {
        rollCount++;
        isRolling = true;
        rollInput = false;
        wasRolling = false;
        jumpInput = false;
        wasJumping = false;

        animator.CrossFadeInFixedTime(HashPara.roll, 0.1f);
        capsule.height = originalHeight * advancedSettings.crouchHeightFactor;
        capsule.center = Vector3.up * originalHeight * advancedSettings.crouchHeightFactor * half;

        for (float currentTime = 0; currentTime < rollDuration && onGround; currentTime += Time.deltaTime)
        {
            yield return null;
        }
        isRolling = false;
        rollCoroutine = null;
        TryRoll();
        PreventStandingInLowHeadroom();
        ScaleCapsuleForCrouching();
        if (!rollInput)
        {
            WobbleCheck();
        }
    }

    /// <summary>
    /// Stops a running roll, restores the full capsule and clears every press and roll flag.
    /// </summary>
    void OnRollRestart()
    {
        if (rollCoroutine != null) {
            StopCoroutine(rollCoroutine);
            capsule.height = originalHeight;
            capsule.center = Vector3.up * originalHeight * half;
            rollCoroutine = null;
        }
        jumpInput = false;
        wasJumping = false;
        rollInput = false;
        wasRolling = false;
        isRolling = false;
    }

    /// <summary>
    /// Every call outside a roll ends the streak: with dizzyCount 3, a third chained roll that ends
    /// with no further input plays the wobble; a shorter streak just resets to zero.
    /// </summary>
    void WobbleCheck() {
        if (isRolling)
        {
            return;
        }

        if (rollCount >= dizzyCount) {
            animator.CrossFadeInFixedTime(HashPara.wobble, 0.1f);
            StartWobble();
        }        
        rollCount = 0;
    }

    /// <summary>
    /// Entering the custom state stops Move from steering velocity; it also sets the static
    /// Camera3D.wobble flag and plays the particle and sound.
    /// </summary>
    public void StartWobble() {
        custom.inside = true;
        Camera3D.wobble = true;        
        wobbleParticle.Play();
        soundCharacter.PlayWobble();
    }

    /// <summary>
    /// Only while falling. The predicted point is two steps of velocity ahead and one unit down
    /// along transform.up. Platform.GetPlatformPlane is asked about the screen segment from
    /// position2D to it, and a different platform that it returns becomes the landing spot. The
    /// character is moved there and grounded, and a roll runs only if that platform has a solid
    /// collider or HasGround finds ground below.
    /// </summary>
    void LookForPlatform()
    {
        if (velocity.y < 0) {
            Vector3 predictPos = lookTransform.Length > 0 && casos.BuscarPlataformasEnPies ? lookPosition : transform.position;
            predictPos += velocity * Time.deltaTime * 2f - transform.up;
            posiblePosition2D = Camera.main.WorldToScreenPoint(predictPos);
            Vector2 hitPoint;            
            Platform posiblePlatform = Platform.GetPlatformPlane(position2D, posiblePosition2D, out hitPoint);
            // Si tiene plataforma
            if (posiblePlatform != null && !posiblePlatform.Equals(platform))
            {
                Vector3 posicionDesiada = GetPlatformPosition(hitPoint, posiblePlatform);                
                interpolator.RefreshScale(transform.position, posicionDesiada);
                platform = posiblePlatform;
                shadow.localPosition = shadowOriginalPosition;
                onGround = true;
                rig.useGravity = false;
                transform.position = posicionDesiada;
                if ((platform.col != null && !platform.col.isTrigger) || HasGround(posicionDesiada))
                {
                    if (velocity.y <= -15)
                    {
                        StartRoll();
                    }
                    else
                    {
                        TryRoll();
                    }
                }
                velocity.y = 0;
                particles.UpdateLandParticle(platform);
            }
        }
    }


    /// <summary>
    /// Casts 1 unit down from half a unit up. Any non-trigger hit not on layer 14 counts, so the
    /// order of the hits does not matter.
    /// </summary>
    bool HasGround(Vector3 pos) {
        Ray r = new Ray(pos + Vector3.up * half, Vector3.down);
        RaycastHit[] hits = Physics.RaycastAll(r, 1, groundCheckMask);
        for(int i = 0, l = hits.Length; i < l; i++)
        {
            RaycastHit hit = hits[i];
            if (hit.collider.isTrigger || hit.collider.gameObject.layer == 14)
            {
                continue;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The plane holds the camera ray through pos2D and the camera's up, so it is a vertical slice
    /// of the screen. The platform's line is cast against it from 100 units behind lineOrigin, and
    /// the point found is returned without clamping.
    /// </summary>
    public static Vector3 GetPlatformPosition3D(Vector2 pos2D, Platform posiblePlatform) {
        Ray r = Camera.main.ScreenPointToRay(pos2D);
        Vector3 planeNormal = Vector3.Cross(r.direction, Camera.main.transform.up).normalized;
        Plane imaginaryPlane = new Plane(planeNormal, r.origin);
        Vector3 p1 = posiblePlatform.lineOrigin.position; //primer punto
        Vector3 p2 = posiblePlatform.lineEnd.position; //segundo punto
        Vector3 lineDir = (p2 - p1).normalized;
        r = new Ray(posiblePlatform.lineOrigin.position - lineDir * 100, lineDir);
        float distance;
        imaginaryPlane.Raycast(r, out distance);
        return r.GetPoint(distance);
    }

    /// <summary>
    /// Same intersection as GetPlatformPosition3D, then clamped along the platform's local x with a
    /// margin. With player scale 1 and platform scale 2 the margin is 0.125; for endpoints -5 and
    /// 5, a local x of 4.95 becomes 4.875. Either order of the endpoints is handled.
    /// </summary>
    public static Vector3 GetPlatformPosition(Vector2 pos2D, Platform posiblePlatform) {
        Ray r = Camera.main.ScreenPointToRay(pos2D);
        Vector3 planeNormal = Vector3.Cross(r.direction, Camera.main.transform.up).normalized;
        Plane imaginaryPlane = new Plane(planeNormal, r.origin);
        Vector3 p1 = posiblePlatform.lineOrigin.position; //primer punto
        Vector3 p2 = posiblePlatform.lineEnd.position; //segundo punto
        Vector3 lineDir = (p2 - p1).normalized;
        r = new Ray(p1 - lineDir * 100, lineDir);
        float distance;
        imaginaryPlane.Raycast(r, out distance);
        Vector3 hitPoint = r.GetPoint(distance);

        float startPoint = posiblePlatform.lineOrigin.localPosition.x;
        float endPoint = posiblePlatform.lineEnd.localPosition.x;
        Vector3 localPoint = posiblePlatform.transform.InverseTransformPoint(hitPoint);
        float localX = localPoint.x;
        float ampliate =  instance.transform.lossyScale.x * 0.25f / posiblePlatform.transform.lossyScale.x;
        if (localX - ampliate < startPoint && localX - ampliate < endPoint || localX + ampliate > startPoint && localX + ampliate > endPoint)
        {
            if (startPoint < endPoint)
            {
                localPoint.x = localX - ampliate < startPoint ? startPoint + ampliate : endPoint - ampliate;
            }
            else {
                localPoint.x = localX - ampliate < endPoint ? endPoint + ampliate : startPoint - ampliate;
            }
            hitPoint = posiblePlatform.transform.TransformPoint(localPoint);
        }
        return hitPoint;
    }

    /// <summary>
    /// Called when a trigger tagged Mesh is entered. It searches a screen segment reaching 1000
    /// pixels below the character; for a platform found there it keeps the character's screen x and
    /// y, takes the platform's depth in camera space and moves the character to that world point.
    /// </summary>
    public void InsideMesh() {
        Vector3 screenToTop = position2D;
        screenToTop.y -= 1000;
        Vector2 hitPoint;
        Platform posiblePlatform = Platform.GetPlatformPlane(position2D, screenToTop, out hitPoint);
        // Si tiene plataforma
        if (posiblePlatform)
        {
            movingTime = 0;
            Vector3 newPoint = position2D;
            float playerZ = Camera.main.transform.InverseTransformPoint(posiblePlatform.transform.position).z;
            newPoint.z = playerZ;
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(newPoint);
            interpolator.RefreshScale(transform.position, worldPoint);
            transform.position = worldPoint;
            Debug.DrawLine(worldPoint, Vector3.up * 10 + worldPoint, Color.red, 10);            
        }
    }

    /// <summary>
    /// When perspectiveWalls is on, each foot is projected one step ahead. If either screen point
    /// is covered by something on footMask, horizontal motion and forward input stop for this step.
    /// </summary>
    void CheckPerspective()
    {
        if (!casos.perspectiveWalls) {
            return;
        }
        bool feetCovered = Tapado(Camera.main.WorldToScreenPoint(footLeft.position + velocity * Time.deltaTime)) || Tapado(Camera.main.WorldToScreenPoint(footRight.position + velocity * Time.deltaTime));
        if (feetCovered)
        {
            velocity.x = 0;
            velocity.z = 0;
            forwardAmount = 0;
        }
    }

    /// <summary>
    /// The first hit along the camera ray within footMask counts unless it is on layer 9; a hit
    /// object with ActivateGlow is told to glow.
    /// </summary>
    bool Tapado(Vector3 pos) {
        RaycastHit hit;
        Ray r = Camera.main.ScreenPointToRay(pos);        
        if (Physics.Raycast(r,out hit, Mathf.Infinity, casos.footMask) && hit.transform.gameObject.layer!=9) {
            ActivateGlow activate = hit.collider.GetComponent<ActivateGlow>();
            if (activate != null) {
                activate.Glow();
            }
            return true;
        }        
        return false;
    }


    void OnTriggerEnter(Collider c) {
        if (c.CompareTag("Mesh")) {
            InsideMesh();
        }
    }

    /// <summary>
    /// Teleports the transform with zero velocity, leaves the custom state, keeps the old platform
    /// as _lastPlatform, clears only the buffered jump and resets the controller's input.
    /// </summary>
    public void Reposition(Vector3 pos) {
        RemovePlatform();
        rig.velocity = Vector3.zero;
        transform.position = pos;
        if (custom != null) {
            custom.inside = false;
        }        
        wasJumping = false;
        touchController.ResetInput();
    }

    /// <summary>
    /// Unlike the platform setter, this clears the current platform after saving it as
    /// _lastPlatform.
    /// </summary>
    public void RemovePlatform()
    {
        if (_platform)
        {
            _lastPlatform = _platform;
        }
        _platform = null;
    }

    /// <summary>
    /// Depth-first search: checks t itself, then each child subtree in child order, and returns the
    /// first Platform found, or null when there is none.
    /// </summary>
    public static Platform GetPlatform(Transform t)
    {
        Platform found = t.GetComponent<Platform>();
        if (!found)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                found = GetPlatform(child);
                if (found)
                {
                    break;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Sets a bool parameter under the same hash that Roll uses as a state name for its crossfade.
    /// </summary>
    public void Roll(bool r) {
        animator.SetBool(HashPara.roll, r);
    }

    /// <summary>
    /// Sorts RaycastHit arrays in ascending distance, nearest first, for System.Array.Sort.
    /// </summary>
    class RayHitComparer : IComparer
    {
        public int Compare(object a, object b)
        {
            return ((RaycastHit)a).distance.CompareTo(((RaycastHit)b).distance);
        }
    }
}
