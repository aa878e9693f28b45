/*
 * Drives the player automatically along the current platform, or along the camera rig's right axis
 * when there is no platform, by passing a computed move and look point to the PlayerController's
 * character state on each physics step. Start holds the body kinematic for one frame. Unless a
 * loading screen is still pending, it then calls OnLoadEnd, which places the player on
 * startPlatform, releases the body and calls Activate. Activate and Deactivate swap which of the
 * two components is enabled.
 */
using UnityEngine;
using System.Collections;

public class AutoPlayerController : MonoBehaviour, ILoadingScreen
{
    public bool startWalking;
    public Platform startPlatform;
    public bool enableJumping;

    PlayerController controller;

    PlayerDot player;

    Rigidbody rig;
    Transform cam;

    Vector3 move, lookPos;
    bool jump;

    public float dir = 1;

    void Awake()
    {
        controller = GetComponent<PlayerController>();
        player = GetComponent<PlayerDot>();
        rig = GetComponent<Rigidbody>();

        if (startWalking && !LevelController.continueLevel)
        {
            enabled = true;
            LoadingScreen.AddLoadingScreenListener(this);
        }

        cam = Camera.main.transform.parent;
    }
	
    IEnumerator Start()
    {
        yield return null;
        rig.isKinematic = true;

        if(startWalking)
            controller.enabled = false;
        enabled = false;

        if (LoadingScreen.instance && !LoadingScreen.hasLoaded) yield break;

        OnLoadEnd();
    }

    void FixedUpdate()
    {
        controller.characterState.Move(move, false, enableJumping && jump, lookPos);
        // A jump requested by a Jump-tagged trigger is passed on once and then cleared.
        jump = false;
    }

    void Update()
    {
        Platform currentP = player.platform;
        if(currentP)
        {
            move = dir * currentP.GetRightVector(transform.position, dir);
        }
        else
        {
            move = dir * cam.right;
        }

        lookPos = transform.position + move * 100;
		// The PlayerController is disabled while this component runs, so its Update is called here
		// by hand.
		controller.Update ();
    }

    public void Activate()
    {
        controller.enabled = false;
        enabled = true;
    }

    public void Deactivate()
    {
        enabled = false;
        controller.enabled = true;
    }
    
    public void OnLoadEnd()
    {
        if (startPlatform)
        {
            player.platform = startPlatform;
        }
        
        rig.isKinematic = false;
        Activate();
    }

    public void OnLoadStart()
    {
        
    }

    void OnTriggerEnter(Collider c)
    {
        if (!enabled || !enableJumping) return;

        if(c.CompareTag("Jump"))
        {
            jump = true;
        }
    }
}
