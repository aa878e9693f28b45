/*
 * Pushes a rigidbody by speed every physics step; once it drops below y = -50 it is put back at
 * its load position and held kinematic for a second before Move frees it. Each activator event
 * flips enabled, which starts or stops both the push and the reset check.
 */
using UnityEngine;

public class Barrel : MonoBehaviour, IActivable {

    public Vector3 speed;

    private Vector3 spawnPoint;
    private Rigidbody rig;

    void Awake()
    {
        this.spawnPoint = this.transform.position;
        this.rig = this.GetComponent<Rigidbody>();
    }
	
	void FixedUpdate()
    {
        this.rig.AddForce(this.speed / Time.deltaTime);
    }

    void LateUpdate()
    {
        if(this.transform.position.y < -50f)
        {
            this.transform.position = this.spawnPoint;
			this.rig.isKinematic = true;
            Invoke("Move", 1f);
        }
    }

    void Move()
    {
		this.rig.isKinematic = false;
    }
    #region IActivable implementation
    public void OnActivatorEnter ()
    {
        this.enabled = !this.enabled;
    }

    public void OnActivatorRestart ()
    {
        this.enabled = !this.enabled;
    }
    #endregion
}
