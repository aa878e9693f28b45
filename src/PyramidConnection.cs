/*
 * Acts as an IReady: HasFinished turns true once the near and far pieces appear within minDistance
 * pixels of each other on the main camera's screen. OnFinish then snaps every piece onto
 * basePiece. After enableDelay, FixedUpdate moves basePiece's parent toward finalPosition so that
 * position, rotation and scale arrive together. The pixel threshold is rescaled whenever options
 * are loaded or changed.
 */
using UnityEngine;

public class PyramidConnection : MonoBehaviour, IReady, IOptions {

    public Transform[] pieces;
    [Tooltip("Posicion, rotacion y tamaño donde se mueven todas las piezas al unir")]
    public Transform basePiece;
    [Tooltip("Posicion, rotacion y tamaño donde se debe desplazar despues de conectar")]
    public Transform finalPosition;
    public float moveSpeed = 10;
    [Tooltip("Pieza que se tiene en cuenta para la union")]
    public Transform near;
    [Tooltip("Pieza que se tiene en cuenta para la union")]
    public Transform far;
    [Tooltip("Distancia en pixeles")]
    public float minDistance;
    [Tooltip("Delay para mover luego de la conexion")]
    public float enableDelay;
    public PyramidSoundController soundController;

    /// <summary>
    /// These properties read and write basePiece's parent, which is the transform FixedUpdate
    /// moves.
    /// </summary>
    private Vector3 position
    {
        get { return basePiece.parent.position; }
        set { basePiece.parent.position = value; }
    }
    private Vector3 eulerAngles
    {
        get { return basePiece.parent.eulerAngles; }
    }
    private Vector3 scale
    {
        get { return basePiece.parent.localScale; }
        set { basePiece.parent.localScale = value; }
    }
    private Quaternion rotation
    {
        get { return basePiece.parent.rotation; }
        set { basePiece.parent.rotation = value; }
    }
    private float originalDistance;
    private float distancePow;
    private float rotSpeed;
    private float scaleSpeed;

	// Use this for initialization
	void Awake () {
        // The threshold is kept squared so CheckConnection can compare squared magnitudes;
        // minDistance 10 stores 100.
        originalDistance = distancePow = minDistance * minDistance;
        enabled = false;
        OptionsGUI.AddOnOptionsListener(this);
	}
	
	public bool HasFinished()
    {
        return CheckConnection();
    }

    private bool CheckConnection()
    {
        // Assigning the screen points to Vector2 drops their depth, so only on-screen separation
        // counts.
        Vector2 np = Camera.main.WorldToScreenPoint(near.position);
        Vector2 fp = Camera.main.WorldToScreenPoint(far.position);
        float d = (fp - np).sqrMagnitude;
        if (d <= distancePow)
        {
            return true;
        }
        return false;
    }

    public void OnFinish()
    {
        foreach (Transform t in pieces)
        {
            MovePiece(t, basePiece);
        }
        if (soundController)
        {
            soundController.PlayStopSound();
        }
        float distance = (position - finalPosition.position).magnitude;
        float time = distance / moveSpeed;
        // Rotation and scale speeds are set so they take as long as the move: 5 units at moveSpeed
        // 10 takes 0.5 s, so a 90 degree turn gets 180 degrees per second.
        rotSpeed = Quaternion.Angle(rotation, finalPosition.rotation) / time;
        scaleSpeed = (scale - finalPosition.localScale).magnitude / time;
        Invoke("Enable", enableDelay);
    }

    private void MovePiece(Transform from, Transform to)
    {
        from.position = to.position;
        from.rotation = to.rotation;
        from.localScale = to.localScale;
    }

    void FixedUpdate()
    {
        position = Vector3.MoveTowards(position, finalPosition.position, Time.deltaTime * moveSpeed);
        rotation = Quaternion.RotateTowards(rotation, finalPosition.rotation, Time.deltaTime * rotSpeed);
        scale = Vector3.MoveTowards(scale, finalPosition.localScale, Time.deltaTime * scaleSpeed);
        // Within about 0.22 units (0.05 squared) the pose is snapped to the target and updating
        // stops.
        if((position - finalPosition.position).sqrMagnitude <= 0.05f)
        {
            position = finalPosition.position;
            rotation = finalPosition.rotation;
            scale = finalPosition.localScale;
            enabled = false;
        }
    }

    private void Enable()
    {
        enabled = true;
    }

    public void OnOptionsLoaded(OptionsGUI options)
    {
        // The squared base threshold is multiplied by options.resolution, so resolution 2 turns
        // 100 into 200, about 14.1 pixels.
        distancePow = originalDistance * options.resolution;
    }

    public void OnOptionsChanged(OptionsGUI options)
    {
        OnOptionsLoaded(options);
    }
}
