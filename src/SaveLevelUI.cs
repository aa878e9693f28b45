/*
 * Keeps the most recently awakened instance in a static field so the static Play method can start
 * its tween.
 */
using UnityEngine;

public class SaveLevelUI : MonoBehaviour {
    private static SaveLevelUI instance;
    public UIPlayTween tweener;

    void Awake() {
        instance = this;
    }

    public static void Play() {
        instance.tweener.Play(true);
    }
}
