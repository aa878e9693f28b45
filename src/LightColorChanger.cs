/*
 * Fades a Light's color and intensity to new values over transitionDuration. The fade starts when
 * a layer 9 collider enters the trigger, unless isNotify is set. It can also start from the
 * INotify OnStart or OnEnd callbacks, which ignore isNotify and enabled. The static blocked field
 * makes fades from all instances run one at a time, and onlyOnce disables only the trigger path.
 */
using UnityEngine;
using System.Collections;

public class LightColorChanger : MonoBehaviour, INotify {

    public Light light;
    public bool isNotify = false;

    public Color newColor = Color.white;
    public float intensity = 1;
    public float transitionDuration = 1;
    public bool onlyOnce = true;
    public bool onEnd = true;
    private static LightColorChanger blocked = null;
    const float stepWait = 0;

    void OnTriggerEnter(Collider c) {
        if(!enabled || isNotify) {
            return;
        }

        if(c.gameObject.layer == 9) {
            StartChanger();
        }
    }

    private void StartChanger() {
        if(onlyOnce) {
            enabled = false;
        }

        StartCoroutine(CrossFadeColor());
    }

    private IEnumerator CrossFadeColor() {

        // Waits while another instance's fade is running, unless that instance's object is
        // inactive and its coroutine has stopped.
        while(blocked && blocked.gameObject.activeInHierarchy) {
            yield return new WaitForSeconds(stepWait);
        }

        blocked = this;

        float total = 0;

        float lastTime = Time.time;

        while(total < transitionDuration) {
            float currentTime = Time.time;

            float delta = currentTime - lastTime;

            total += delta;

            light.color = Utiles.MoveColorTowards(light.color, newColor, transitionDuration, delta);
            // Intensity moves at one unit per transitionDuration. Going from 0 to 2 over 1 s, it
            // reaches 1 by the end of the loop and is then snapped to 2.
            light.intensity = Mathf.MoveTowards(light.intensity, intensity, delta / transitionDuration);

            lastTime = currentTime;

            yield return new WaitForSeconds(stepWait);
        }

        // Snaps both values to their targets once the time has run out.
        light.color = newColor;
        light.intensity = intensity;
        blocked = null;
    }

    #region INotify implementation

    public void OnEnd() {
        if(onEnd) {
            StartChanger();
        }
    }

    public void OnStart() {
        if(!onEnd) {
            StartChanger();
        }
    }

    public void OnReturn() {
    }

    public void OnCancel() {
    }

    public void OnExit() {
    }

    #endregion

    private void OnDrawGizmos() {
        BoxCollider b = GetComponent<BoxCollider>();

        if(!b) {
            return;
        }
        Color tmp = newColor;
        tmp.a = 0.8f;
        Gizmos.color = tmp;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.DrawCube(Vector3.zero + b.center, b.size);
    }
}
