/*
 * Marks an attachment point on a parent platform and keeps a ghost copy of that platform posed as
 * it was at load. Awake clones the parent and this object, strips the copies down to meshes and
 * hides them. originalPosition and originalRotation read from that copy, and showOriginalPosition
 * shows or hides it. Connector sets connected and uses these values to move the platform.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    [HideInInspector]
    public bool connected;

    public Material disconnectGlow;
    public Material alpha;

    public Transform parent
    {
        get{return this.transform.parent;}
    }

    private Transform parentClone;
    private Transform thisClone;
    private Renderer _renderer;

    public Renderer m_renderer
    {
        get
        {
            return this._renderer;
        }
    }

	public Vector3 position
    {
        get
        {
			return this.transform.position;
        }
    }

	public Vector3 eulerAngles
    {
        get
        {
			return this.transform.eulerAngles;
        }
    }

	public Quaternion rotation
    {
        get
        {
			return this.transform.rotation;
        }
    }

	public Vector3 originalPosition
    {
        get
        {
            return this.thisClone.position;
        }
    }

	public Quaternion originalRotation
    {
        get
        {
            return this.thisClone.rotation;
        }
    }

    public bool showOriginalPosition
    {
        set
        {
            this.parentClone.gameObject.SetActive(value);
        }
    }
    
    private void Awake()
    {
        this._renderer = this.GetComponent<Renderer>();
        Transform parent = this.transform.parent;
        if(parent)
        {
            // Detaching first keeps this object out of the parent's copy; a separate copy of this
            // object is made and hung under the parent's copy, and then the original is put back
            // under its parent.
            this.transform.parent = null;
            this.thisClone = Instantiate(this.transform);
            this.parentClone = Instantiate(parent, parent.position, parent.rotation);
            this.thisClone.parent = this.parentClone;
            this.transform.parent = parent;

            StripClone(this.parentClone);
            // This is set after StripClone so it overrides the alpha material that StripClone
            // gives to every mesh in the copy.
            this.thisClone.GetComponent<Renderer>().sharedMaterial = disconnectGlow;

            this.showOriginalPosition = false;
        }
    }

    /// <summary>
    /// Recursively keeps only Transform, MeshFilter and MeshRenderer on the copy and its mesh
    /// children, gives their renderers the alpha material, and destroys children that have no
    /// MeshFilter, so the ghost keeps only its meshes.
    /// </summary>
    private void StripClone(Transform clone)
    {
        var comp = clone.GetComponents<Component>();
        var rend = clone.GetComponent<Renderer>();
        if(rend)
            rend.sharedMaterial = alpha;

        foreach(var c in comp)
        {
            var t = c.GetType();
            if(t != typeof(MeshFilter) && t != typeof(Transform) && t != typeof(MeshRenderer))
                Destroy(c);
        }

        for (int i = 0; i < clone.childCount; i++)
        {
            Transform child = clone.GetChild(i);
            if(child.GetComponent<MeshFilter>())
                StripClone(child);
            else
                Destroy(child.gameObject);
        }
    }
}
