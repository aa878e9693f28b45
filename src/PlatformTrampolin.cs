/*
 * Tilts the parent transform about its local z axis in one of two modes. Normally Update tips it
 * by the activator's sideways offset while the activator is inside the trigger and, if reposition
 * is set, eases it back to its starting angle afterwards. With rotateTowardsLimit, LateUpdate
 * instead turns it steadily to limitAngle once entered. With fallAtLimit, reaching the limit hands
 * the parent Rigidbody to physics and disables this script. Respawn calls ReInit to restore angle,
 * position and flags.
 */
using UnityEngine;
using System.Collections;

public class PlatformTrampolin : MonoBehaviour, IRespawn
{
    public Collider activator;
    public bool reposition = true;
    private bool activatorIsPlayer;
    /// <summary>
    /// Every caller passes z already wrapped into -180..180, so minAngle and maxAngle are compared
    /// in that range when limits is on.
    /// </summary>
    private Vector3 eulerAngles
    {
        get
        {
            return transform.parent.localEulerAngles;
        }

        set
        {
            Vector3 copy = value;

            if (limits)
                copy.z = Mathf.Clamp(copy.z, minAngle, maxAngle);

            transform.parent.localEulerAngles = copy;
        }
    }
    private Vector3 position
    {
        get
        {
            return transform.parent.position;
        }
        set
        {
            transform.parent.position = value;
        }
    }
    private Vector3 currentAngle = Vector3.zero;
    private float playerDistanceToCenterOfThePlaform;
    private Vector3 originalRotation;
    private Vector3 originalPosition;
    private bool startRotatingToLimit;
    private bool _activatorEnter;

    public float rotationSpeed;

    /// <summary>
    /// Entering with pushOnLimit starts the push loop; any other assignment stops all coroutines on
    /// this component.
    /// </summary>
    private bool activatorEnter
    {
        get
        {
            return _activatorEnter;
        }
        set
        {
            if (value && pushOnLimit)
                StartCoroutine(PushOnLimit());
            else
                StopAllCoroutines();
            _activatorEnter = value;
        }
    }
    private bool isAtLimit;
    private bool isAtOrigin;

    public bool rotateTowardsLimit;
    public bool fallAtLimit;
    public Vector3 limitAngle;

    private Rigidbody rig;
    private Rigidbody playerRig;
    public float fallForce = 10;


    public bool limits;
    public float minAngle;
    public float maxAngle;

    public bool pushOnLimit;
    public float force;

    public AudioSource onFallSound;

    // Use this for initialization
    private void Awake()
    {
        rig = GetComponentInParent<Rigidbody>();
        originalRotation = eulerAngles;
        originalPosition = position;

        // Wraps the start angle the same way the per-frame code does, e.g. 350 becomes -10, so
        // reposition targets a matching value.
        if (originalRotation.z > 180)
            originalRotation.z -= 360;
        else if (originalRotation.z < -180)
            originalRotation.z += 360;

        Respawn.AddToRespawnList(this);
    }

    private void Start()
    {
        // With no activator assigned, the player's capsule is used and activatorIsPlayer lets
        // ReInit clear the entered flag.
        if (!activator)
        {
            activatorIsPlayer = true;
            activator = PlayerDot.instance.capsule;
        }
        // PushOnLimit pushes the activator's body, the player's or the one set in the inspector.
        if (pushOnLimit)
            playerRig = activator.GetComponent<Rigidbody>();
    }

    private IEnumerator PushOnLimit()
    {
        while (true)
        {
            yield return null;
            float angle = eulerAngles.z;
            if (angle > 180)
                angle -= 360;
            else if (angle < -180)
                angle += 360;
            // Pushes while within 0.1 degree of either bound, e.g. max 20 and angle 19.95, along
            // the platform's right axis signed by the angle.
            if (angle - 0.1f <= minAngle || angle + 0.1f >= maxAngle)
                playerRig.AddForce(transform.right * force * Mathf.Sign(angle));
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.Equals(activator))
        {
            if (rotateTowardsLimit)
                startRotatingToLimit = true;
            activatorEnter = true;
            isAtOrigin = false;
        }
    }

