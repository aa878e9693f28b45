/*
 * Runs a trigger-driven move of its MovableObjects and notifies the INotify components on its own
 * object at each stage. An entering activator calls OnStart and enables FixedUpdate, which steps
 * the objects for moveTime seconds and waits until they all report finished. It then commits them,
 * activates chained movers, calls OnEnd and hides this object after deactivateTime. If the
 * activator leaves first, the move either runs back and ends with OnCancel, or stops with OnExit.
 * The returning flag picks the direction.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour, IRespawn {
    public MovableObjects[] objects;

    public float returnSpeed = 1f;

    public float moveTime;
    public bool canReturn;
    public ObjectMover[] chainableMovers;
    public int activationCount;
    public float deactivateTime;
    public bool respawnable;
    public bool triggerByPlayer = true;
    public bool triggerByCollider;
    public Collider activator;
    public bool deactivateOnAwake;
    public bool keepActive;
    /// <summary>
    /// Counts ActivateMover calls from other movers toward activationCount.
    /// </summary>
    private int currentActivationCount;
    /// <summary>
    /// Seconds of forward movement done; finishing a return and ReInit reset it to 0.01, and
    /// OnEnter subtracts the return time from it.
    /// </summary>
    private float currentMoveTime = 0.01f;
    private float currentReturnTime = 0.01f;
    private bool returning;
    private Collider col;
    private bool loaded;
    private INotify[] notifyScripts;

    public float CurrentTime
    {
        get { return currentMoveTime; }
    }

    public float CurrentReturnTime
    {
        get { return currentReturnTime; }
    }

	// Use this for initialization
	void Awake () 
    {
        // FixedUpdate stays off until a trigger starts a move; the respawn registration happens
        // regardless of respawnable, which ReInit checks instead.
        enabled = false;
        notifyScripts = GetComponents<INotify>();
        Respawn.AddToRespawnList(this, 0);
        col = GetComponent<Collider>();
        if (deactivateOnAwake)
        {
            gameObject.SetActive(false);
        }
	}

    void FixedUpdate()
    {
        if (!returning)
        {
            Moving();
        }
        else
        {
            Returning();
        }
    }

    private void Moving()
    {
        // Past moveTime the objects are no longer stepped, but the finish waits, re-checking every
        // step, until every IReady reports finished.
        if (currentMoveTime < moveTime)
        {
            foreach (MovableObjects o in objects)
            {
                o.Move(moveTime);
            }
            currentMoveTime += Time.deltaTime;
        }
        else if (AllObjectsFinished())
        {
            foreach (MovableObjects o in objects)
            {
                o.OnFinish();
            }
            foreach (ObjectMover o in chainableMovers)
            {
                o.ActivateMover();
            }
            foreach (INotify i in notifyScripts)
            {
                i.OnEnd();
            }
            enabled = false;
            // While this deactivation is pending, OnTriggerEnter ignores new entries.
            Invoke("DeactivateMover", deactivateTime);
        }
    }

    private void Returning()
    {
        foreach (MovableObjects o in objects)
        {
            // Both sides scale by returnSpeed: with returnSpeed 2 after 1 s of forward movement,
            // the objects move back twice as fast and the return ends after 0.5 s.
            o.Return(moveTime / returnSpeed);
        }
        currentReturnTime += Time.deltaTime * returnSpeed;
        if (currentReturnTime > currentMoveTime)
        {
            currentMoveTime = 0.01f;
            currentReturnTime = 0.01f;
            returning = false;
            foreach (MovableObjects o in objects)
            {
                o.OnCancel();
            }
            foreach (INotify i in notifyScripts)
            {
                i.OnCancel();
            }
            enabled = false;
        }
    }

    void OnTriggerEnter(Collider c)
    {
        // A new enter is ignored while moving forward and once finished, until the deactivation;
        // it is accepted only when idle or while returning.
        if ((enabled && !returning) || IsInvoking("DeactivateMover"))
        {
            return;
        }
        // Layer 9 starts the move only when triggerByPlayer is set; otherwise only the assigned
        // activator collider does.
        if ((triggerByPlayer && c.gameObject.layer == 9)
            || (triggerByCollider && c.Equals(activator)))
        {
            OnEnter();
        }
    }

    private void OnEnter()
    {
        foreach (INotify i in notifyScripts)
        {
            i.OnStart();
        }
        // On a fresh start both timers are 0.01, giving 0. After 0.8 s forward and a return time
        // that has reached 0.31, the result is 0.49, so forward movement resumes from the progress
        // left.
        currentMoveTime -= currentReturnTime;
        returning = false;
        enabled = true;
    }

    /// <summary>
    /// Completes a move instantly, with no stepping or IReady wait: it calls OnStart, then does
    /// what a finished move does, but hides the object at once instead of after deactivateTime.
    /// </summary>
    public void Execute()
    {
        foreach (INotify i in notifyScripts)
        {
            i.OnStart();
        }
        foreach (MovableObjects o in objects)
        {
            o.OnFinish();
        }
        foreach (ObjectMover o in chainableMovers)
        {
            o.ActivateMover();
        }
        foreach (INotify i in notifyScripts)
        {
            i.OnEnd();
        }
        enabled = false;
        DeactivateMover();
    }

    /// <summary>
    /// An exit counts only when the leaving collider is an enabled activator and the other enabled
    /// activator kind is not still overlapping this collider's bounds. Without a collider here, any
    /// enabled activator leaving counts.
    /// </summary>
    private bool NotColliding(Collider c)
    {
        if (col)
        {
            if (triggerByPlayer && c.gameObject.layer == 9)
            {
                if (triggerByCollider)
                {
                    if (col.bounds.Intersects(activator.bounds))
                    {
                        return false;
                    }
                }
                return true;
            }
            else if (triggerByCollider && c.Equals(activator))
            {
                if (triggerByPlayer)
                {
                    if (col.bounds.Intersects(PlayerDot.instance.capsule.bounds))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        else if ((triggerByPlayer && c.gameObject.layer == 9) || (triggerByCollider && c.Equals(activator)))
        {
            return true;
        }
        return false;
    }

    void OnTriggerExit(Collider c)
    {
        if (NotColliding(c))
        {
            if (canReturn)
            {
                foreach (INotify i in notifyScripts)
                {
                    i.OnReturn();
                }
                currentReturnTime = 0.01f;
                returning = true;
            }
            else
            {
                if (!keepActive)
                {
                    foreach (INotify i in notifyScripts)
                    {
                        i.OnExit();
                    }
                    enabled = false;
                }
            }
        }

    }

    private bool AllObjectsFinished()
    {
        bool hasFinished = true;
        foreach (MovableObjects o in objects)
        {
            hasFinished &= o.HasFinished();
        }
        return hasFinished;
    }

    private void ActivateMover()
    {
        // With activationCount 3 the object appears on the third call and the count starts over; a
        // count of 0 or 1 shows it on every call.
        ++currentActivationCount;
        if (currentActivationCount >= activationCount)
        {
            currentActivationCount = 0;
            gameObject.SetActive(true);
        }
    }

    private void DeactivateMover()
    {
        gameObject.SetActive(false);
    }

    public void ReInit()
    {
        if (!respawnable)
        {
            return;
        }
        currentActivationCount = 0;
        // A deactivation still pending from before the respawn would hide the mover again.
        CancelInvoke("DeactivateMover");
        // The mover starts visible only when it needs no chained activations.
        gameObject.SetActive(activationCount <= 0);
        currentMoveTime = 0.01f;
        currentReturnTime = 0.01f;
    }

    void OnDrawGizmos()
    {
        Color c = Color.yellow;
        c.a = 0.5f;
        Gizmos.color = c;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        BoxCollider bc = GetComponent<BoxCollider>();
        if (bc)
        {
            Gizmos.DrawCube(bc.center, bc.size);
        }
        else
        {
            Gizmos.DrawCube(Vector3.zero, Vector3.one);
        }
    }
}
