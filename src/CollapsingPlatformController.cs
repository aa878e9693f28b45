/*
 * Tilts a platform when something first hits it, then lets it fall under physics, and puts it back
 * on respawn. A collision while the body is kinematic makes it non-kinematic and starts the tilt
 * in Update. Once the summed rotation reaches fallAngle, the constraints are cleared and
 * frictionMaterial goes on every collider. The platform deactivates itself after dropping 100
 * units below its start. ReInit, registered with Respawn in Awake, restores the kinematic state,
 * the saved pose and an active GameObject.
 */
using UnityEngine;

public class CollapsingPlatformController : MonoBehaviour, IRespawn
{
    public PhysicMaterial frictionMaterial;
    public Vector3 fallDirection = Vector3.forward;
    public float fallAngle = -10;
 
    bool isActive;
    Rigidbody rigidBody;
    Vector3 rotation = Vector3.zero, originalPosition;
    Quaternion originalRotation;
    Collider[] colliders;

    void Awake()
    {
        isActive = false;
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        Respawn.AddToRespawnList(this,0);
        rigidBody = transform.GetComponent<Rigidbody>();
        colliders = GetComponents<Collider>();
    }

    void InitializeValues()
    {
        gameObject.SetActive(true);
        isActive = false;
        rigidBody.isKinematic = true;
        rigidBody.constraints = RigidbodyConstraints.None;
        foreach (Collider col in colliders)
        {
            col.material = null;
        }
        transform.position = originalPosition;
        transform.rotation = originalRotation;
        // Clearing the summed rotation lets the next tilt measure from zero again.
        rotation = Vector3.zero;
    }

    void Update()
    {
        if (isActive)
        {            
            Vector3 step = fallDirection*Time.deltaTime;            
            // rotation sums each frame's Euler step, so its magnitude is the total tilt; e.g.
            // fallDirection (0,0,20) over 0.5 s gives magnitude 10.
            rotation += step;
            transform.Rotate(step);
            if (rotation.magnitude >= fallAngle)
            {
                rigidBody.isKinematic = false;
                isActive = false;
                rigidBody.constraints = RigidbodyConstraints.None;

                foreach (Collider col in colliders)
                {
                    col.material = frictionMaterial;
                }
            }
        }

        if (transform.position.y <= originalPosition.y - 100)
        {
            gameObject.SetActive(false);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only contact while still kinematic starts the collapse; once the body is non-kinematic,
        // later hits are ignored.
        if (!rigidBody.isKinematic) return;

        if (collision.gameObject.layer == 9)
        {
            // A layer 9 hitter freezes the body so physics does not move it while Update tilts it;
            // the constraints are cleared when the fall begins.
            rigidBody.constraints = RigidbodyConstraints.FreezeAll;
        }

        isActive = true;
        rigidBody.isKinematic = false;
    }

    public void ReInit()
    {
        Debug.Log("Respawn Platforms");
        InitializeValues();
    }
}
