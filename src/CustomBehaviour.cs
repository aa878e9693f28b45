/*
 * Base for state machine behaviours that keeps an Animator handed in through Init.
 */
using UnityEngine;

public class CustomBehaviour : StateMachineBehaviour 
{
    protected Animator anim;
    public void Init(Animator a)
    {
        anim = a;
    }
}
