/*
 * Watches where two lines, given by pairs of transforms, cross on screen, and reports that
 * crossing to ILineIntersection components on the same object. Each frame Update projects both
 * lines to screen space and intersects them. It then lifts the screen point back onto line one in
 * 3D, and sends start, update or end events on changes in the crossing.
 */
using UnityEngine;

public class TwoLinesIntersection : MonoBehaviour {
    [System.Serializable]
    public class Line {
        private Vector3 _dir;
        private bool dirCalculated;
        public Transform start;
        public Transform end;
        /// <summary>
        /// The direction is cached on first read, so later moves of start or end do not change it.
        /// </summary>
        public Vector3 dir {
            get { if (!dirCalculated) {
                    _dir = end.position - start.position;
                    dirCalculated = true; }
                return _dir; } }
    }
    
    [Tooltip("Line used for obtaining the 3D point")]
    public Line one;
    public Line two;    
    public bool insideFrustrum;

    public Color colorOne = Color.green;
    public Color colorTwo = Color.green;
    
    /// <summary>
    /// Starting as true means a first frame with no crossing sends one end event, and a first frame
    /// with a crossing sends an update rather than a start.
    /// </summary>
    private bool wasIntersecting = true;
    private ILineIntersection[] intersectionListeners;
    private Vector2 pos2D;
    private Vector3 pos3D;
    
    private void Awake() {
        intersectionListeners = GetComponents<ILineIntersection>();
        // With no listeners the component disables itself, since nothing would receive events.
        if(intersectionListeners.Length <= 0) {
            enabled = false;
        }
    }

    private void Update() {
        Vector2 start1 = Camera.main.WorldToScreenPoint(one.start.position);
        Vector2 end1 = Camera.main.WorldToScreenPoint(one.end.position);
        Vector2 start2 = Camera.main.WorldToScreenPoint(two.start.position);
        Vector2 end2 = Camera.main.WorldToScreenPoint(two.end.position);
        
        pos2D = Utiles.IntersectLine2(start1, end1, start2, end2);        
        // A result whose x is float.MinValue is treated as no crossing.
        bool isIntersecting = pos2D.x != float.MinValue && InsideFrustrum(pos2D);
        if(isIntersecting) {
            var ray = Camera.main.ScreenPointToRay(pos2D);
            // The plane contains the camera ray through the screen point and the camera's up axis.
            // Where line one pierces it is the 3D point of line one that appears at that screen
            // position.
            var dir = Vector3.Cross(ray.direction, Camera.main.transform.up).normalized;
            var plane = new Plane(dir, ray.origin);

            var oneStart = this.one.start.position;
            var oneEnd = this.one.end.position;
            var dirOne = (oneEnd - oneStart).normalized;

            // The ray starts 100 units behind line one's start, so a crossing slightly before the
            // start still lies ahead of the ray origin.
            ray = new Ray(this.one.start.position - dirOne * 100f, dirOne);
            
            float h;
            plane.Raycast(ray, out h);            

            pos3D = ray.GetPoint(h);
                        
            if(!wasIntersecting) {
                OnIntersectionStart();
            } else {
                OnIntersectionUpdate();
            }
        } else if(wasIntersecting){
            OnIntersectionEnd();
        }

        wasIntersecting = isIntersecting;
	}

    private bool InsideFrustrum(Vector2 hit) {
        if(insideFrustrum) {
            // Edges count as inside, and when insideFrustrum is off every point passes.
            if(hit.x < 0 || hit.x > Camera.main.pixelWidth) {
                return false;
            }
            if(hit.y < 0 || hit.y > Camera.main.pixelHeight) {
                return false;
            }
        }
        return true;
    }

    private void OnIntersectionStart() {
        foreach (var i in intersectionListeners) {
            i.OnIntersectionStart(pos3D);
        }
    }

    private void OnIntersectionUpdate() {
        foreach (var i in intersectionListeners) {
            i.OnIntersectionUpdate(pos3D);
        }
    }

    private void OnIntersectionEnd() {
        foreach (var i in intersectionListeners) {
            // The end event reports line one's end point rather than the last crossing.
            i.OnIntersectionEnd(one.end.position);
        }
    }

    public void OnDrawGizmos() {
        // Gizmos are skipped until all four transforms are assigned.
        if(!one.start || !one.end || !two.start || !two.end) {
            return;
        }
        
        Gizmos.color = colorOne;
        Gizmos.DrawLine(one.start.position, one.end.position);
        
        Gizmos.color = colorTwo;
        Gizmos.DrawLine(two.start.position, two.end.position);
    }
}
