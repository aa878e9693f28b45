/*
 * Each frame moves this object 20% of the remaining distance toward the target, so it trails
 * behind. The speed depends on frame rate.
 */
using UnityEngine;

public class Follow : MonoBehaviour {
    public Transform target;

    void Update() {
        if(target != null) {
            transform.position = Vector3.Lerp(transform.position, target.position, 0.2f);
        }
    }
}
