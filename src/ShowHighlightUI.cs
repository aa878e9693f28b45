/*
 * Holds a single help widget that hides itself at Awake and, when Show is called, appears for
 * three seconds.
 */
using UnityEngine;

public class ShowHighlightUI : MonoBehaviour {
    private static ShowHighlightUI instance;


    void Awake()
    {
        GetComponent<UIWidget>().alpha = 1;

        HideUI();
        instance = this;
    }

    public static void Show() {
        if(instance != null)
            instance.ShowUI();
    }

    public static void Hide() {
        if (instance != null)
            instance.HideUI();
    }

    public void ShowUI() {
        gameObject.SetActive(true);
        CancelInvoke();
        // Each new Show restarts the three-second timer instead of stacking hides.
        Invoke("HideUI", 3f);
    }

    public void HideUI() {
        CancelInvoke();
        gameObject.SetActive(false);
    }
}
