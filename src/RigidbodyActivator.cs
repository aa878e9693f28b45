/*
 * Toggles a rigidbody between kinematic and dynamic on each activator event and, on enter, can
 * also push and spin it with fixed or random vectors. The rigidbody is fetched on first use and
 * cached.
 */
using UnityEngine;

public class RigidbodyActivator : MonoBehaviour, IActivable {
    public bool addForce;
    public bool addTorque;
    public bool random;
    public Vector3 force;
    public Vector3 torque;
    
    Rigidbody _rig;
    Rigidbody rig
    {
        get
        {
            if(this._rig == null)
                this._rig = this.GetComponent<Rigidbody>();

            return this._rig;
        }
    }

    public void OnActivatorEnter()
    {
        this.rig.isKinematic = !this.rig.isKinematic;
        if(addForce)
        {
            Vector3 aux = force;
            // random keeps the configured strength but picks a uniformly random direction, so
            // force (0,0,3) becomes some unit vector times 3.
            if(random) aux = force.magnitude * Random.onUnitSphere;
            rig.AddForce(aux);
        }
        if(addTorque)
        {
            Vector3 aux = torque;
            if(random) aux = torque.magnitude * Random.onUnitSphere;
            rig.AddTorque(aux);
        }
    }

    public void OnActivatorRestart()
    {
        this.rig.isKinematic = !this.rig.isKinematic;
    }
}
