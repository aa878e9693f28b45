/*
 * Turns device tilt into a camera offset. Each frame the accelerometer reading is smoothed and
 * rotated into the frame of originCoordinates' parent, and actualCoordinates is pointed along it.
 * The local Euler angles of actualCoordinates are then clamped, scaled and written into the
 * sibling Camera3D's position and normalPosition. Start moves originCoordinates under
 * RuntimeObjectHolder and seeds the smoothing from its forward vector; SetOriginal recalibrates
 * the rest direction from the current reading. The static instance is reassigned on enable, awake
 * and every update, so the last one to run wins.
 */
using UnityEngine;

public class AcelerometerCameraController : MonoBehaviour {

    public static AcelerometerCameraController instance { get; private set; }

    public bool deactivatePerspective = false;
    public bool hideCursor = false;

    public Transform originCoordinates;
    public Transform actualCoordinates;
    private Camera3D cam;
    private Vector3 targetDiff;
    private Vector3 lastAcc;

    /// <summary>
    /// MAX_ANGLE limits currentDiff and scales inputDirection, while normalAngle does the same for
    /// normalDiff and normalInput, so the two outputs differ only in that limit.
    /// </summary>
    public float MAX_ANGLE = 30;
    const float normalAngle = 30;
    Vector3 normalInput;
    public float accLowPassFilter = 0.75f;
    public float scale = 0;

    private InputType lastInput = InputType.Joystick;

    void OnEnable() {
        instance = this;
    }

    void Awake() {
        instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        cam = GetComponent<Camera3D>();
    }

    /// <summary>
    /// Both this and isPc always return false, so Start and SetOriginal always take the
    /// accelerometer branch.
    /// </summary>
    bool isEditor {
        get {
            return false;
        }
    }

    bool isPc {
        get {
            return false;
        }
    }

    void Start() {
        Quaternion original = originCoordinates.localRotation;

        // The local rotation is saved before reparenting and reapplied afterwards, so
        // originCoordinates keeps the same rotation relative to its new parent.
        originCoordinates.SetParent(RuntimeObjectHolder.instance);
        originCoordinates.rotation = Quaternion.identity;
        if(isEditor || isPc) {
            SetOriginal();
        }
        else {
            originCoordinates.localRotation = original;
            lastAcc = originCoordinates.forward;
        }
    }

    public void SetOriginal() {
        Vector3 v = Vector3.zero;
        if(isEditor || isPc) {
            v.z = 1;
        }
        else {
            
            // The raw reading becomes both the new rest direction and the smoothing's previous
            // sample, so the next inputDirection read starts without a jump.
            v = lastAcc = Input.acceleration;
        }

        originCoordinates.forward = originCoordinates.parent.TransformDirection(v);
    }

    public Vector3 currentDiff {
        get {
            // Each axis is clamped to ±MAX_ANGLE, scaled by scale/180, then swapped so that yaw
            // drives x and pitch drives y, both negated; with scale 1 a 45° yaw clamps to 30 and
            // returns x ≈ -0.167.
            Vector3 ang = Utiles.Angle180(actualCoordinates.localEulerAngles);

            if(Mathf.Abs(ang.x) > MAX_ANGLE) {
                ang.x = Mathf.Sign(ang.x) * MAX_ANGLE;
            }
            if(Mathf.Abs(ang.y) > MAX_ANGLE) {
                ang.y = Mathf.Sign(ang.y) * MAX_ANGLE;
            }
            if(Mathf.Abs(ang.z) > MAX_ANGLE) {
                ang.z = Mathf.Sign(ang.z) * MAX_ANGLE;
            }

            ang *= scale / 180;
            ang.Set(-ang.y, -ang.x, ang.z);

            return ang;
        }
    }

    public Vector3 normalDiff {
        get {
            Vector3 ang = Utiles.Angle180(actualCoordinates.localEulerAngles);
            
            if(Mathf.Abs(ang.x) > normalAngle) {
                ang.x = Mathf.Sign(ang.x) * normalAngle;
            }
            if(Mathf.Abs(ang.y) > normalAngle) {
                ang.y = Mathf.Sign(ang.y) * normalAngle;
            }
            if(Mathf.Abs(ang.z) > normalAngle) {
                ang.z = Mathf.Sign(ang.z) * normalAngle;
            }

            ang *= scale / 180;
            ang.Set(-ang.y, -ang.x, ang.z);
            
            return ang;
        }
    }

    public Vector3 inputDirection {
        get {
            Vector3 d = Vector3.zero;
            Vector3 acc = Input.acceleration;

            // This blends the previous raw sample with the current one at factor 0.75; lastAcc
            // keeps the raw reading rather than the blend, so only two consecutive samples are
            // averaged.
            d = Vector3.Lerp(lastAcc, acc, accLowPassFilter);
            lastAcc = acc;

            // normalInput is written here as a side effect, so Update must read inputDirection
            // before it uses normalInput.
            normalInput = originCoordinates.parent.TransformDirection(d * (normalAngle / 360));

            d *= MAX_ANGLE / 360 ;

            return originCoordinates.parent.TransformDirection(d);
        }
    }

    private float angleX;

    void Update() {
        if(!instance.Equals(this)) {
            instance = this;
        }

        if(!originCoordinates || GlobalConfig.paused) {
            return;
        }
        
        // Each diff is read right after its own forward assignment, which is why currentDiff and
        // normalDiff can differ. Reordering these lines would mix their limits.
        actualCoordinates.forward = inputDirection;

        // This keeps the depth that Camera3D maintains, so only x and y come from the tilt.
        float zTmp = cam.position.z;

        cam.position = currentDiff;
        cam.position.z = zTmp;

        actualCoordinates.forward = normalInput;
        cam.normalPosition = normalDiff;
        cam.normalPosition.z = zTmp;
    }


    public enum InputType {
        Mouse,
        Joystick,
        Touch
    }

}
