/*
 * Stretches a fountain toward the highest receiver that its line crosses on screen. Each frame it
 * projects the fountain's start–end line and every receiver's line to screen space and keeps the
 * crossing with the largest screen y. It then converts that point back to world space to set the
 * fountain's height. It remembers the last receiver hit and calls OnIntersectionStart and
 * OnIntersectionEnd on it as the chosen receiver changes, and it plays or stops the sound. When
 * isActivable is set it stays disabled until OnActivatorEnter, and OnActivatorRestart disables it
 * again and releases the receiver.
 */
using UnityEngine;

/// <summary>
/// target parent de lo que se va a alzar con la fuente
/// recorrer los recievers para ir desactivandolos si no estan en la linea de raycast
/// </summary>
public class FountainConnector : MonoBehaviour, IActivable
{
    /// <summary>
    /// Gizmo colour for the fountain line; the receiver lines drawn after it use the same colour.
    /// </summary>
    public Color colorOne = Color.green;

    public Transform start;
    public Transform end;
    /// <summary>
    /// When true, crossings outside the camera's pixel rectangle are ignored.
    /// </summary>
    public bool insideFrustrum = false;

    public LerpToSize fountain;
    Vector3 startPosition;

    public FountainReciever[] recievers;

    public bool isActivable;

    public SoundFader source;

    public RandomSoundTimer sourceStart;
    FountainReciever lastReciever;

    void Awake()
    {
        // Activable fountains wait disabled for OnActivatorEnter; the others start at the full
        // height of end.
        if (isActivable)
        {
            enabled = false;
        }
        else
        {
            fountain.size.y = end.localPosition.y;
        }
    }

    void Update()
    {
        Vector2 p1 = Camera.main.WorldToScreenPoint(start.position);
        Vector2 p2 = Camera.main.WorldToScreenPoint(end.position);
        FountainReciever result = null;
        // Holds the highest screen y found so far, so the topmost crossing wins.
        float maxHitY = float.MinValue;

        for (int i = 0, length = recievers.Length; i < length; i++)
        {
            FountainReciever reciever = recievers[i];
            Vector2 p3 = Camera.main.WorldToScreenPoint(reciever.start.position);
            Vector2 p4 = Camera.main.WorldToScreenPoint(reciever.end.position);
            Vector3 hit = Utiles.IntersectLine2(p1, p2, p3, p4);
            // A hit.x of float.MinValue is treated as no crossing; each higher hit overwrites the
            // fountain height set by an earlier one.
            if (hit.x != float.MinValue && hit.y > maxHitY && InsideFrustrum(hit))
            {
                maxHitY = hit.y;
                result = reciever;
                // The screen hit takes end's depth in camera space so that ScreenToWorldPoint puts
                // it at the fountain's distance from the camera.
                Vector3 endScreen = Camera.main.transform.InverseTransformPoint(end.position);
                hit.z = endScreen.z;
                fountain.size.y = Camera.main.ScreenToWorldPoint(hit).y - fountain.transform.position.y;
            }
        }
        if (result)
        {
            // Start, end and the start sound fire only when the chosen receiver changes, but
            // source.Play runs every frame while a crossing exists.
            if (lastReciever != result)
            {
                if (lastReciever)
                {
                    lastReciever.OnIntersectionEnd(this);
                }
                lastReciever = result;
                lastReciever.OnIntersectionStart(this);
                sourceStart.OnActivatorEnter();
            }
            if (source != null)
            {
                source.Play();
            }
        }
        else if (lastReciever)
        {
            // No crossing this frame: release the receiver, return to full height and stop the
            // sound.
            lastReciever.OnIntersectionEnd(this);
            lastReciever = null;
            fountain.size.y = end.localPosition.y;
            if (source != null)
            {
                source.Stop();
            }
        }
    }

    bool InsideFrustrum(Vector2 hit)
    {
        if (insideFrustrum)
        {
            // For example, on a 1920x1080 camera a hit at (2000, 500) is rejected.
            if (hit.x < 0 || hit.x > Camera.main.pixelWidth || hit.y < 0 || hit.y > Camera.main.pixelHeight)
            {
                return false;
            }
        }
        return true;
    }

    public void OnDrawGizmos()
    {
        if (start && end)
        {
            Gizmos.color = colorOne;
            Gizmos.DrawLine(start.position, end.position);
        }

        foreach (FountainReciever r in recievers)
        {
            if (r == null)
            {
                continue;
            }
            // Receivers without left or right transforms fall back to their platform's edge
            // points.
            Vector3 a = r.left == null ? r.platform.leftPoint.position : r.left.position;
            Vector3 b = r.right == null ? r.platform.rightPoint.position : r.right.position;

            Gizmos.DrawLine(a, b);
        }
    }

    public void OnActivatorEnter()
    {
        enabled = true;
        fountain.size.y = end.localPosition.y;
    }

    public void OnActivatorRestart()
    {
        enabled = false;
        if (lastReciever)
        {
            lastReciever.OnIntersectionEnd(this);
            lastReciever = null;
        }

        // Restart sets the height to 1 rather than to end's height.
        fountain.size.y = 1;
    }
}
