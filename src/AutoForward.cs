/*
 * A layer-9 collider entering this trigger copies autoForward into the static
 * PlayerController.autoForward flag.
 */
using UnityEngine;

public class AutoForward : MonoBehaviour 
{
    public bool autoForward;

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            PlayerController.autoForward = autoForward;
        }
    }
}
