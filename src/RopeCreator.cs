/*
 * Turns a chain of transforms, following only the first child at each level, into a physics rope.
 * Every link below the root gets a Rigidbody with the combined constraint flags and a trigger
 * capsule along x. Each link's first child is joined to that link by a CharacterJoint. The first
 * link is made kinematic as the fixed anchor.
 */
using UnityEngine;

public class RopeCreator : MonoBehaviour 
{
	public RigidbodyConstraints[] constrains = new RigidbodyConstraints[1];
	public float				  colliderHeight = 1;
	public float				  colliderRadius = 0.1f;

	public void ConvertToRope()
	{
		// The array entries are ORed into one flag set; an empty array gives no constraints.
		RigidbodyConstraints constrains = 0; 
		
		foreach (RigidbodyConstraints cons in this.constrains)
			constrains = constrains | cons;

		ConfigureJoint(transform, constrains);
		FreezeRoot();
	}

	Transform ConfigureJoint(Transform joint, RigidbodyConstraints constrains)
	{
		joint.tag = "Rope";

		// Recursion walks down first children; the root transform itself only receives the tag and
		// never a Rigidbody.
		if (joint.childCount > 0)
		{
			joint = joint.GetChild(0);
			Rigidbody rig = joint.GetComponent<Rigidbody>();
			if (!rig)
				rig = joint.gameObject.AddComponent<Rigidbody>();
			rig.constraints = constrains;

			// Connects this link's own first child to this link's body before the recursion
			// reaches that child.
			AddJointToChild(rig);

			CapsuleCollider col = joint.GetComponent<CapsuleCollider>();
			if (!col)
				col = joint.gameObject.AddComponent<CapsuleCollider>();
			
			col.height = colliderHeight;
			col.radius = colliderRadius;
			col.direction = 0;
			col.isTrigger = true;

			return ConfigureJoint(joint, constrains);
		}

		return joint;
	}

	void AddJointToChild(Rigidbody parentRig)
	{
		var trans = parentRig.transform;
		if (trans.childCount > 0)
		{
			Transform child = trans.GetChild(0);

			CharacterJoint joint = child.GetComponent<CharacterJoint>();
			if (!joint)
				joint = child.gameObject.AddComponent<CharacterJoint>();
			
			joint.connectedBody = parentRig;
		}
	}

	/// <summary>
	/// To use if the rigibodies are different than the CapsuleColliders
	/// </summary>
	public void AddConstrains()
	{
		RigidbodyConstraints constrains = 0; 
		
		foreach (RigidbodyConstraints cons in this.constrains)
			constrains = constrains | cons;

		Transform joint = transform.GetChild(0);
		while (joint)
		{
			Rigidbody rig = joint.GetComponent<Rigidbody>();
			if (!rig)
				rig = joint.gameObject.AddComponent<Rigidbody>();
			
			rig.constraints = constrains;
			// Same first-child walk as ConfigureJoint, but it starts at the root's first child and
			// only sets constraints.
			joint = joint.childCount <= 0 ? null : joint.GetChild(0);
		}
	}

	void FreezeRoot()
	{
		// Relies on ConfigureJoint having given the first child a Rigidbody.
		Rigidbody root = transform.GetChild(0).GetComponent<Rigidbody>();
		root.isKinematic = true;
	}
}
