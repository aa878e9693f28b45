/*
 * Lets the player link a movable platform to this fixed point and unlink it again. In the
 * Disconnected state, while its Activator2 is activated and PlayerDot allows it, it highlights its
 * free connections and connects to the first one whose screen position comes within 10 pixels of
 * its own. In the Connected state it shows the connection's ghost and disconnects when the two
 * line up on screen. Connect and Disconnect only set targets; Update then moves the platform each
 * frame, and ReactivatePlayer ends the move.
 */
using UnityEngine;

public class Connector : MonoBehaviour
{
    public enum ConnectionState
    {
        Connecting,
        Connected,
        Disconnected,
        Disconnecting
    }

    public Transform activatorTransform;
    public Connection[] connections;
    public float movSpeed = 40;
    public float rotSpeed = 40;
    public float disconnectDelay = 0.25f;

    public Material normal;
    public Material connectGlow;
    public Material disconnectGlow;

    [HideInInspector]
    public bool moving;

    [HideInInspector]
    public Connection currentConection;

    [HideInInspector]
    public ConnectionState state;

    private float currentDelay;
    private Renderer m_renderer;
    private Activator2 activator;
    private Transform connectedPlatform;
    private Vector3 towardsPosition;
    private Quaternion towardsRotation;

    /// <summary>
    /// This is shared by every Connector: while it is set to another instance, Update returns at
    /// once, and ConnectionChecker skips its per-frame check.
    /// </summary>
    public static Connector connectorInProgress = null;

