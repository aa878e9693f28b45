/*
 * While a collider on layer 9 is inside the trigger, PlayerDot's look target is lookAt; it is
 * cleared on exit.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform lookAt;

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            PlayerDot.instance.lookTarget = lookAt;
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            PlayerDot.instance.lookTarget = null;
        }
    }
}
