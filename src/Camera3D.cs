/*
 * Places one or more cameras on a view-sized plane in front of the local origin to give a parallax
 * view. Each LateUpdate gets the frustum height at the current depth from cams[0]. It maps the
 * fractional offsets in position.x and position.y, which AcelerometerCameraController writes, to a
 * local offset, eases every camera toward that offset and turns each one to face the origin. While
 * the static wobble flag is set, the projection matrix is sheared for wobbleTime seconds and then
 * reset to the matrix captured in Awake. ReInit, registered with Respawn, cancels a wobble early.
 * An optional OnGUI panel edits the clip planes.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

[ExecuteInEditMode]
public class Camera3D : MonoBehaviour, IRespawn {

    Vector3 size = Vector3.zero;

    public float moveLerp = 4;
    private AcelerometerCameraController controller;

    private float initialHeight;
    private float height;

    public Camera[] cams;

    public Vector3 position;

    [Range(-2/3f, 2/3f)]
    public float x;
    [Range(-2 / 3f, 2 / 3f)]
    public float y;

    void Awake() {
        controller = GetComponent<AcelerometerCameraController>();

        // When no cameras are assigned, the Camera on this object is used; cams[0] is the
        // reference for depth and frustum for all of them.
        if(cams == null || cams.Length == 0) {
            cams = new Camera[1];
            cams[0] = GetComponent<Camera>();
        }

        // The camera sits at negative local z, so position.z holds the distance as a positive
        // number.
        position.z = -cams[0].transform.localPosition.z;
        
        originalMatrix = cams[0].projectionMatrix;
        Respawn.AddToRespawnList(this, 0);
    }

    void LateUpdate() {
        position.z = -cams[0].transform.localPosition.z;
        Camera cam = cams[0];
        height = GetHeight(cam, position.z);
            
        // The width always uses a 4:3 ratio, whatever the camera's aspect. At distance 10 with a
        // 60° field of view, height = 2·10·tan30° ≈ 11.55 and width ≈ 15.4.
        size.Set(4 / 3f * height, height, 0);

        Vector3 p = cam.transform.localPosition;

        // An offset of 1 on x moves the camera half the view width to the left, and -1 moves it
        // half a width to the right.
        p.Set(size.x * (-position.x / 2), size.y * (-position.y / 2f), -position.z);

        // Unscaled time keeps the easing running when timeScale is 0. At moveLerp 4, any frame
        // longer than 0.25 s gives a factor of 1 or more, so Lerp snaps straight to the target.
        float lerp = moveLerp * Time.unscaledDeltaTime;

        float angle = 0;

        if(wobble) {
            // Wobble progress uses scaled time, so it stalls when timeScale is 0. The angle runs
            // from 0 to PI times wobbleCount.
            currentWobbleTime = Mathf.Clamp01(currentWobbleTime + Time.deltaTime / wobbleTime);
            angle = Mathf.PI * currentWobbleTime * wobbleCount;
        }

        p = Vector3.Lerp(cam.transform.localPosition, p, lerp);

        foreach(Camera c in cams) {
            c.transform.localPosition = p;
            // Looking along -p turns each camera toward the parent's origin from wherever it sits
            // on the plane.
            c.transform.localRotation = Quaternion.LookRotation(-p, Vector3.up);

            if(wobble) {
                Wobble(c, angle);
            }
        }

        // The reset happens after the loop, so every camera gets the final wobble frame before the
        // original matrix returns.
        if(wobble && currentWobbleTime >= 1) {
            wobble = false;
            currentWobbleTime = 0;

            foreach(Camera c in cams) {
                c.projectionMatrix = originalMatrix;
            }
        }
    }

    public static bool wobble = false;
    public int wobbleCount = 3;
    public float wobbleTime = 3.6f;
    private float currentWobbleTime = 0;

    Matrix4x4 originalMatrix;

    void Wobble(Camera cam, float t) {

        // The matrix is rebuilt from the camera's current fields each frame. The shears add sin(t)
        // to m01 and cos(t+π/2), which equals -sin(t), to m10, so the two are equal and opposite.
        Matrix4x4 mat = Matrix4x4.Perspective(cam.fieldOfView, cam.aspect, cam.nearClipPlane, cam.farClipPlane);

        mat.m01 += Mathf.Sin(t);
        mat.m10 += Mathf.Cos(t + Mathf.PI / 2);

        cam.projectionMatrix = mat;
    }

    public static float GetHeight(Camera cam, float distance) {
        return 2.0f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    [HideInInspector]
    public Vector3 normalPosition;

    /// <summary>
    /// Checks once per second; on an aspect change it waits one physics step and then rebuilds the
    /// perspective matrix from the new aspect.
    /// </summary>
    IEnumerator CheckAspect() {
        
        Camera cam = cams[0];
        float aspect = cam.aspect;

        while(true) {
            yield return new WaitForSeconds(1);
            if(!Mathf.Approximately(aspect, cam.aspect)) {
                aspect = cam.aspect;
                yield return new WaitForFixedUpdate();
                cam.projectionMatrix = Matrix4x4.Perspective(cam.fieldOfView, cam.aspect, cam.nearClipPlane, cam.farClipPlane);
            }
        }
    }

    public bool guiSlider = false;

    void OnGUI() {
        if(!guiSlider) {
            return;
        }

        float width = Screen.width * 0.1f;
        float height = Screen.height * 0.05f;

        string value = GUI.TextField(new Rect(50, Screen.height - height - 25, width, height), zNear + string.Empty);
        // Every character except digits and dots is stripped. A failed parse sets zNear to 0,
        // which the slider below then clamps back into its range.
        value = Regex.Replace(value, "[^0-9.]", string.Empty);
        float.TryParse(value, out zNear);

        value = GUI.TextField(new Rect(Screen.width - 50 - width, Screen.height - height - 25, width, height), zFar + string.Empty);
        value = Regex.Replace(value, "[^0-9.]", string.Empty);
        float.TryParse(value, out zFar);

        zNear = GUI.VerticalSlider(new Rect(25, height, width, Screen.height - 2 * height), zNear, 300, 0.01f);
        // The far slider's lower bound is zNear + 0.01, which keeps the far plane beyond the near
        // plane.
        zFar = GUI.VerticalSlider(new Rect(Screen.width - 25, height, width, Screen.height - 2 * height), zFar, 2000, zNear + 0.01f);

        foreach(Camera c in cams) {
            c.nearClipPlane = zNear;
            c.farClipPlane = zFar;
        }
    }

    public float zNear = 15, zFar = 1050;

    /// <summary>
    /// Does the same reset as the end of a wobble in LateUpdate, so a respawn never leaves a
    /// sheared matrix in place.
    /// </summary>
    public void ReInit() {
        if(wobble) {
            wobble = false;
            currentWobbleTime = 0;

            foreach(Camera c in cams) {
                c.projectionMatrix = originalMatrix;
            }
        }
    }
}
