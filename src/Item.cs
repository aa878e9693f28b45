/*
 * Destroys its own object when something on layer 9 enters its trigger.
 */
using UnityEngine;

public class Item : MonoBehaviour {
    void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            Destroy(this.gameObject);
        }
    }
}
