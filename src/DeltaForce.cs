/*
 * Pushes a rigidbody on layer 9 that is inside this trigger with a force taken from this object's
 * movement in each physics step, so the body is carried along.
 */
using UnityEngine;

public class DeltaForce : MonoBehaviour
{
    Vector3 lastPosition;
    Vector3 deltaPosition;
    Rigidbody player;

    void Awake()
    {
        lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        deltaPosition = transform.position - lastPosition;
        lastPosition = transform.position;

        if (player)
        {
            // Displacement over the step time squared gives the force; e.g. 0.02 units moved in a
            // 0.02 s step yields 50.
            player.AddForce(deltaPosition / (Time.deltaTime * Time.deltaTime));
        }
    }
    
    void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 9)
        {
            player = c.GetComponent<Rigidbody>();
        }
    }

        void OnTriggerExit(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            player = null;
        }
    }
}
