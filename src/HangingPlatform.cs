/*
 * Swings a hanging rigidbody sideways while a layer 9 collider is inside its trigger. On entry the
 * platform receives the player's last recorded velocity, with the vertical part halved and the
 * whole scaled by forceMultiplier. After that, each physics step pushes it along world right by
 * joystick axis or device tilt input, and its speed is capped at 5.
 */
using UnityEngine;

public class HangingPlatform : MonoBehaviour
{
    public Rigidbody rig;
    public float forceMultiplier = 0.75f;
    public float accelerometerForce = 0.75f;

    Vector3 lastPlayerVelocity;
    Rigidbody playerRig;
    bool playerInside;

    void Start()
    {
        playerRig = PlayerDot.instance.rig;
    }


    void LateUpdate()
    {
        lastPlayerVelocity = playerRig.velocity;
        // Halving y softens the vertical part of the kick that OnTriggerEnter applies from this
        // stored velocity.
        lastPlayerVelocity.y *= 0.5f;
    }

    void FixedUpdate()
    {
        if (!playerInside)
            return;
        float _input;
        // The editor reads one of two joystick axes, chosen by the Solo4Ejes flag; desktop players
        // use JoyAxis3 inverted; other platforms use accelerometer x.
        if (Application.isEditor)
        {
            if (PlayerDot.instance.casos.Solo4Ejes)
            {
                _input = Input.GetAxis("JoyAxis5");
            }
            else
            {
                _input = -Input.GetAxis("JoyAxis3");
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            _input = -Input.GetAxis("JoyAxis3");
        }
        else
        {
            _input = Input.acceleration.x;
        }

        // Dividing by deltaTime scales the input to a per-step force; e.g. input 0.5,
        // accelerometerForce 0.75 and a 0.02 s step give 18.75 before forceMultiplier.
        _input = _input * accelerometerForce / Time.deltaTime;

        rig.AddForce(Vector3.right * _input * forceMultiplier);

        // sqrMagnitude 25 is speed 5; anything faster is rescaled to exactly 5, keeping its
        // direction.
        if (rig.velocity.sqrMagnitude > 25)
        {
            rig.velocity = rig.velocity.normalized * 5;
        }

    }


    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            rig.velocity += lastPlayerVelocity * forceMultiplier;
            playerInside = true;
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.gameObject.layer == 9)
        {
            playerInside = false;
        }
    }
}
