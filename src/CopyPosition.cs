using UnityEngine;

/// <summary>
/// Follows the position of a target, usually a bone of the animated model, after it is animated.
/// </summary>
public class CopyPosition : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        MoveToTarget();
    }

    public void MoveToTarget()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
