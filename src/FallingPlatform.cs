/*
 * Makes a Platform drop when an activator fires: after fallStartDelay, the rigidbody goes dynamic,
 * the Platform is turned off and the object moves to layer 14. OnActivatorRestart cancels a
 * pending fall and, when isActivable, undoes that state but leaves the object where it is. ReInit,
 * when isRespawnable, also moves it back to its starting pose.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Platform))]
public class FallingPlatform : MonoBehaviour, IActivable, IRespawn 
{
    public float fallStartDelay = 0f;
    public bool isActivable = true;
    public bool isRespawnable = true;
    
    private Rigidbody rig;
    private Platform platform;
    private Vector3 initPos;
    private Vector3 initRot;
    private int prevLayer;

    void Awake()
    {
        this.rig = this.GetComponent<Rigidbody>();
        this.platform = this.GetComponent<Platform>();
        
        this.initPos = this.transform.position;
        this.initRot = this.transform.eulerAngles;
        // The starting layer is kept so that a restart or reset can undo the switch to layer 14.
        this.prevLayer = this.gameObject.layer;

        if(this.isRespawnable)
        {
            Respawn.AddToRespawnList(this);
        }
    }

    void StartFalling()
    {
        this.rig.isKinematic = false;
        this.platform.activated = false;
        this.gameObject.layer = 14;
    }

    #region IActivable implementation
    public void OnActivatorEnter ()
    {
        // With isActivable false, activator events are ignored, and OnActivatorRestart also skips
        // its reset.
        if(isActivable)
            Invoke("StartFalling", fallStartDelay);
    }

    public void OnActivatorRestart ()
    {
        // Cancelling first keeps a fall that has not started yet from firing after the restart.
        this.CancelInvoke();
        
        if(this.isActivable)
        {
            this.rig.isKinematic = true;
            this.platform.activated = true;
            this.gameObject.layer = this.prevLayer;
        }
    }
    #endregion

    #region IRespawn implementation
    public void ReInit ()
    {
        if(this.isRespawnable)
        {
            // Cancels a pending fall so the reset platform stays standing.
            this.CancelInvoke();
            this.rig.isKinematic = true;
            this.platform.activated = true;
            this.transform.position = this.initPos;
            this.transform.eulerAngles = this.initRot;
            this.gameObject.layer = this.prevLayer;
        }
    }
    #endregion
}
