/*
 * Simulates a springy branch that bounces a falling player upward. Two IdentifyTrigger children
 * report to Identify: landing in collide while falling zeroes vertical velocity and sets a
 * negative bend target, and jump tracks whether the player is on the branch. FixedUpdate eases
 * currentBending toward the target and reverses at each extreme, scaling the target by
 * bendElasticity. It launches the player on the first upward pass back through zero and returns to
 * Idle once the target is smaller than 0.05.
 */
using UnityEngine;

public class Rama : MonoBehaviour, ITriggerIdentifier
{
	enum RamaState
	{
		Idle,
		Downward,
		Upward
	}

	public Animator anim;
	public IdentifyTrigger jump;
	public IdentifyTrigger collide;

	public float maxBendVelocity = 10;
	public float bendSpeed = 5;
	public float jumpPower = 60;
	public float bendElasticity = -0.4f;
	public float firstBendSpeed = 0.5f;
	public float minBendSpeed = -10;
	public float maxJumpVelY = 35;

	Vector3 prevVelocity;
	Rigidbody playerRig;

	RamaState state;

	float _nextBendValue = 0;
	float nextBendValue
	{
		get{ return _nextBendValue;}
		set{
			// Clamped to -1..1 so the bend depth stays bounded.
			_nextBendValue = Mathf.Clamp(value,-1,1);
		}
	}

	float currentBending = 0;
	bool makePlayerJump = false;
	bool playerIsInside = false;
	float currentBendSpeed;
	float currentSize;

	static int bendHash = Animator.StringToHash("Bending");
	static int sizeHash = Animator.StringToHash("Size");

	void Start ()
	{
		playerRig = PlayerDot.instance.rig;
		jump.AddTriggerIdentifier(this);
		collide.AddTriggerIdentifier(this);
	}

	void FixedUpdate ()
	{
		if(Mathf.Abs(nextBendValue) < 0.05f && state != RamaState.Idle)
		{
			state = RamaState.Idle;
			nextBendValue = 0;
		}

		// Moves at most deltaTime times currentBendSpeed per step.
		currentBending = Mathf.MoveTowards(currentBending,nextBendValue,Time.deltaTime*currentBendSpeed);

		switch (state)
		{
			case RamaState.Downward:
				if(currentBending <= nextBendValue)
				{
					state = RamaState.Upward;
					currentBending = nextBendValue;
					// E.g. a target of -0.6 with elasticity -0.4 becomes 0.24, so each swing
					// reverses and shrinks until it falls under 0.05.
					nextBendValue *= bendElasticity;

					// After a landing the first swing is slowed by firstBendSpeed; the rebound
					// returns to bendSpeed.
					if(makePlayerJump)
					{
						currentBendSpeed = bendSpeed;
					}
				}
				break;
			case RamaState.Upward:
				if(currentBending >= 0)
				{					
					MakePlayerJump();

					state = RamaState.Downward;
					currentBending = nextBendValue;
					nextBendValue *= bendElasticity;
				}
				break;
		}

		anim.SetFloat(bendHash,currentBending);
		anim.SetFloat(sizeHash,currentSize);
	}

	void MakePlayerJump()
	{
		if(playerIsInside && makePlayerJump)
		{			
			PlayerDot.instance.onGround = false;
			PlayerDot.instance.RemovePlatform();
			Vector3 vel = playerRig.velocity;
			// The upward boost is the target's size times jumpPower, with the result clamped to
			// 0..maxJumpVelY; e.g. a target of 0.24 with jumpPower 60 adds 14.4.
			vel.y = Mathf.Clamp(vel.y + Mathf.Abs(jumpPower*nextBendValue),0,maxJumpVelY);
			playerRig.velocity = vel;
			makePlayerJump = false;
		}
	}

	void Update()
	{
		// Identify reads this stored value to judge whether the player was falling.
		prevVelocity = playerRig.velocity;
	}

	public void Identify(IdentifyTrigger c, bool enter)
	{
		if(c.Equals(jump))
		{			
			playerIsInside = enter;
			if(!playerIsInside)
			{
				PlayerDot.instance.onGround = false;
				PlayerDot.instance.RemovePlatform();
				currentBendSpeed = bendSpeed;	
				makePlayerJump = false;	
			}
		}else if(c.Equals(collide))
		{
			if(enter)
			{
				if(prevVelocity.y < 0)
				{			
					playerRig.velocity = Vector3.Scale(playerRig.velocity,Vector3.right+Vector3.forward);
					
					// The fall speed is raised to at least minBendSpeed in magnitude, then divided
					// by maxBendVelocity; with the defaults any fall gives -1 or less, which the
					// setter clamps to -1.
					float newBendValue = Mathf.Min(prevVelocity.y,minBendSpeed)/maxBendVelocity;
					// Only a bend deeper than the current target restarts the downward swing.
					if(newBendValue < nextBendValue)
					{
						nextBendValue = newBendValue;
						state = RamaState.Downward;
						makePlayerJump = true;
						currentBendSpeed = bendSpeed*firstBendSpeed;
					}
				}
			}
		}
	}
}
