using UnityEngine;

/// <summary>
/// Vibrates the phone once each time the camera shake on this object starts.
/// </summary>
public class VibrationController : MonoBehaviour
{
    CameraShake shake;
    bool shaking;

    void Awake()
    {
        shake = GetComponent<CameraShake>();
        shaking = shake.enabled;
    }

    void Update()
    {
        if (shake.enabled && !shaking)
        {
            Handheld.Vibrate();
        }
        shaking = shake.enabled;
    }
}
