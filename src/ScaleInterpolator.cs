/*
 * Eases a transform's scale back to the scale it had when it was found. RefreshScale rescales it
 * by how the camera's view height changes between two points' depths. The target is the cached
 * player model or this transform, and it is looked up again on each Update until found.
 */
using UnityEngine;

public class ScaleInterpolator : MonoBehaviour
{
    public bool scalePlayerModel;
    public float velocity = .2f;
    Transform scaled;
    Vector3 originalScale;

    void Start()
    {
        GetTransform();
    }

    void GetTransform()
    {
        if (scalePlayerModel)
        {
            scaled = ModelSelectorSystem.GetCachedTransform();
        }
        else scaled = transform;
        if (scaled != null) originalScale = scaled.localScale;
    }

    void Update()
    {
        if (scaled == null) {
            GetTransform();
            return;
        }

        // Lerps by a fraction of velocity × deltaTime per frame; for example, 0.2 × 0.02 closes
        // 0.4% of the remaining gap.
        scaled.localScale = Vector3.Lerp(scaled.localScale, originalScale, Mathf.Clamp01(velocity * Time.deltaTime));
    }

    public float GetSize(Vector3 position)
    {
        // Returns the world height the screen covers at the point's camera-space depth.
        Vector3 point = Camera.main.transform.InverseTransformPoint(position);
        float distZ = point.z;

        Vector3 p1 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, distZ));
        Vector3 p2 = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, distZ));
        float height = Mathf.Abs(p1.y - p2.y);

        return height;
    }

    public void RefreshScale(Vector3 originalPos, Vector3 currentPos)
    {
        if (scaled == null) return;

        float prevSize = GetSize(originalPos);
        float currentSize = GetSize(currentPos);

        // If the view height is 10 at the old position and 20 at the new one, the scale doubles;
        // Update then eases it back to originalScale.
        float relation = currentSize / prevSize;
        scaled.localScale = scaled.localScale * relation;
    }
}
