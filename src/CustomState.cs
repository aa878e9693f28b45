/*
 * Flags whether the animator is currently inside the sub-state machine carrying this behaviour.
 */
using UnityEngine;

public class CustomState : CustomBehaviour 
{
    public bool inside;
    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        inside = true;
    }
    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        inside = false;
    }
}
