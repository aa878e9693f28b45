/*
 * Drives the player's Final IK effectors between OnStart and OnExit calls. Each Update computes a
 * 0 to 1 blend from the player's horizontal distance or elapsed time, optionally scaled by facing
 * alignment, then applies every configured effector's target and weights scaled by it, plus chain
 * settings and a look-at weight. OnExit zeroes effectors and look-at and disables the component.
 * Update relies on player, ik and the effectors having been filled by Start, which waits until end
 * of frame first.
 */
using RootMotion.FinalIK;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Inspector settings for one effector; effector, chain and name are filled at runtime, and
/// leftOrRight may swap them between hands.
/// </summary>
[Serializable]
public class MyIKEffector
{
    public FullBodyBipedEffector effectorType;
    public Transform target;
    [Range(0, 1)]
    public float positionWeight, rotationWeight;
    [HideInInspector]
    public IKEffector effector;

    [HideInInspector]
    public FullBodyBipedEffector lastEffectorType;

    [HideInInspector]
    public string name = "Body";

    public bool useChain;
    [Range(0, 1)]
    public float pull, reach, push;
    [Range(-1f, 1f)]
    public float pushParent;
    [HideInInspector]
    public FBIKChain chain;
}

public class NotifyIKController : MonoBehaviour, INotify
{
    public bool useDistance, useTime, sameDirection, leftOrRight;
    public float timeWeight;
    public MyIKEffector[] effectors;

    //indica si el efector de cabeza debe estar activo
    public bool headEffector;
    public Transform lookAtTarget;
    [Range(0, 1)]
    public float lookWeight;

    FullBodyBipedIK ik;
    LookAtIK lookIK;
    Transform player;
    IEnumerator Start()
    {
        // Update stays off until OnStart enables it.
        enabled = false;
        yield return new WaitForEndOfFrame();
        player = PlayerDot.instance.transform;
        ik = player.GetComponent<FullBodyBipedIK>();
        lookIK = player.GetComponent<LookAtIK>();

        SetupEffectors();
    }

    void SetupEffectors()
    {
        for (int i = 0, iMax = effectors.Length; i < iMax; i++)
        {
            SetupEffector(effectors[i]);
        }
    }
    void SetupEffector(MyIKEffector effector)
    {
        // Effector types without a case leave the name empty.
        string name = string.Empty;
        switch (effector.effectorType)
        {
            case FullBodyBipedEffector.Body:
                name = "Body";
                break;
            case FullBodyBipedEffector.LeftHand:
                name = "Left Hand";
                break;
            case FullBodyBipedEffector.LeftFoot:
                name = "Left Foot";
                break;
            case FullBodyBipedEffector.LeftThigh:
                name = "Left Thigh";
                break;
            case FullBodyBipedEffector.LeftShoulder:
                name = "Left Shoulder";
                break;
            case FullBodyBipedEffector.RightHand:
                name = "Right Hand";
                break;
            case FullBodyBipedEffector.RightFoot:
                name = "Right Foot";
                break;
            case FullBodyBipedEffector.RightThigh:
                name = "Right Thigh";
                break;
            case FullBodyBipedEffector.RightShoulder:
                name = "Right Shoulder";
                break;
            default:
                break;
        }

        effector.name = name;

        // Runs only if the player has a FullBodyBipedIK with a solver; otherwise effector and
        // chain keep their prior values.
        if (ik && ik.solver != null)
        {
            effector.effector = ik.solver.GetEffector(effector.effectorType);
            effector.chain = ik.solver.GetChain(effector.effectorType);
        }
    }

    float dist;
    float lerp;
    float currentTime;
    void Update()
    {
        if (useDistance)
        {
            // Distance lies in this object's local XZ plane, ignoring height; lerp drops linearly
            // from 1 at the center to 0 at 0.5 units, e.g. 0.2 gives 0.6.
            Vector3 pos = transform.InverseTransformPoint(player.position);
            dist = Mathf.Sqrt(pos.x * pos.x + pos.z * pos.z);
            lerp = Mathf.Clamp01(1f - Mathf.Abs(dist / 0.5f));
        }
        else if (useTime)
        {
            // Ramps from 0 to 1 over timeWeight seconds and then holds, e.g. timeWeight 2 after
            // 0.5 s gives 0.25; with neither mode set, lerp keeps its last value.
            currentTime += Time.deltaTime;
            lerp = Mathf.Min(currentTime, timeWeight) / timeWeight;
        }

        // Opposite or perpendicular forward vectors give 0, matching ones leave lerp unchanged.
        if (sameDirection)
        {
            float dot = Vector3.Dot(player.transform.forward, transform.forward);
            dot = Mathf.Clamp01(dot);
            lerp *= dot;
        }

        for (int i = 0, iMax = effectors.Length; i < iMax; i++)
        {
            CopyEffector(effectors[i]);
        }

        if (headEffector && lookIK && lookIK.solver != null)
        {
            lookIK.solver.target = lookAtTarget;
            // Equals lookWeight times lerp.
            lookIK.solver.IKPositionWeight = Mathf.Lerp(0, lookWeight, lerp);
        }
    }

    #region implemented methods
    public void OnStart()
    {
        enabled = true;
        currentTime = 0;
    }
    public void OnExit()
    {
        // Only target and weights are cleared; chain settings keep their last values.
        for (int i = 0, iMax = effectors.Length; i < iMax; i++)
        {
            ResetEffector(effectors[i]);
        }

        if (lookIK && lookIK.solver != null)
        {
            lookIK.solver.IKPositionWeight = 0;
            lookIK.solver.target = null;
        }
        enabled = false;
    }
    void CopyEffector(MyIKEffector e)
    {
        if (e == null)
            return;

        // A player facing the same way as this object (dot above 0) uses the right hand, otherwise
        // the left; on a switch the previous hand is zeroed first so it keeps no weight.
        if (leftOrRight)
        {
            float t = Vector3.Dot(player.transform.forward, transform.forward);
            if (t > 0)
            {
                if (e.effector != ik.solver.effectors[(int)FullBodyBipedEffector.RightHand])
                {
                    ResetEffector(e);
                    e.effector = ik.solver.effectors[(int)FullBodyBipedEffector.RightHand];
                    e.chain = ik.solver.GetChain(FullBodyBipedEffector.RightHand);
                }
            }
            else
            {
                if (e.effector != ik.solver.effectors[(int)FullBodyBipedEffector.LeftHand])
                {
                    ResetEffector(e);
                    e.effector = ik.solver.effectors[(int)FullBodyBipedEffector.LeftHand];
                    e.chain = ik.solver.GetChain(FullBodyBipedEffector.LeftHand);
                }
            }
        }

        // Weights scale linearly with lerp, e.g. positionWeight 0.8 at lerp 0.5 gives 0.4.
        e.effector.target = e.target;
        e.effector.positionWeight = Mathf.Lerp(0, e.positionWeight, lerp);
        e.effector.rotationWeight = Mathf.Lerp(0, e.rotationWeight, lerp);

        if (e.useChain && e.chain != null)
        {
            e.chain.pull = e.pull;
            e.chain.reach = e.reach;
            e.chain.push = e.push;
            e.chain.pushParent = e.pushParent;
        }
    }
    void ResetEffector(MyIKEffector e)
    {
        e.effector.target = null;
        e.effector.positionWeight = 0;
        e.effector.rotationWeight = 0;
    }

    /// <summary>
    /// The remaining INotify callbacks take no action.
    /// </summary>
    public void OnEnd()
    {
    }
    public void OnReturn()
    {
    }
    public void OnCancel()
    {
    }
    #endregion
}
