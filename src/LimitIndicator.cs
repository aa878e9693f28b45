/*
 * Fades this label in only while the Camera3D is past 0.9 of -alphaX and -alphaY on both axes.
 */
using UnityEngine;

public class LimitIndicator : MonoBehaviour
{
    public float alphaX;
    public float alphaY;

    private Camera3D cam;
    private UILabel text;

    void Awake()
    {
        cam = Camera.main.GetComponent<Camera3D>();
        text = GetComponent<UILabel>();
    }

    void Update()
    {
        // Example: with alphaX 10, x of -9 gives 0, -9.5 gives 0.5 and -10 gives 1.
        float valX = Mathf.Clamp(-cam.position.x / alphaX - 0.9f, 0f, 0.1f) / 0.1f;
        float valY = Mathf.Clamp(-cam.position.y / alphaY - 0.9f, 0f, 0.1f) / 0.1f;
        text.alpha = Mathf.Lerp(0f, 1f, valX) * Mathf.Lerp(0f, 1f, valY);
    }
}
