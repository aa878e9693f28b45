/*
 * Contract of start, update and end callbacks, each given a 3D position.
 */
using UnityEngine;

public interface ILineIntersection {
    void OnIntersectionStart(Vector3 pos3D);
    void OnIntersectionUpdate(Vector3 pos3D);
    void OnIntersectionEnd(Vector3 pos3D);
}