    private void OnTriggerExit(Collider c)
    {
        if (c.Equals(activator))
        {
            activatorEnter = false;
        }
    }


    // Update is called once per frame
    private void Update()
    {
        // Stops once resting at the origin, when there is neither an activator nor reposition, and
        // always in rotateTowardsLimit mode, which LateUpdate drives.
        if ((!activatorEnter && !reposition) || isAtOrigin || rotateTowardsLimit)
            return;

        currentAngle = eulerAngles;

        float z = currentAngle.z;
        if (z > 180)
            z -= 360;
        else if (z < -180)
            z += 360;

        if (activatorEnter)
        {
            float xPosLocal = transform.InverseTransformPoint(activator.transform.position).x;
            // Tilt rate scales with the activator's local x, e.g. x 0.5, rotationSpeed 30 and
            // deltaTime 0.02 lower z by 0.6 degrees.
            z -= xPosLocal * Time.deltaTime * rotationSpeed * 2;

            // limitAngle.z acts as a magnitude, so the fall triggers on either side.
            if (fallAtLimit && Mathf.Abs(z) > limitAngle.z)
                EnablePhysics();
        }
        else if (reposition) {
            z = Mathf.MoveTowardsAngle(z, originalRotation.z, Time.deltaTime * rotationSpeed);
            // Snapping and setting isAtOrigin freezes Update until the next trigger entry clears
            // it.
            if (Mathf.Abs(z - originalRotation.z) < 0.1f)
            {
                z = originalRotation.z;
                isAtOrigin = true;
            }
        }

        currentAngle.z = z;
        eulerAngles = currentAngle;
    }

    private void LateUpdate()
    {
        if (!rotateTowardsLimit || !startRotatingToLimit)
            return;

        if (isAtLimit)
            return;

        currentAngle = eulerAngles;

        float z = currentAngle.z;
        if (z > 180)
            z -= 360;
        else if (z < -180)
            z += 360;

        z = Mathf.MoveTowardsAngle(z, limitAngle.z, Time.deltaTime * rotationSpeed);
        // The 0.1 degree snap keeps the turn from stepping past limitAngle.z and sets isAtLimit,
        // after which LateUpdate returns early.
        if (Mathf.Abs(z-limitAngle.z) < 0.1f)
        {
            z = limitAngle.z;
            isAtLimit = true;

            if (fallAtLimit)
                EnablePhysics();
        }

        currentAngle.z = z;
        eulerAngles = currentAngle;
    }

    private void EnablePhysics()
    {
        // Disabling this component stops Update and LateUpdate from rewriting the angle once
        // physics takes over.
        rig.isKinematic = enabled = false;

        float z = eulerAngles.z;
        // Pushes against the wrapped tilt sign, e.g. z 340 wraps to -20, so the force goes along
        // +right.
        rig.AddForce(transform.parent.right * Mathf.Sign(-(z > 180 ? z - 360 : z)) * fallForce);

        if (onFallSound != null)
        {
            // Each ISoundModifier on the sound's object is applied before playback.
            ISoundModifier[] modifiers = onFallSound.GetComponents<ISoundModifier>();
            for (int i = 0; i < modifiers.Length; i++)
            {
                modifiers[i].ApplyModifications();
            }
            onFallSound.Play();
        }
    }

    public void ReInit()
    {
        // Only a player activator is cleared, which also stops the push loop through the setter.
        if (activatorIsPlayer)
            activatorEnter = false;

        startRotatingToLimit = isAtLimit = false;
        // Goes through the clamping setter, and currentAngle gets the same value.
        eulerAngles = currentAngle = originalRotation;
        enabled = true;

        if (fallAtLimit && rig)
        {

            rig.isKinematic = true;
            position = originalPosition;
        }
    }
}
