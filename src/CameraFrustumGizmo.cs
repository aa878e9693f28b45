/*
 * Draws the camera's frustum in the Scene view in this transform's local space, using the Camera
 * on this object when none is assigned.
 */
using UnityEngine;

public class CameraFrustumGizmo : MonoBehaviour {

    public Camera cam;

    public virtual void OnDrawGizmos() {
        if(!cam) {
            cam = GetComponent<Camera>();
        }
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawFrustum(Vector3.zero, cam.fieldOfView, cam.nearClipPlane, cam.farClipPlane, cam.aspect);
    }
}
