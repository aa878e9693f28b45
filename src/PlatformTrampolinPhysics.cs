/*
 * Tilts the parent about z with carried-over motion, clamped to minAngle..maxAngle. The script
 * sleeps until the activator enters the trigger. While the activator is inside, the tilt rate
 * follows its local x; after it leaves, that rate eases toward the side already tilted. ReInit
 * puts it back to sleep at its starting angle.
 */
using UnityEngine;

public class PlatformTrampolinPhysics : MonoBehaviour, IRespawn {
    private bool activatorIsPlayer;
    private bool activatorEnter;
    public Collider activator;
    private Vector3 EulerAngles{
        get { return transform.parent.localEulerAngles; }
        set {
            Vector3 copy = value;
            copy.z = Mathf.Clamp(copy.z, minAngle, maxAngle);
            transform.parent.localEulerAngles = copy;
        }
    }
    private Vector3 originalRotation;
    public float rotationSpeed;
    public float minAngle;
    public float maxAngle;

	/// <summary>
	/// Holds the last tilt driver so rotation continues after the activator leaves.
	/// </summary>
	private float lastPos;

    // Use this for initialization
	private void Awake () {
        originalRotation = EulerAngles;
        Respawn.AddToRespawnList(this);
	}

    private void Start()
    {
        if(!activator || activator.Equals(PlayerDot.instance.capsule)){
            activatorIsPlayer = true;
            activator = PlayerDot.instance.capsule;
        }
        // Disabled so Update runs only after the trigger enter re-enables it.
        enabled = false;
    }

    private void OnTriggerEnter(Collider c){
        if (c.Equals(activator)){
            enabled = true;
            activatorEnter = true;
        }
    }

    private void OnTriggerExit(Collider c){
        if (c.Equals(activator))
        {
            activatorEnter = false;
        }
    }


	// Update is called once per frame
	private void Update () {
        Vector3 angle = EulerAngles;
        if (angle.z > 180)
            angle.z -= 360;
        else if (angle.z < -180)
            angle.z += 360;
        
        if (activatorEnter)
		    lastPos = transform.InverseTransformPoint(activator.transform.position).x;
		else
			lastPos = Mathf.Lerp (lastPos, -Mathf.Sign(angle.z), Time.deltaTime);

        angle.z -= lastPos * Time.deltaTime * rotationSpeed*2;
        EulerAngles = angle;
	}

    public void ReInit(){
        enabled = false;
        // The restored angle passes through the clamping setter.
        EulerAngles = originalRotation;
        if (activatorIsPlayer)
            activatorEnter = false;
    }
}
