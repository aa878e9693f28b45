/*
 * Climbing player state. The body hangs from a platform picked in screen space and shuffles
 * sideways between the platform's on-screen ends. It jumps off, falls with extra gravity, and
 * grabs again when a downward screen-space probe hits another platform. Move runs on each physics
 * step, steps the grab and jump state held in grabbed and currentJump, and writes velocity and
 * animator values. LookForPlatform performs the landing, and LateUpdate keeps the body aligned to
 * the grabbed platform. OnEnable hides the player shadow and XORs the extra camera's layers in the
 * main camera's mask; OnDisable shows the shadow and ORs those layers back in.
 */
using UnityEngine;

public class Climb : MonoBehaviour, IPlayerState
{
	/// <summary>
	/// Reads and writes the shared player's platform, so a grab made here is also seen through
	/// PlayerDot.
	/// </summary>
	Platform platform {
		get { return PlayerDot.instance.platform; }
		set { PlayerDot.instance.platform = value; }
	}

    ScaleInterpolator interpolator;

    Rigidbody rig;

    Animator anim;

	Vector3 lookPosition, position2D, velocity;

    public bool grabbed;

    float currentJump;

    float currentJumpSide, jumpSide;

    float relativeDirection;

	float jumpAnimationTime = .66f;

    float distanceLookPosition;

	public Transform[] lookTransform;

	public float speed = 5f;

    public Camera cam;
    Camera mainCam;
    Transform platformPoint;

    CopyPosition[] copyPos;

    void Awake()
    {
		interpolator = GetComponent<ScaleInterpolator>();
        rig = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();

		mainCam = Camera.main;

		copyPos = new CopyPosition[lookTransform.Length];
		for (int i = 0; i < lookTransform.Length; i++) 
		{
			copyPos[i] = lookTransform[i].GetComponent<CopyPosition>();
		}
    }

    void OnEnable()
    {
		PlayerDot.instance.RemovePlatform();

        PlayerDot.instance.shadow.gameObject.SetActive(false);

        grabbed = false;

        // A value of 1 is already past jumpAnimationTime, so the state starts in the falling phase
        // with no wind-up, and LateUpdate's alignment stays off until a grab.
        currentJump = 1;

        jumpSide = currentJumpSide = 0;

        anim.SetBool(PlayerDot.HashPara.onGround, false);
        anim.SetBool(PlayerDot.HashPara.climb, true);
        anim.SetFloat(PlayerDot.HashPara.jump, 1);

        transform.rotation = Quaternion.LookRotation(mainCam.transform.parent.forward, mainCam.transform.parent.up);

		// The helper transform is created once and reused; LookForPlatform parents it to each
		// grabbed platform.
		if(!platformPoint) platformPoint = new GameObject("Climb Pos").transform;
		
		if(cam != null)
		{
			cam.enabled = true;

            mainCam.cullingMask ^= cam.cullingMask;
		}
    }

    void OnDisable()
    {
        PlayerDot.instance.shadow.gameObject.SetActive(true);

        anim.SetBool(PlayerDot.HashPara.climb, false);

        anim.SetFloat(PlayerDot.HashPara.jump, rig.velocity.y);

		if(cam != null)
		{
			cam.enabled = false;
            mainCam.cullingMask |= cam.cullingMask;
		}
	}

	/// <summary>
	/// Averages the look transforms into lookPosition and keeps its screen position as the start of
	/// the next landing probe.
	/// </summary>
	void PreviousPosition()
	{
		lookPosition = Vector3.zero;
		foreach (Transform look in lookTransform) 
		{
			lookPosition += look.position;
		}
		lookPosition /= lookTransform.Length;

		position2D = mainCam.WorldToScreenPoint (lookPosition);
	}

