/*
 * Breaks the parent platform a set time after a layer 9 collider enters this trigger, and restores
 * it on respawn. OnTriggerEnter starts a timer, but only while the parent Platform is activated,
 * and Update advances it. When the timer reaches breakTimer, BreakPlatform deactivates the
 * platform through SendMessageUpwards and, if physics is set, drops the parent with a Rigidbody.
 * RespawnPlatform, run from ReInit, reactivates the platform, resets the animation or the
 * renderer's alpha, removes the body and restores the saved parent pose.
 */
using UnityEngine;

public class PlatformBreakable : MonoBehaviour, IRespawn
{
    public float breakTimer;
    public float respawnTime;
    public bool physics;
    public float initialDownForce = 0;
    bool shouldBreak;
    float timeLeft;
    Platform platform;

    Animator anim;
    float animationTime;

    Vector3 originPos;
    Vector3 originRot;
    void Awake()
    {
        Respawn.AddToRespawnList(this,0);
        platform = transform.GetComponentInParent<Platform>();
        // This object needs a parent; the parent's pose is saved because the physics drop moves
        // the parent, not this object.
        originPos = transform.parent.position;
        originRot = transform.parent.eulerAngles;
        anim = transform.GetComponentInParent<Animator>();
    }
    
    void Update()
    {
        // Trace with breakTimer 2: after entry the timer climbs while shouldBreak is set; on the
        // first frame it reaches 2 the platform breaks and shouldBreak clears, and from then on
        // the timer keeps growing every frame.
        if (timeLeft >= breakTimer)
        {
            if (shouldBreak)
            {
                BreakPlatform();
                shouldBreak = false;
            }
            else
            {
                timeLeft += Time.deltaTime;
            }
        }else if (shouldBreak)
        {
            timeLeft += Time.deltaTime;
        }

        if (anim)
        {
            // Break stays negative before the break time and counts the seconds since it
            // afterwards; Shake counts from entry, and before any entry Break is -breakTimer.
            anim.SetFloat("Break", (timeLeft - breakTimer));
            anim.SetFloat("Shake", (timeLeft));
        }
    }

    public void BreakPlatform()
    {
        // Reaches the Platform's Deactivate, which clears its activated flag, so this trigger
        // cannot restart the timer until respawn.
        SendMessageUpwards("Deactivate",SendMessageOptions.DontRequireReceiver);

        if (physics)
        {
            Rigidbody rig = transform.parent.GetComponent<Rigidbody>();
            if (!rig)
            {
                // A Rigidbody is added only when missing; RespawnPlatform destroys it again.
                rig = transform.parent.gameObject.AddComponent<Rigidbody>();                
            }
            rig.AddForce(Vector3.down*initialDownForce);
        }
    }

    public void RespawnPlatform()
    {
        SendMessageUpwards("Activate", SendMessageOptions.DontRequireReceiver);

        if (!anim)
        {
            // Without an Animator, the parent material's alpha is set back to fully opaque.
            var color = transform.parent.GetComponent<Renderer>().material.color;
            color.a = 1;
            transform.parent.GetComponent<Renderer>().material.color = color;
        }
        else
        {
            anim.SetFloat("Break", 0);
            anim.SetFloat("Shake",0);
        }

        if (physics)
        {
            Rigidbody rig = transform.parent.GetComponent<Rigidbody>();
            if (rig)
            {
                Destroy(rig);
            }

            transform.parent.position = originPos;
            transform.parent.eulerAngles = originRot;
        }

        timeLeft = 0;
        shouldBreak = false;
    }

    void OnTriggerEnter(Collider c)
    {
        // !shouldBreak keeps a repeated entry from restarting a countdown already running.
        if (c.gameObject.layer == 9 && !shouldBreak && platform.activated)
        {
            shouldBreak = true;
            timeLeft = 0;
        }
    }


    #region IRespawn implementation

    public void ReInit()
    {
        RespawnPlatform();
    }

    #endregion
}
