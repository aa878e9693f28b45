/*
 * Sends PlayerKilled to PlayerDot when an object on layer 9 touches it, by trigger or by
 * collision, as long as kill is set. Each activator enter or restart flips kill, so a matching
 * pair leaves it as it began.
 */
using UnityEngine;

public class KillOnTouch : MonoBehaviour, IActivable {
    public bool kill = true;

    void OnTriggerEnter(Collider c)
    {
        if(!kill) return;

        if(c.gameObject.layer == 9)
		    PlayerDot.instance.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
    }

    void OnCollisionEnter(Collision c)
    {
        if(!kill) return;

        if(c.gameObject.layer == 9)
            PlayerDot.instance.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
    }

	#region IActivable implementation
    public void OnActivatorEnter ()
    {
        this.kill = !this.kill;
    }

    public void OnActivatorRestart ()
    {
        this.kill = !this.kill;
    }
    #endregion
}
