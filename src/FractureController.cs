/*
 * Tilts this object when a layer 9 collider enters its trigger, then releases its child
 * rigidbodies to fall and can reveal verticalPlatform. OnTriggerEnter makes all the bodies
 * kinematic and starts the tilt. Update sums the rotation, and once its magnitude reaches
 * fallAngle it makes the bodies non-kinematic, shows verticalPlatform and puts frictionMaterial on
 * this object's colliders. The object deactivates after dropping 100 units below its starting
 * height.
 */
using UnityEngine;

public class FractureController : MonoBehaviour, IRespawn
{
    public Transform verticalPlatform;
    public PhysicMaterial frictionMaterial;
    public Vector3 fallDirection = Vector3.forward;
    public float fallAngle = -10;

    bool isActive;
    Rigidbody[] rigidBodys;
    Vector3 rotation = Vector3.zero, originalPosition;
    Collider[] colliders;
    void Awake()
    {
        originalPosition = transform.position;
        Respawn.AddToRespawnList(this, 0);
        // GetComponentsInChildren also includes a Rigidbody on this object itself.
        rigidBodys = transform.GetComponentsInChildren<Rigidbody>();
        colliders = GetComponents<Collider>();

        if (verticalPlatform)
        {
            // Kept hidden until the fall begins.
            verticalPlatform.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (isActive)
        {
            Vector3 k = fallDirection * Time.deltaTime;
            rotation += k;
            transform.Rotate(k);
            if (rotation.magnitude >= fallAngle)
            {
                foreach (Rigidbody rig in rigidBodys)
                {
                    rig.isKinematic = false;
                }
                isActive = false;

                if(verticalPlatform)
                {
                    verticalPlatform.gameObject.SetActive(true);
                }

                foreach (Collider col in colliders)
                {
                    col.material = frictionMaterial;
                }
            }
        }

        if(transform.position.y <= originalPosition.y-100)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider c)
    {
        // Trigger messages still reach a disabled MonoBehaviour, so this check stops a disabled
        // controller from starting the tilt.
        if (!enabled) return;

        if (c.gameObject.layer == 9)
        {
            foreach (Rigidbody rig in rigidBodys)
            {
                rig.isKinematic = true;
            }

            isActive = true;
        }
    }


    #region IRespawn implementation

    public void ReInit()
    {
      
    }

    #endregion
}
