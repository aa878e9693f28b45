/*
 * Represents a walkable platform whose surface is the line between two transforms, projected into
 * screen space so a 2D position can be matched to a height on it. Awake registers each instance in
 * a static dictionary under every entry of levelPart. It also finds the LineOrigin, LineEnd and
 * Point0 to Point3 children when needed, and saves the layers of graphics so a highlight can be
 * undone. The line helpers convert endpoints with Camera.main and interpolate y at a given x.
 * Highlight and Unhighlight walk nextPlatform chains to a given depth.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Platform : MonoBehaviour
{
    /// <summary>
    /// Level parts this platform belongs to; by default a single part, 0.
    /// </summary>
    public int[] levelPart = new int[1];
    bool activatedPart
    {
        // True when any listed part equals LevelController.CURRENT_PART; an empty array gives
        // false.
        get
        {
            bool active = false;
            foreach (var level in levelPart)
            {
                active |= level == LevelController.CURRENT_PART;
            }
            return active;
        }
    }

    public Transform leftPoint
    {
        get
        {
            Vector3 _origin = Camera.main.WorldToScreenPoint(lineOrigin.position);
            Vector3 _end = Camera.main.WorldToScreenPoint(lineEnd.position);

            // Picks whichever endpoint is further left on screen, with ties going to lineOrigin;
            // rightPoint uses the same test and returns the other one, so the two never return the
            // same transform.
            if (_origin.x <= _end.x)
            {
                return lineOrigin;
            }
            else
            {
                return lineEnd;
            }
        }
    }
    public Transform rightPoint
    {
        get
        {
            Vector3 _origin = Camera.main.WorldToScreenPoint(lineOrigin.position);
            Vector3 _end = Camera.main.WorldToScreenPoint(lineEnd.position);

            if (_origin.x <= _end.x)
            {
                return lineEnd;
            }
            else
            {
                return lineOrigin;
            }
        }
    }

    Transform[] planePoints;
    [HideInInspector]
    public Collider col;

    public Transform lineOrigin;
    public Transform lineEnd;
    public bool useTransformRight, useOnlyLeft, useOnlyRight;

    public AudioMaterial soundSet;

    public float dot;

    bool _activated = true;
    public bool activated
    {
        get
        {

            // Reads false while the GameObject is inactive in the hierarchy or this component is
            // disabled, even when the flag was set true.
            return _activated && gameObject.activeInHierarchy && enabled;
        }
        set
        {
            _activated = value;
        }
    }

    #region lineStuff

    public Vector3 originPoint2D
    {
        get
        {
            return WorldToScreen(lineOrigin.position);
        }
    }

    public Vector3 endPoint2D
    {
        get
        {
            return WorldToScreen(lineEnd.position);
        }
    }

    public Vector3 WorldToScreen(Vector3 pos3D)
    {
        Vector3 _pos2D = Camera.main.WorldToScreenPoint(pos3D);

        // A negative z, as for points behind the camera, negates the whole vector, so z turns
        // positive and x and y flip too.
        _pos2D *= (_pos2D.z < 0 ? -1 : 1);
        return _pos2D;
    }

    /// <summary>
    /// Returns a horizontal unit vector along transform.right: useOnlyRight follows the sign of
    /// direction, useOnlyLeft the opposite sign, and otherwise the sign of its dot with the camera
    /// parent's right. Mathf.Sign gives 1 for 0, so direction 0 counts as positive. y is zeroed
    /// before normalizing, so a platform whose right points straight up yields a zero vector.
    /// </summary>
    public virtual Vector3 GetRightVector(Vector3 pos3d, float direction)
    {
        Vector3 right = Vector3.zero;
        if (useOnlyRight)
        {
            right = transform.right * Mathf.Sign(direction);
        }
        else if (useOnlyLeft)
        {
            right = transform.right * Mathf.Sign(-direction);
        }
        else
        {
            dot = Vector3.Dot(Camera.main.transform.parent.right, transform.right);
            right = transform.right * Mathf.Sign(dot);
        }
        right.y = 0;
        return right.normalized;
    }


    #endregion


    /// <summary>
    /// Shared by all instances and keyed by level part; a platform listed under several parts
    /// appears in each of those lists.
    /// </summary>
    static Dictionary<int, List<Platform>> platformLists;

    void Awake()
    {
        if (platformLists == null)
        {
            platformLists = new Dictionary<int, List<Platform>>();
        }

        foreach (var level in levelPart)
        {
            List<Platform> _pList;
            // TryGetValue leaves _pList null for an unknown part, which creates that part's list.
            platformLists.TryGetValue(level, out _pList);
            if (_pList == null)
            {
                _pList = new List<Platform>();
                platformLists.Add(level, _pList);
            }
            _pList.Add(this);
        }

        if (lineOrigin == null)
        {
            lineOrigin = transform.Find("LineOrigin");
        }
        if (lineEnd == null)
        {
            lineEnd = transform.Find("LineEnd");
        }

        Transform p = transform.Find("Point0");
        if (p != null)
        {
            // All four points are looked up whenever Point0 exists; OnDrawGizmos draws them as the
            // pairs 0 to 1 and 2 to 3.
            planePoints = new Transform[4];
            for (int i = 0; i < planePoints.Length; i++)
            {
                planePoints[i] = transform.FindChild("Point" + i);
            }
        }

        col = GetComponent<Collider>();

        InitHighlight();
    }

    private void OnDestroy()
    {
        foreach (var level in levelPart)
        {
            List<Platform> _pList;
            platformLists.TryGetValue(level, out _pList);
            if (_pList != null)
            {
                _pList.Remove(this);
            }
        }
    }

    /// <summary>
    /// Calls the overload with an out Vector2 and discards that extra result.
    /// </summary>
    public static Platform GetPlatformLine(Vector2 l0, Vector2 l1, float left, float right)
    {
        Vector2 _line1;
        return GetPlatformLine(l0, l1, out _line1, left, right);
    }

    public void SetActive(bool activate)
    {
        activated = activate;
    }
    protected void Activate()
    {
        activated = true;
    }
    protected void Deactivate()
    {
        activated = false;

    }

    /// <summary>
    /// Returns the screen y of the line at pos.x, or float.MinValue when x lies outside the line's
    /// span. xLeft and xRight widen that span by posX - xLeft and xRight - posX; left at
    /// float.MinValue they add nothing. E.g. origin (100,200), end (300,400) and pos.x 150 give
    /// 0.25 of the way along, so y is 250.
    /// </summary>
    public float GetLineYRange(Vector2 pos, float xLeft = float.MinValue, float xRight = float.MinValue)
    {
        float posX = pos.x;

        float left = (xLeft == float.MinValue) ? 0 : posX - xLeft;
        float right = (xRight == float.MinValue) ? 0 : xRight - posX;

        Vector3 origin = originPoint2D;
        Vector3 end = endPoint2D;

        float d = end.x - origin.x; //delta X

        if (d == 0)
        {
            //línea paralela
            return pos.y;
        }

        // Two tests cover lines drawn in either x direction, so the origin need not be the left
        // end.
        if ((posX >= origin.x - right && posX <= end.x + left) || (posX <= origin.x + left && posX >= end.x - right))
        {
            return (((posX - origin.x) / d) * (end.y - origin.y)) + origin.y;
        }

        return float.MinValue;
    }

    /// <summary>
    /// Same interpolation as GetLineYRange, but between two given 2D points and with no widening.
    /// </summary>
    public static float GetPlaneY(Vector2 pos, Vector2 p1, Vector2 p2)
    {
        float posX = pos.x;

        float d = p2.x - p1.x; //delta X

        if (d == 0)
        {
            return pos.y;
        }

        if ((posX >= p1.x && posX <= p2.x) || (posX <= p1.x && posX >= p2.x))
        {
            return (((posX - p1.x) / d) * (p2.y - p1.y)) + p1.y;
        }

        return float.MinValue;
    }

    public GameObject[] graphics;
    int[] graphicsLayer;

    void InitHighlight()
    {
        // Original layers are saved once so Unhighlight can restore them.
        graphicsLayer = new int[graphics.Length];
        for (int i = 0; i < graphics.Length; i++)
        {
            graphicsLayer[i] = graphics[i].layer;
        }
    }
	int highlightLayer = 29;
    [HideInInspector]
    public bool highlighted;

    public Platform[] nextPlatform;

    /// <summary>
    /// Moves every graphic to highlightLayer and recurses into nextPlatform while the decremented
    /// count stays non-negative. Count 0 highlights only this platform, and count 1 also highlights
    /// its direct next platforms.
    /// </summary>
    public void Highlight(int highlightCount)
    {
        for (int i = 0; i < graphics.Length; i++)
        {
            graphics[i].layer = highlightLayer;
        }
        highlighted = true;
        highlightCount--;
        if (highlightCount >= 0)
        {
            foreach (Platform p in nextPlatform)
            {
                p.Highlight(highlightCount);
            }
        }
    }
    /// <summary>
    /// Mirrors Highlight, restoring the saved layers and skipping null graphics and null next
    /// platforms.
    /// </summary>
    public void Unhighlight(int unHighlightCount)
    {
        if (graphics != null)
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                if (graphics[i] == null) continue;
                graphics[i].layer = graphicsLayer[i];
            }
        }
        highlighted = false;
        unHighlightCount--;
        if (unHighlightCount >= 0)
        {
            foreach (Platform p in nextPlatform)
            {
                if (p != null) p.Unhighlight(unHighlightCount);
            }
        }
    }

    void OnDrawGizmos()
    {
        if (lineOrigin == null || lineEnd == null) return;

        // Green marks a platform that is inactive or outside the current part and red any other;
        // blue marks the one PlayerDot.instance.platform refers to, and cyan lines link to each
        // next platform.
        Gizmos.color = !activated || !activatedPart ? Color.green : Color.red;

        if(PlayerDot.instance && this.Equals(PlayerDot.instance.platform))
        {
            Gizmos.color = Color.blue;
        }

        Gizmos.DrawLine(lineOrigin.position, lineEnd.position);

        if (planePoints != null)
        {
            for (int i = 0; i < planePoints.Length; i += 2)
            {
                Gizmos.DrawLine(planePoints[i].position, planePoints[i + 1].position);
            }
        }

        foreach (var p in nextPlatform)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position + Vector3.up * (transform.localScale.y * 0.5f) + Vector3.up, p.transform.position + Vector3.up * (p.transform.localScale.y * 0.5f) + Vector3.up);
        }
    }
}
