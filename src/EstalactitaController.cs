/*
 * A falling hazard driven by activator events: the first OnActivatorEnter arms it, and later ones
 * drop it after a random delay of up to two seconds. On its first collision while armed, it sends
 * PlayerKilled to an object on layer 9, then either turns on its child Platform or, when it has
 * none, swaps its box collider for its mesh collider and removes its rigidbody constraints. ReInit
 * restores its starting pose, colliders and constraints and makes it kinematic again.
 */
using UnityEngine;

public class EstalactitaController : MonoBehaviour, IActivable, IRespawn
{
    private bool activated;
    private Platform platform;
    private MeshCollider meshCollider;
    private BoxCollider boxCollider;
    private Rigidbody rig;

    private Vector3 originalPosition;
    private Vector3 originalRotation;

    void Awake()
    {
        this.originalPosition = this.transform.position;
        this.originalRotation = this.transform.eulerAngles;
        this.meshCollider = this.GetComponent<MeshCollider>();
        this.boxCollider = this.GetComponent<BoxCollider>();
        this.rig = this.transform.GetComponent<Rigidbody>();
        this.platform = this.GetComponentInChildren<Platform>();
        this.boxCollider.enabled = true;

        if(this.platform)
        {
            this.platform.activated = false;
        }
        else
        {
            this.meshCollider.enabled = false;
        }

        Respawn.AddToRespawnList(this);
        // No Update runs here; OnActivatorEnter reads enabled to tell its first call from later
        // ones.
        this.enabled = false;
    }

    void Start()
    {
        
    }
	
    #region IActivable implementation
    public void OnActivatorEnter ()
    {
        if(!this.enabled)
        {
            this.activated = this.enabled = true;
        }
        else
        {
            // Random.value lies in [0, 1], so the fall starts 0 to 2 seconds later.
            Invoke("StartFalling", Random.value * 2f);
        }
    }

    public void OnActivatorRestart ()
    {
        this.CancelInvoke();
        this.rig.isKinematic = true;
    }
    #endregion

    void StartFalling()
    {
        this.rig.isKinematic = false;
        // Tilts it by up to 5 degrees each around z and x.
        this.transform.eulerAngles += (Random.value * 10 - 5) * Vector3.forward + (Random.value * 10 - 5) * Vector3.right;
    }

    void OnCollisionEnter(Collision c)
    {
        if(this.activated)
        {
            if(c.gameObject.layer == 9)
            {
                // activated is cleared below, so this happens only on the first collision after
                // arming or reset.
                c.gameObject.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
            }

            if(this.platform)
            {
                ActivePlatform();
            }
            else
            {
                this.SwapCollider();
            }

            this.activated = false;
        }
    }

    void ActivePlatform()
    {
        this.platform.activated = true;
        this.rig.isKinematic = true;
        CameraShake.Shake(0.25f);
    }

    void SwapCollider()
    {
        this.rig.constraints = RigidbodyConstraints.None;
        this.boxCollider.enabled = false;
        this.meshCollider.enabled = true;
    }

    #region IRespawn implementation
    public void ReInit ()
    {
        this.transform.position = this.originalPosition;
        this.transform.eulerAngles = this.originalRotation;
        this.boxCollider.enabled = true;

        if(this.platform)
        {
            this.platform.activated = false;
        }
        else
        {
            this.meshCollider.enabled = false;
        }

        // A stalactite that was armed before the reset is armed again; one that was never armed
        // stays inert.
        this.activated = this.enabled;
        this.rig.isKinematic = true;
        // XOR removes FreezePositionY from FreezeAll, so once physics is on again it can only move
        // vertically.
        this.rig.constraints = RigidbodyConstraints.FreezeAll ^ RigidbodyConstraints.FreezePositionY;
    }
    #endregion
}