    private void Awake()
    {
        // Static fields outlive scene loads, so each Awake clears this to keep a leftover value
        // from blocking every connector.
        connectorInProgress = null;
        this.m_renderer = this.GetComponent<Renderer>();
        this.state = ConnectionState.Disconnected;
        this.activator = this.activatorTransform.GetComponent<Activator2>();

        foreach(Connection c in this.connections)
        {
            if(c.parent)
                c.parent.BroadcastMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// This also runs when ConnectionChecker disables a solved connector; it hides the ghost and
    /// removes any glow left on the connection.
    /// </summary>
    private void OnDisable()
    {
        if(this.currentConection)
        {
            this.currentConection.showOriginalPosition = false;
            if(this.currentConection.m_renderer.sharedMaterial != this.normal)
                this.currentConection.m_renderer.sharedMaterial = this.normal;
        }
    }
    
	private void Update()
    {
        // currentDelay is set after each finished move and counted down in LateUpdate, so the
        // connector ignores input for disconnectDelay seconds.
        if((connectorInProgress != null && connectorInProgress != this) || this.currentDelay > 0f)
            return;
        
		if(this.state == ConnectionState.Disconnected)
        {
            if(this.activator.activated && PlayerDot.instance.activate)
            {
                if(this.m_renderer.sharedMaterial != this.connectGlow)
                    this.m_renderer.sharedMaterial = this.connectGlow;

                // Casting to Vector2 drops the depth, so a connection counts as reached when its
                // projection is under 10 pixels from this connector's, whatever their distance
                // from the camera.
                Vector2 pos = Camera.main.WorldToScreenPoint(this.transform.position);
                foreach(Connection c in this.connections)
                {
                    // Connections already taken are skipped and keep their material.
                    if(c.connected) continue;

                    if(c.m_renderer.sharedMaterial != this.connectGlow)
                        c.m_renderer.sharedMaterial = this.connectGlow;

                    Vector2 pos2 = Camera.main.WorldToScreenPoint(c.position);
                    float dist = (pos2 - pos).magnitude;
                    if(dist < 10f)
                    {
                        Connect(c);
                        break;
                    }
                }
            }
            else 
            {
                if(this.m_renderer.sharedMaterial != this.normal)
                    this.m_renderer.sharedMaterial = this.normal;

                foreach(Connection c in this.connections)
                    if(c.m_renderer.sharedMaterial != this.normal)
                        c.m_renderer.sharedMaterial = this.normal;
            }
        }
        else if(this.state == ConnectionState.Connected)
        {
            if(this.activator.activated && PlayerDot.instance.activate)
            {
                this.currentConection.showOriginalPosition = true;

                // Here the connection is compared with its ghost; when they overlap within 10
                // pixels on screen, the platform is sent back to the ghost's pose.
                Vector2 connectorPos = Camera.main.WorldToScreenPoint(this.currentConection.position);
                if(this.currentConection.m_renderer.sharedMaterial != this.disconnectGlow)
                    this.currentConection.m_renderer.sharedMaterial = this.disconnectGlow;
                Vector2 originalPos = Camera.main.WorldToScreenPoint(this.currentConection.originalPosition);

                float dist = (originalPos - connectorPos).magnitude;
                if(dist < 10f)
                {
                    Disconnect();
                }
            }
            else
            {
                this.currentConection.showOriginalPosition = false;
            }
        }
        else if(this.state == ConnectionState.Connecting || this.state == ConnectionState.Disconnecting)
        {
            // Claiming the lock on every frame of the move keeps other connectors out until
            // ReactivatePlayer releases it.
            connectorInProgress = this;
            Translate();
        }
	}

    private void LateUpdate()
    {
        this.currentDelay -= Time.deltaTime;
    }
	
    public void Connect(Connection c)
    {
        connectorInProgress = this;
        this.state = ConnectionState.Connecting;
        this.moving = true;
        this.currentConection = c;
        this.currentConection.connected = true;
        this.connectedPlatform = c.parent;
        // Connecting targets this connector's own pose, so the platform ends with its connection
        // sitting on this point.
        this.towardsPosition = this.transform.position;
        this.towardsRotation = this.transform.rotation;
        // Update requires activate, so no connector can start another link until ReactivatePlayer
        // sets it back.
        PlayerDot.instance.activate = false;
        
        if(this.m_renderer.sharedMaterial != this.normal)
            this.m_renderer.sharedMaterial = this.normal;

        foreach(Connection _c in this.connections)
            if(_c.m_renderer.sharedMaterial != this.normal)
                _c.m_renderer.sharedMaterial = this.normal;
    }

    public void Disconnect()
    {
        connectorInProgress = this;
        this.state = ConnectionState.Disconnecting;
        this.moving = true;
        this.connectedPlatform = this.currentConection.parent;
        // Disconnecting aims at the ghost's pose, where the connection stood at load.
        this.towardsPosition = this.currentConection.originalPosition;
        this.towardsRotation = this.currentConection.originalRotation;
        PlayerDot.instance.activate = false;
        this.currentConection.showOriginalPosition = false;
        this.currentConection.connected = false;
        if(this.currentConection.m_renderer.sharedMaterial != this.normal)
            this.currentConection.m_renderer.sharedMaterial = this.normal;
    }

    /// <summary>
    /// Moves the whole platform so that the connection, not the platform's pivot, reaches the
    /// target: the platform aims at towardsPosition minus the connection's offset from the
    /// platform. With the connection 1 unit right of the platform and towardsPosition at (5,0,0),
    /// the platform aims for (4,0,0).
    /// </summary>
    private void Translate()
    {
        if(!moving)
            return;

        float dist = ((this.currentConection.position - this.towardsPosition).magnitude);
        // angleDist subtracts Euler angles component by component, so it is a rough measure; both
        // it and dist must be within 0.1 for the snap below.
        float angleDist = (this.currentConection.eulerAngles - this.towardsRotation.eulerAngles).magnitude;
        if(dist <= 0.1f && angleDist <= 0.1f)
        {
            // Near the target, the platform is placed exactly, so no error is left over from the
            // steps.
            this.connectedPlatform.position = this.towardsPosition - (this.currentConection.position - this.connectedPlatform.position);
            this.connectedPlatform.rotation = this.towardsRotation * Quaternion.Inverse(this.currentConection.rotation) * this.connectedPlatform.rotation;
            ReactivatePlayer();
        }
        else
        {
            // MoveTowards caps each step at movSpeed × deltaTime and never overshoots; at 40 and
            // 0.02 s that is 0.8 units per frame.
            this.connectedPlatform.position = Vector3.MoveTowards(this.connectedPlatform.position, this.towardsPosition - (this.currentConection.position - this.connectedPlatform.position), movSpeed * Time.deltaTime);
            // The platform turns by what the connection still lacks, so the connection itself
            // reaches the target rotation.
            this.connectedPlatform.rotation = Quaternion.RotateTowards(this.connectedPlatform.rotation, this.towardsRotation * Quaternion.Inverse(this.currentConection.rotation) * this.connectedPlatform.rotation, this.rotSpeed * Time.deltaTime);
        }
    }

    private void ReactivatePlayer()
    {
        // Starts the cooldown that Update checks.
        this.currentDelay = this.disconnectDelay;
        connectorInProgress = null;
        this.moving = false;
        PlayerDot.instance.activate = true;
        PlayerDot.instance.transform.parent = null;
        if(this.state == ConnectionState.Connecting)
        {
            // Only a finished connection activates the platform's receivers; a finished
            // disconnection deactivates them and frees currentConection.
            this.connectedPlatform.BroadcastMessage("Activate", SendMessageOptions.DontRequireReceiver);
            this.state = ConnectionState.Connected;
        }
        else if(this.state == ConnectionState.Disconnecting)
        {
            this.connectedPlatform.BroadcastMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
			this.state = ConnectionState.Disconnected;
            this.currentConection = null;
        }
    }
}
