/*
 * Sends PlayerKilled to objects on layer 9 that it hits, but only while its rigidbody is not
 * kinematic, so kinematic rocks are harmless.
 */
using UnityEngine;

public class RocksOfDeath : MonoBehaviour 
{
    private Rigidbody rig;

    void Awake()
    {
        this.rig = this.GetComponent<Rigidbody>();
    }

    void OnCollisionEnter(Collision c)
    {
        if(this.rig.isKinematic)
            return;

        if(c.gameObject.layer == 9)
        {
            c.gameObject.SendMessage("PlayerKilled", SendMessageOptions.DontRequireReceiver);
        }
    }
}
