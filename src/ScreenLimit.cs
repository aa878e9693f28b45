/*
 * Each frame feeds the main Camera3D's negated x and y offsets into the Animator's X and Y
 * parameters with damping. It marks the UITexture as changed so it redraws, and hides the texture
 * while paused.
 */
using UnityEngine;

public class ScreenLimit : MonoBehaviour {

    private Camera3D cam;
    private Animator anim;
    private UITexture tex;

    private int x;
    private int y;

    public float dampTime = 0.1f;

    void Start() {
        cam = Camera.main.GetComponent<Camera3D>();
        anim = GetComponent<Animator>();
        tex = GetComponent<UITexture>();
        
        // The parameter hashes are computed once so Update does not hash strings every frame.
        x = Animator.StringToHash("X");
        y = Animator.StringToHash("Y");
    }

    // Update is called once per frame
    void Update() {
        // dampTime smooths the parameter toward the value instead of setting it at once.
        anim.SetFloat(x, -cam.position.x, dampTime, Time.deltaTime);
        anim.SetFloat(y, -cam.position.y, dampTime, Time.deltaTime);
        tex.MarkAsChanged();

        tex.enabled = !GlobalConfig.paused;
    }
}
