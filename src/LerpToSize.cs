using UnityEngine;

/// <summary>
/// Eases this object's scale toward size, which others set (the fountain's jet sets its height).
/// </summary>
public class LerpToSize : MonoBehaviour
{
    public Vector3 size = Vector3.one;
    public float speed = 5f;

    void Update()
    {
        // The factor is clamped so a long frame cannot overshoot size.
        transform.localScale = Vector3.Lerp(transform.localScale, size, Mathf.Clamp01(speed * Time.deltaTime));
    }
}
