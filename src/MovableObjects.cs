/*
 * Moves its transform through a cycle of target transforms. SetDs measures the distance and angle
 * to the current target, so Move and Return cover them at a constant rate when called every step
 * with the same time. OnFinish commits the target pose as the new start and advances the index,
 * wrapping to 0. An optional IReady on the same object gates HasFinished and is told about the
 * finish once.
 */
using UnityEngine;

public class MovableObjects : MonoBehaviour, IRespawn {

    public Transform[] positions;
    public bool respawnable;
    private int currentPos;
    private Vector3 startPosition;
    private Vector3 initialPosition;
    private Quaternion startRotation;
    private Quaternion initialRotation;

    private float distance;
    private float degrees;
	
	private IReady ready;
	
	// Use this for initialization
	public void Awake () {
		ready = GetComponent<IReady>();
		startPosition = initialPosition = transform.position;
        startRotation = initialRotation = transform.rotation;
        SetDs();
        if (respawnable)
        {
            Respawn.AddToRespawnList(this, 0);
        }
	}

    /// <summary>
    /// Needs a non-empty positions array; it is called while the transform sits at the start pose,
    /// so Return can reuse the same distance and angle.
    /// </summary>
    private void SetDs()
    {
        distance = (transform.position - positions[currentPos].position).magnitude;
        degrees = Quaternion.Angle(transform.rotation, positions[currentPos].rotation);
    }
	
	public void Move (float moveTime) {
        MoveObject(positions[currentPos].position, positions[currentPos].rotation, moveTime);
	}

    public void Return(float moveTime)
    {
        MoveObject(startPosition, startRotation, moveTime);
    }

    private void MoveObject(Vector3 pos, Quaternion rot, float time)
    {
        if (time >= -0.0001f && time <= 0.0001f)
        {
            return;
        }
        // Example: 4 units away with a time of 2 and 0.02 s steps moves 0.04 per step, reaching
        // the target after 2 seconds.
        transform.position = Vector3.MoveTowards(transform.position, pos, distance / time * Time.deltaTime);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, degrees / time * Time.deltaTime);
    }

    public bool HasFinished()
    {
        return ready == null || ready.HasFinished();
    }

    public void OnCancel()
    {
        transform.position = startPosition;
        transform.rotation = startRotation;
    }

    public void OnFinish()
    {
        transform.position = startPosition = positions[currentPos].position;
        transform.rotation = startRotation = positions[currentPos].rotation;
		if(ready != null)
		{
			ready.OnFinish();
			// With ready dropped, later HasFinished calls return true at once and later finishes
			// no longer reach it.
			ready = null;
		}
        ++currentPos;
        if (currentPos >= positions.Length)
        {
            currentPos = 0;
        }
        SetDs();
    }

    public void ReInit()
    {
        currentPos = 0;
        transform.position = startPosition = initialPosition;
        transform.rotation = startRotation = initialRotation;
        SetDs();
    }
}
