/*
 * Moves this object after the player each physics step, and lets zones hand their settings to the
 * object that does the moving. An enabled instance records itself as the main instance in Start.
 * Instances with a BoxCollider turn themselves off in Awake and serve only as trigger zones. When
 * a layer 9 collider enters a zone, the main instance copies that zone's settings. Zones entered
 * while another is current queue in entry order and take over once the current one is left. ReInit
 * runs the same step as FixedUpdate at full strength, so it jumps instead of easing.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowCharacter : MonoBehaviour, IRespawn {

    private static FollowCharacter mainInstance;

    public Vector3 offset;
    
    /// <summary>
    /// 0 or 1 per local axis; 1 lets that axis follow the player.
    /// </summary>
    [Range(0,1)]
    public int x;
    [Range(0, 1)]
    public int y, z;

    public float followSpeed;

    public bool useDefaultPos;
    public Vector3 defaultAxis;
    public Vector3 defaultPos;

    [Header("Rotation")]
    public bool rotate;
    public float rotationSpeed;
    public bool useDefaultRot;
    public Vector3 defaultRot;

    public bool canBeReactivated;
    public bool disableOnEnter;
    public GameObject activateOnEnter;


    [Tooltip("Used when changing speeds, so it doesnt change instantly")]
    public bool lerpSpeeds;

    [HideInInspector]
    public FollowCharacter lastFC;
    public bool gizmos = true;
    /// <summary>
    /// Inverted axes hold one minus each component, e.g. (1,0,1) becomes (0,1,0).
    /// </summary>
    private Vector3 followAxis, inverseFollowAxis, inverseDefaultAxis;
    private Transform player;
    /// <summary>
    /// Target speed that followSpeed eases toward in FixedUpdate.
    /// </summary>
    float newSpeed;
    private FollowCharacter currentArea;
    /// <summary>
    /// Zones entered while another was current, oldest first, each at most once.
    /// </summary>
    private List<FollowCharacter> nextArea = new List<FollowCharacter>();


    private Vector3 position {
        get { return transform.position; }
        set { transform.position = value; }
    }

    private Quaternion rotation {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    /// <summary>
    /// Uses defaultRot when set, otherwise faces the forward of the player's platform, or this
    /// object's own forward if there is none.
    /// </summary>
    private Quaternion nextRotation {
        get {
            if (useDefaultRot) return Quaternion.Euler(defaultRot);
            Platform platform = PlayerDot.instance.platform;
            return Quaternion.LookRotation(platform ? platform.transform.forward : transform.forward, Vector3.up);
        }
    }
    private void Awake() {
        // A box collider marks a zone, so it stops moving on its own.
        if (GetComponent<BoxCollider>()) { enabled = false; }
    }
    private void OnDestroy() {
        if (mainInstance && mainInstance.Equals(this)) mainInstance = null;
    }
    private void Start() {
        mainInstance = this;
        player = PlayerDot.instance.transform;
        Respawn.AddToRespawnList(this, 0);

        UpdateFollowAxis();
        inverseDefaultAxis = GetInvertedAxis(defaultAxis);
        newSpeed = followSpeed;
        ReInit();
    }
    private void FixedUpdate() {
        // When lerpSpeeds is off, CopyValues sets followSpeed and newSpeed alike, so this changes
        // nothing.
        followSpeed = Mathf.Lerp(followSpeed, newSpeed, Time.deltaTime);
        Quaternion startRot = player.rotation;
        // The player briefly takes this object's rotation so the offset is measured in this
        // object's frame; it is restored at the end.
        player.rotation = transform.rotation;
        Vector3 playerPos = player.TransformPoint(offset);
        Vector3 localPos = transform.InverseTransformPoint(playerPos);
        // Example: local (2,5,-3) with follow axis (1,0,1) gives (2,0,-3), so the y axis stays
        // put.
        Vector3 finalLocalPos = Vector3.Scale(followAxis, localPos);
        Vector3 finalWorldPos = transform.TransformDirection(finalLocalPos);
        // Closes a fraction of the gap each step: speed 5 and a 0.02 s step move 10% of the way.
        position = Vector3.Lerp(position, position + finalWorldPos, followSpeed * Time.deltaTime);

        if (useDefaultPos) {
            // Pins the world axes set in defaultAxis to defaultPos and keeps the rest. With axis
            // (0,1,0) and defaultPos.y 4, the target keeps x and z and sets y to 4.
            position = Vector3.Lerp(position, Vector3.Scale(defaultAxis, defaultPos) + Vector3.Scale(inverseDefaultAxis, position), followSpeed * Time.deltaTime);
        }

        if (rotate) {
            rotation = Quaternion.Lerp(rotation, nextRotation, rotationSpeed * Time.deltaTime);
        }
        player.rotation = startRot;
    }

    private void UpdateFollowAxis() {
        followAxis.x = x;
        followAxis.y = y;
        followAxis.z = z;
        inverseFollowAxis = GetInvertedAxis(followAxis);
    }
    private Vector3 GetInvertedAxis(Vector3 axis) { return (axis * -1) + Vector3.one; }

    public void ReInit() {
        if (!enabled) return;
        followSpeed = newSpeed;
        Quaternion startRot = player.rotation;
        player.rotation = transform.rotation;
        Vector3 playerPos = player.TransformPoint(offset);
        Vector3 localPos = transform.InverseTransformPoint(playerPos);
        Vector3 finalLocalPos = Vector3.Scale(followAxis, localPos);
        Vector3 finalWorldPos = transform.TransformDirection(finalLocalPos);
        // A factor of 1 jumps the whole way; a speed of zero or less leaves the position as it is.
        position = Vector3.Lerp(position, position + finalWorldPos, followSpeed > 0 ? 1 : 0);

        if (useDefaultPos) {
            position = Vector3.Lerp(position, Vector3.Scale(defaultAxis, defaultPos) + Vector3.Scale(inverseDefaultAxis, position), followSpeed > 0 ? 1 : 0);
        }

        if (rotate) {
            rotation = Quaternion.Lerp(rotation, nextRotation, rotationSpeed > 0 ? 1 : 0);
        }
        player.rotation = startRot;
    }

    private void OnTriggerEnter(Collider c) {
        if (c.gameObject.layer == 9) {
            // Zones pass the entry to the main instance, which owns the current and queued areas.
            mainInstance.OnPlayerEnter(this);
            if (disableOnEnter) {
                // The values stay applied after the immediate exit; the later OnDisable finds this
                // zone no longer current and does not exit twice.
                mainInstance.OnPlayerExit(this);
                gameObject.SetActive(false);

                if (activateOnEnter) activateOnEnter.SetActive(true);
            }
        }
    }

    private void OnTriggerExit(Collider c) {
        if (c.gameObject.layer == 9) {
            mainInstance.OnPlayerExit(this);
        }
    }

    private void OnPlayerEnter(FollowCharacter fc) {
        // Re-entering the current zone is ignored unless canBeReactivated is set, in which case
        // its values are copied again.
        if (fc.Equals(currentArea) && !fc.canBeReactivated) return;
        if (!currentArea || fc.Equals(currentArea)) {
            CopyValues(fc);
            currentArea = fc;
        } else if (fc != currentArea) {
            if (!nextArea.Contains(fc)) nextArea.Add(fc);
        }
    }
    private void OnPlayerExit(FollowCharacter fc) {
        if (fc.Equals(currentArea)) {
            // Leaving the current zone promotes the oldest queued zone. With none queued, the
            // copied values stay, and the next zone entered applies at once.
            if (nextArea.Count > 0) {
                currentArea = nextArea[0];
                CopyValues(currentArea);
                nextArea.RemoveAt(0);
            } else {
                currentArea = null;
            }
        } else {
            nextArea.Remove(fc);
        }
    }

    public void CopyValues(FollowCharacter fc) {
        offset = fc.offset;
        x = fc.x;
        y = fc.y;
        z = fc.z;
        UpdateFollowAxis();
        // With lerpSpeeds on, only the target changes and FixedUpdate eases toward it.
        if (!lerpSpeeds)  followSpeed = fc.followSpeed;
        newSpeed = fc.followSpeed;
        useDefaultPos = fc.useDefaultPos;
        defaultPos = fc.defaultPos;
        defaultAxis = fc.defaultAxis;
        inverseDefaultAxis = GetInvertedAxis(defaultAxis);
        rotate = fc.rotate;
        rotationSpeed = fc.rotationSpeed;
        useDefaultRot = fc.useDefaultRot;
        defaultRot = fc.defaultRot;

        // Read by OnDrawGizmos to highlight the zone last applied.
        lastFC = fc;
    }

    private void OnDisable() {
        if (mainInstance == null) return;
        // Disabling the current zone counts as the player leaving it.
        if (this.Equals(mainInstance.currentArea)) {
            mainInstance.OnPlayerExit(this);
        }
    }

    private void OnDrawGizmos() {
        BoxCollider bc = GetComponent<BoxCollider>();
        if (!gizmos || !bc) return;

        if (disableOnEnter && activateOnEnter) {
            Gizmos.color = Color.magenta;
            var bounds = bc.bounds;
            Gizmos.DrawLine(bounds.center, activateOnEnter.transform.position);
            
        }

        Color c = Gizmos.color;
        // Green marks the zone last applied and red the others, both at half opacity.
        if(mainInstance != null && this.Equals(mainInstance.lastFC)) {
            c = Color.green;
        } else {
            c = Color.red;
        }

        c.a = 0.5f;
        Gizmos.color = c;
        // Draws the cube in the collider's local space, so it matches rotation and scale.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.DrawCube(Vector3.zero + bc.center, bc.size);
        
    }
}