    public void Move(Vector3 move, bool crouch, bool jump, Vector3 lookPos)
    {
		PreviousPosition();

		velocity = rig.velocity;
        // Sideways part of the input in the body's own frame; it drives the animation and picks
        // the jump side.
        relativeDirection = transform.InverseTransformDirection(move).x;

		if (!grabbed) move *= speed;
		
		velocity.x = move.x;
        velocity.z = move.z;

        if (grabbed)
        {
            if (jump)
            {
                grabbed = false;

                // A small positive value restarts the wind-up timer, and velocity is held at zero
                // during the wind-up.
                currentJump = 0.01f;
                // Inputs within 0.1 of zero jump straight; otherwise the sign picks the side, so
                // 0.05 gives 0 and -0.4 gives -1.
                jumpSide = Mathf.Abs(relativeDirection) < 0.1f ? 0 : Mathf.Sign(relativeDirection);
                currentJumpSide = 0;
            }
			else if(platform.activated)
			{
				CheckGrabLimit();

				velocity.y = move.y;
			}
			else
			{
				// A platform that is no longer activated drops the body into a plain fall with
				// gravity.
				grabbed = false;

                currentJump = 1;
                jumpSide = currentJumpSide = 0;

                rig.useGravity = true;
			}
        }
        else
        {
            currentJump += Time.deltaTime;

            // Until currentJump reaches jumpAnimationTime the body is held still; after that the
            // jump leg eases toward jumpSide at 10 per second.
            if (currentJump >= jumpAnimationTime) 
            {
                currentJumpSide = Mathf.MoveTowards(currentJumpSide, jumpSide, Time.deltaTime * 10);
                // Gravity is still off from the grab only on the first frame past the wind-up, so
                // jumpPower is applied once as the take-off.
                if (!rig.useGravity)
                {
                    rig.useGravity = true;

                    velocity.y = PlayerDot.instance.jumpPower;//players jump power
                }

                // Adds three times gravity on top of the built-in gravity, which gives four times
                // gravity while airborne.
                rig.AddForce(Physics.gravity * 4 - Physics.gravity);

                LookForPlatform();
            }
            else
            {
                velocity = Vector3.zero;
            }
        }

        anim.SetFloat(PlayerDot.HashPara.forward, relativeDirection);
        anim.SetFloat(PlayerDot.HashPara.jump, currentJump);
        anim.SetFloat(PlayerDot.HashPara.jumpLeg, currentJumpSide);

        rig.velocity = velocity;
    }

    void CheckGrabLimit()
    {
		// Orders the platform's screen-space ends by x, so that p1 is the left end and p2 the
		// right end.
		Vector3 origPos = platform.originPoint2D;
		Vector3 endPos = platform.endPoint2D;

		Vector3
		p1,
		p2;

		if(origPos.x <= endPos.x)
		{
			p1 = origPos;
			p2 = endPos;
		}
		else 
		{
			p1 = endPos;
			p2 = origPos;
		}

		// Predicts next frame's screen position. If it leaves the span, for example x 610 with
		// ends at 200 and 600, all motion and the sideways animation stop.
		Vector3 pos = mainCam.WorldToScreenPoint (rig.position + velocity * Time.deltaTime);

		if (pos.x < p1.x || pos.x > p2.x)
		{
			velocity = Vector3.zero;
			relativeDirection = 0;
		}
    }
    
    void LookForPlatform()
    {
		Vector3 vel = rig.velocity;

        if (vel.y < 0)
        {
			// The probe reaches two frames of travel ahead and one unit below the look point, and
			// the segment from the previous look position to the probe is tested in screen space.
			Vector3 pos = lookPosition + rig.velocity * Time.deltaTime * 2 + Vector3.down;
			Vector3 screenPos = mainCam.WorldToScreenPoint (pos);

			Vector2 point;
			Platform hit = Platform.GetPlatformPlane (position2D, screenPos, out point);

			// if it's going to land
			if (hit != null)
			{
                // A negative timer keeps currentJump below jumpAnimationTime, so LateUpdate aligns
                // the body to the platform while it hangs.
                currentJump = -1.0f;
                currentJumpSide = 0;

                grabbed = true;
				rig.useGravity = false;

				Vector3 newPlatformPos = PlayerDot.GetPlatformPosition(point, hit);

				platformPoint.SetParent(hit.transform);
				platformPoint.position = newPlatformPos;

				// Rescales the model by how the camera's view height changes between the old depth
				// and the new depth.
				interpolator.RefreshScale(transform.position, newPlatformPos);

				UpdateCopyTarget();
				PreviousPosition();

				// Lowers the body by the gap between the look point and the body, so the look
				// point, not the pivot, lands on the platform point.
				newPlatformPos.y -= (lookPosition.y - transform.position.y);

                transform.position = newPlatformPos;

				rig.velocity = velocity = Vector3.zero;
				platform = hit;
            }
        }
    }

    void UpdateCopyTarget()
    {
		for (int i = 0; i < copyPos.Length; i++)
		{
			if(copyPos[i] != null)
				copyPos[i].MoveToTarget ();
		}
    }

	void LateUpdate()
	{
		// Runs while the body hangs, or winds up a jump, on an activated platform.
		if (currentJump < jumpAnimationTime && platform.activated) 
		{
			platformPoint.position = lookTransform[0].position;

			Vector3 loc = platformPoint.localPosition;
			// In the platform's local space, the point is moved to half the platform's world y
			// scale and onto local z 0. The body then shifts vertically by the difference and
			// takes the platform's yaw.
			loc.y = platform.transform.lossyScale.y * 0.5f;
			loc.z = 0;
			platformPoint.localPosition = loc;

			transform.Translate (Vector3.up * (platformPoint.position.y - lookTransform [0].position.y));

			Vector3 euler = transform.eulerAngles;
			euler.y = platform.transform.eulerAngles.y;
			transform.eulerAngles = euler;
		}
	}

    void OnDrawGizmos()
    {
        if (lookTransform.Length > 0)
        {
            Vector3 look = lookTransform[0].position;
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(look, 0.1f);
        }
    }
}
