/*
 * Prepares the player's Final IK components in Awake and, while activated, pins hands and feet to
 * optional target transforms through Unity's animator IK on the base layer. Awake auto-detects
 * biped references from the cached model transform when none are filled, applies them, sets the
 * solver iteration count, and points the look-at head at the detected head bone. OnActivatorEnter
 * toggles activation, so each activator hit flips limb IK on or off.
 */
using UnityEngine;
using RootMotion;
using RootMotion.FinalIK;

public class PlayerIK : MonoBehaviour, IActivable
{
    public bool activated = true;
    //for hands
    [Header("Hands")]
    public Transform leftHand;
    public Transform rightHand;

    public float leftHandPositionWeight = 1;
    public float leftHandRotationWeight = 1;
    public float rightHandPositionWeight = 1;
    public float rightHandRotationWeight = 1;

    [Header("Feet")]
    public Transform leftFoot;
    public Transform rightFoot;

    public float leftFootPositionWeight = 1;
    public float leftFootRotationWeight = 1;
    public float rightFootPositionWeight = 1;
    public float rightFootRotationWeight = 1;

    public float maintainHeadRotationWeight = 1;

    Animator anim;

    public int solverIterations;

    FullBodyBipedIK ik;
    LookAtIK lookIK;

    void Awake()
    {
         anim = GetComponent<Animator>();

         ik = GetComponent<FullBodyBipedIK>();

         // Detection fills ik.references in place only when the inspector left them empty, before
         // SetReferences applies them.
         if (!ik.references.isFilled)
             BipedReferences.AutoDetectReferences(ref ik.references, ModelSelectorSystem.GetCachedTransform(), BipedReferences.AutoDetectParams.Default);

         ik.SetReferences(ik.references, null);
         ik.solver.iterations = solverIterations;

         lookIK = GetComponent<LookAtIK>();

         lookIK.solver.head.transform = ik.references.head;

         ik.solver.headMapping.maintainRotationWeight = maintainHeadRotationWeight;
    }

    void OnAnimatorIK(int layerIndex)
    {
        // Only layer 0 is handled; a limb without a target transform gets no goal set this pass.
        if (!activated || layerIndex != 0)
            return;

        // Weights blend from 0 (animated pose) to 1 (target), so the defaults of 1 pin each limb
        // fully.
        if (leftHand)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandPositionWeight);
            anim.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
            anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandRotationWeight);
            anim.SetIKRotation(AvatarIKGoal.LeftHand, leftHand.rotation);
        }
        if (rightHand)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandPositionWeight);
            anim.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);
            anim.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHandRotationWeight);
            anim.SetIKRotation(AvatarIKGoal.RightHand, rightHand.rotation);
        }
        if (leftFoot)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.LeftFoot, leftFootPositionWeight);
            anim.SetIKPosition(AvatarIKGoal.LeftFoot, leftFoot.position);
            anim.SetIKRotationWeight(AvatarIKGoal.LeftFoot, leftFootRotationWeight);
            anim.SetIKRotation(AvatarIKGoal.LeftFoot, leftFoot.rotation);
        }
        if (rightFoot)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.RightFoot, rightFootPositionWeight);
            anim.SetIKPosition(AvatarIKGoal.RightFoot, rightFoot.position);
            anim.SetIKRotationWeight(AvatarIKGoal.RightFoot, rightFootRotationWeight);
            anim.SetIKRotation(AvatarIKGoal.RightFoot, rightFoot.rotation);
        }
    }



    #region implemented methods
    public void OnActivatorEnter()
    {
        activated = !activated;
    }

    public void OnActivatorRestart()
    {
        
    }
    #endregion
}
