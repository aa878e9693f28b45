using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Platform searches on the screen: among the platforms of the current level part, the one whose
/// screen line a moving point passes through on its way down.
/// </summary>
public partial class Platform
{
    /// <summary>
    /// The platform whose line, or one of whose Point0-Point1 and Point2-Point3 segments, the
    /// screen segment from -> to goes down through first; point is that crossing on screen, for
    /// PlayerDot.GetPlatformPosition. Null when none is crossed.
    /// </summary>
    public static Platform GetPlatformPlane(Vector2 from, Vector2 to, out Vector2 point)
    {
        point = Vector2.zero;
        Platform found = null;
        float nearest = float.MaxValue;

        foreach (Platform p in CurrentPlatforms())
        {
            float t;
            // The line first, then the plane's segment pairs, all as screen segments.
            if (Crossing(from, to,
                GetPlaneY(from, p.originPoint2D, p.endPoint2D),
                GetPlaneY(to, p.originPoint2D, p.endPoint2D), out t) && t < nearest)
            {
                nearest = t;
                found = p;
            }

            if (p.planePoints == null)
            {
                continue;
            }
            for (int i = 0; i < p.planePoints.Length; i += 2)
            {
                Vector3 p1 = p.WorldToScreen(p.planePoints[i].position);
                Vector3 p2 = p.WorldToScreen(p.planePoints[i + 1].position);
                if (Crossing(from, to, GetPlaneY(from, p1, p2), GetPlaneY(to, p1, p2), out t) && t < nearest)
                {
                    nearest = t;
                    found = p;
                }
            }
        }

        if (found != null)
        {
            point = Vector2.Lerp(from, to, nearest);
        }
        return found;
    }

    /// <summary>
    /// As GetPlatformPlane on the platforms' lines only, each line's x span widened by the left
    /// and right margins of GetLineYRange (float.MinValue for none).
    /// </summary>
    public static Platform GetPlatformLine(Vector2 l0, Vector2 l1, out Vector2 line1, float left, float right)
    {
        line1 = Vector2.zero;
        Platform found = null;
        float nearest = float.MaxValue;

        foreach (Platform p in CurrentPlatforms())
        {
            float t;
            if (Crossing(l0, l1, p.GetLineYRange(l0, left, right), p.GetLineYRange(l1, left, right), out t) && t < nearest)
            {
                nearest = t;
                found = p;
            }
        }

        if (found != null)
        {
            line1 = Vector2.Lerp(l0, l1, nearest);
        }
        return found;
    }

    /// <summary>
    /// The active platforms registered for the current level part.
    /// </summary>
    static IEnumerable<Platform> CurrentPlatforms()
    {
        List<Platform> _pList = null;
        if (platformLists != null)
        {
            platformLists.TryGetValue(LevelController.CURRENT_PART, out _pList);
        }
        if (_pList == null)
        {
            yield break;
        }
        foreach (Platform p in _pList.ToArray())
        {
            if (p != null && p.activated)
            {
                yield return p;
            }
        }
    }

    /// <summary>
    /// yFrom and yTo are the segment's y under from and under to (float.MinValue when outside
    /// it). A crossing means from is on or above it and to is below it; t is the fraction of the
    /// way from -> to where they meet, found from the two heights since both change linearly.
    /// </summary>
    static bool Crossing(Vector2 from, Vector2 to, float yFrom, float yTo, out float t)
    {
        t = 0;
        if (yFrom == float.MinValue || yTo == float.MinValue)
        {
            return false;
        }
        float dFrom = from.y - yFrom;
        float dTo = to.y - yTo;
        if (dFrom < 0 || dTo >= 0)
        {
            return false;
        }
        t = dFrom / (dFrom - dTo);
        return true;
    }
}
