/*
 * Writes a random idle variant to the IdleInt animator parameter when its sub-state machine is
 * entered and resets it to 0 on exit or RestartIdle. While outside, each Update call adds frame
 * time and re-enters after waitForIdle seconds. Init must supply anim first, since every parameter
 * write goes through it.
 */
using UnityEngine;

public class IdleBehaviour : CustomBehaviour
{
    public int numberOfStates = 6;
    public float waitForIdle = 5;

    float idleTime;
    
    private readonly int m_HashRandomIdlePara = Animator.StringToHash("IdleInt");
    int lastIdle = -1;
    bool inside = false;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (inside)
            return;
        inside = true;
        // The upper bound of Random.Range is exclusive, so picks run from 1 to numberOfStates; the
        // loop rerolls any repeat of the previous pick.
        int randomIdle = Random.Range(1, numberOfStates + 1);
        while(randomIdle == lastIdle)
            randomIdle = Random.Range(1, numberOfStates + 1);
        anim.SetInteger(m_HashRandomIdlePara, randomIdle);
        lastIdle = randomIdle;
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        inside = false;
        idleTime = 0;
        anim.SetInteger(m_HashRandomIdlePara, 0); 
    }
    public void Update()
    {
        if(!inside)
        {
            idleTime += Time.deltaTime;
            if(idleTime >= waitForIdle)
                OnStateMachineEnter(anim,-1);
        }
    }
    public void RestartIdle()
    {
        if (!anim.isInitialized)
            return;

        inside = false;
        idleTime = 0;
        anim.SetInteger(m_HashRandomIdlePara, 0);
    }
}
