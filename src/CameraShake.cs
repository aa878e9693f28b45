/*
 * Shakes everything under this object by moving its children into a container that jitters with
 * falling strength. Being enabled means a shake is running. OnActivatorEnter starts a shake,
 * Update jitters the container, and OnActivatorRestart puts the children back and disables the
 * component. The static Shake calls go through the most recently awakened instance. Registering
 * for pre-respawn makes ReInit end any shake in progress.
 */
using UnityEngine;

[RequireComponent(typeof(VibrationController))]
public class CameraShake : MonoBehaviour, IActivable, IRespawn {


    private static CameraShake instance;
    public float shakeIntensity = 0.5f;
    public float shakeDuration = 0.5f;

    void Awake() {
        instance = this;

        Respawn.AddToPreRespawnList(this);
    }
    
    float currentShakeTime;
    Transform shakeContainer;

    /// <summary>
    /// If the component starts enabled, the first Update lands here with zero time left and
    /// disables it. That puts it in the disabled state that OnActivatorEnter requires.
    /// </summary>
    private void Update() {
        if(currentShakeTime > 0) {
            // The amplitude falls linearly to zero. With duration 0.5 and intensity 0.5, it is
            // 0.25 when 0.25 s remain.
            float lerp = currentShakeTime / shakeDuration * shakeIntensity;
            shakeContainer.localPosition = Random.insideUnitSphere * lerp;
            shakeContainer.localRotation = new Quaternion(Random.Range(-lerp, lerp), Random.Range(-lerp, lerp), Random.Range(-lerp, lerp), 1 + Random.Range(-lerp, lerp));
            currentShakeTime -= Time.deltaTime;
        }
        else {
            OnActivatorRestart();
        }
    }
    
    public void OnActivatorEnter() {
        // A shake that is already running is not restarted, but a Shake call still overwrites the
        // duration and intensity used by the running shake.
        if(!enabled) {
            if(!shakeContainer) {
                shakeContainer = new GameObject("CameraShakeContainer").transform;
                shakeContainer.parent = RuntimeObjectHolder.instance;
            }

            // The container matches this transform's pose, so the children keep the same relative
            // placement when they move under it.
            shakeContainer.position = transform.position;
            shakeContainer.rotation = transform.rotation;

            while(transform.childCount > 0) {
                transform.GetChild(0).parent = shakeContainer;
            }

            // The container becomes the only child, so jittering its local pose moves everything
            // that was under this object.
            shakeContainer.parent = transform;
            currentShakeTime = shakeDuration;
            enabled = true;
        }
    }

    public void OnActivatorRestart() {
        if(!enabled) {
            return;
        }

        enabled = false;

        if(shakeContainer) {
            shakeContainer.localPosition = Vector3.zero;
            shakeContainer.localRotation = Quaternion.identity;

            while(shakeContainer.childCount > 0) {
                shakeContainer.GetChild(0).parent = transform;
            }

            // The container is kept under RuntimeObjectHolder and reused by the next shake.
            shakeContainer.parent = RuntimeObjectHolder.instance;
        }
    }

    public static void Shake(float seconds) {
        instance.shakeDuration = seconds;
        instance.OnActivatorEnter();
    }

    public static void Shake(float duration, float intensity) {
        instance.shakeDuration = duration;
        instance.shakeIntensity = intensity;
        instance.OnActivatorEnter();
    }

    public void ReInit() {
        OnActivatorRestart();
    }
}
