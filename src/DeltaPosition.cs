/*
 * Carries the PlayerDot instance along with this object by adding this object's per-frame
 * displacement to its position, on the axes not marked in constrains. The component starts
 * disabled. A layer 9 collider entering the trigger, or a call to Enable, switches it on, and both
 * reset lastPosition first so the first delta is not the distance moved while it was off.
 * fixedUpdate and lateUpdate choose which loop applies the delta; with both true it is applied in
 * each. ReInit, called through Respawn, disables it.
 */
using UnityEngine;

public class DeltaPosition : MonoBehaviour, IRespawn
{
    public DeltaConstrains constrains;
    public bool enableOnTriggerEnter = true;
    public bool fixedUpdate;
    public bool lateUpdate = true;

    Vector3 lastPosition;
    Vector3 deltaPosition;
    Vector3 deltaConstrains;

    void Awake()
    {
        enabled = false;
        lastPosition = transform.position;
        deltaConstrains = Vector3.zero;
        // A constrained axis gets factor 0, so Vector3.Scale drops movement on that axis; e.g.
        // with y constrained, (1,2,3) becomes (1,0,3).
        deltaConstrains.x = constrains.x ? 0 : 1;
        deltaConstrains.y = constrains.y ? 0 : 1;
        deltaConstrains.z = constrains.z ? 0 : 1;
        Respawn.AddToRespawnList(this,0);
    }

    void FixedUpdate()
    {
        if (!fixedUpdate) return;

        deltaPosition = transform.position - lastPosition;
        deltaPosition = Vector3.Scale(deltaPosition,deltaConstrains);

        lastPosition = transform.position;

        PlayerDot.instance.transform.position += deltaPosition;
    }

    void LateUpdate()
    {
        if (!lateUpdate) return;

        deltaPosition = transform.position - lastPosition;
        deltaPosition = Vector3.Scale(deltaPosition,deltaConstrains);
        
        lastPosition = transform.position;

        PlayerDot.instance.transform.position += deltaPosition;
    }

   
    void OnTriggerEnter(Collider c)
    {
        if(enableOnTriggerEnter && c.gameObject.layer == 9)
        {
            // Resetting before enabling avoids a jump by the distance moved while disabled.
            lastPosition = transform.position;
            enabled = true;
        }
    }

        void OnTriggerExit(Collider c)
    {
        if (enableOnTriggerEnter && c.gameObject.layer == 9)
        {
            enabled = false;               
        }
    }

    void OnDisable()
    {
        enabled = false;
    }

    public void Enable()
    {
        lastPosition = transform.position;
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;
    }

    public void ReInit()
    {
        enabled = false;
    }

    /// <summary>
    /// Per-axis flags for movement that is ignored; serializable so they can be edited in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class DeltaConstrains
    {
        public bool x;
        public bool y;
        public bool z;
    }
}
