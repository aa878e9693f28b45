/*
 * Saves level progress when the player first enters the trigger, then disables itself so later
 * entries are ignored. Until the loading screen reports its end, an entry only plays the
 * checkpoint graphics and skips both the save and the save UI. The save stores the current level,
 * levelPart, elapsed time, death count and collected items.
 */
using UnityEngine;

public class SaveLevel : MonoBehaviour, ILoadingScreen {
    public int levelPart;
    public CheckpointAnimation.CheckpointAnimator checkpointGraphics;

    private bool isLoading;
    private bool activated;

    void Start() {
        // Loading is assumed to be in progress until OnLoadEnd arrives through the listener
        // registration.
        isLoading = true;
        LoadingScreen.AddLoadingScreenListener(this);
    }

    void OnTriggerEnter(Collider c) {
        if (!enabled) {
            return;
        }

        if (c.gameObject.layer == 9) {
            enabled = false;
            if (!activated && checkpointGraphics) {
                checkpointGraphics.OnStart();
            }

            if (!isLoading) {
                GlobalConfig.SaveLevel(EndLevel.CurrentLevel, levelPart, EndLevel.TimeElapsed,
                    EndLevel.DeathCount, EndLevel.RecolectedItems);

                SaveLevelUI.Play();
            } 

            activated = true;
        }
    }

    void OnDrawGizmos() {
        Color color = Color.magenta;
        color.a = 0.5f;
        Gizmos.color = color;
        BoxCollider c = GetComponent<BoxCollider>();
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        if (c) {
            Gizmos.DrawCube(Vector3.zero + c.center, c.size);
        } else {
            Gizmos.DrawCube(Vector3.zero, Vector3.one);
        }
    }

    public void OnLoadEnd() {
        isLoading = false;
    }

    public void OnLoadStart() { }
}
