/*
 * ttg is true during a layer-0 transition named by PlayerDot's ttg hash, then holds only while
 * custom.inside.
 */
using UnityEngine;

public class TransitionToGround : CustomBehaviour
{
    public bool ttg;
    public CustomState custom;
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ttg = animator.IsInTransition(0) ? animator.GetAnimatorTransitionInfo(0).userNameHash == PlayerDot.HashPara.ttg : custom.inside && ttg;
    }
}
