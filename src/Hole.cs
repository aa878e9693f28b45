/*
 * While a rigidbody on layer 13 is inside this trigger, all its constraints are lifted; when it
 * leaves, its saved constraints and entry rotation are restored and its spin is stopped.
 * ObjetcInHole keeps that saved state for each object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hole : MonoBehaviour
{
    List<ObjetcInHole> managedObjects; 

    void Awake()
    {
        this.managedObjects = new List<ObjetcInHole>();
    }

    void OnTriggerEnter(Collider c)
    {
        if(c.gameObject.layer == 13)
        {
            var r = c.GetComponent<Rigidbody>();
            // Objects without a Rigidbody are ignored.
            if(r)
                this.managedObjects.Add(new ObjetcInHole(r));
        }
    }

    void OnTriggerExit(Collider c)
    {
        if(c.gameObject.layer == 13)
        {
            foreach(ObjetcInHole o in this.managedObjects)
            {
                if(o.go == c.gameObject)
                {
                    o.RestoreObject();
                    // The loop breaks right after removing, so the enumerator is never advanced
                    // over the changed list.
                    this.managedObjects.Remove(o);
                    break;
                }
            }
        }
    }

    public class ObjetcInHole
    {
        public GameObject go;
        private Rigidbody rig;
        private Vector3 rotation;
        private RigidbodyConstraints savedConstraints;
        
        public ObjetcInHole(Rigidbody r)
        {
            this.rig = r;
            this.go = rig.gameObject;
            this.savedConstraints = this.rig.constraints;
            this.rotation = rig.transform.eulerAngles;
            this.rig.constraints = RigidbodyConstraints.None;
        }

        public void RestoreObject()
        {
            this.rig.constraints = this.savedConstraints;
            // The object leaves in the orientation it entered with, however it turned inside.
            this.rig.transform.eulerAngles = this.rotation;
            this.rig.angularVelocity = Vector3.zero;
        }
    }
}
