using UnityEngine;

public class GyroCamera : MonoBehaviour {

    public Camera[] cams;
    public Vector2 maxPos = new Vector2(12, 9);

    Vector3 localPos = Vector3.zero;

    void Start() {
        #if UNITY_IOS || UNITY_ANDROID || UNITY_WP8
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.gyro.enabled = true;
        Input.gyro.updateInterval = 0.01f;
#endif
    }

    void Update() {
        Vector3 rate = Input.gyro.rotationRate;

        rate *= 0.25f; //400 / 1600

        localPos.x = Mathf.Clamp(localPos.x - rate.y, -maxPos.x, maxPos.x);
        localPos.y = Mathf.Clamp(localPos.y + rate.x, -maxPos.y, maxPos.y);

        localPos.z = cams[0].transform.parent.localPosition.z;

        foreach(Camera c in cams) {
            c.transform.parent.localPosition = localPos;
            c.transform.localRotation = Quaternion.LookRotation(-localPos, Vector3.up);
        }
        
    }
}
