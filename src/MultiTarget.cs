/*
 * Each LateUpdate moves the parent of the main camera over the average of the targets, raised by
 * height on its local y. The average is computed in the rig's own local space and local z is kept
 * at zero, so the rig slides within its own plane without changing depth.
 */
using UnityEngine;

public class MultiTarget : MonoBehaviour, IActivable {

    public Transform[] targets;
    public float currentDistance = 0;
    public float largestDistance = 0;
    public float distance;
    public float height = 5;  // Height we want the camera to be above the target
    public float speed = 1;

    private Transform cam;

    private void Start() {
        cam = Camera.main.transform.parent;
    }

    void LateUpdate() {
        Vector3 centro = Vector3.zero;
        for(int i = 0; i < targets.Length; i++) {
            // Averaging in the rig's local space lets a single local-z value, set to zero below,
            // hold the depth.
            centro += cam.InverseTransformPoint(targets[i].position);
        }

        centro = centro / targets.Length;

        Vector3 v = new Vector3();

        v.x = centro.x;
        v.y = centro.y + height;
        // Zero local z keeps the rig at its current depth along its own forward axis.
        v.z = 0;

        cam.position = cam.TransformPoint(v);
    }

    /// <summary>
    /// Compares every ordered pair, including each target with itself, and returns the largest
    /// distance. It also leaves that value in the public fields.
    /// </summary>
    private float returnLargestDifference() {
        currentDistance = 0;
        largestDistance = 0;
        for(int i = 0; i < targets.Length; i++) {
            for(int j = 0; j < targets.Length; j++) {
                currentDistance = Vector3.Distance(targets[i].position, targets[j].position);
                if(currentDistance > largestDistance) {
                    largestDistance = currentDistance;
                }
            }
        }
        return largestDistance;
    }

    public void OnActivatorEnter() {
    }

    public void OnActivatorRestart() {
    }

}
