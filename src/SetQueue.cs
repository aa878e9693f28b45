/*
 * Sets the render queue of this object's renderer materials on Awake, and offers editor buttons
 * that shift or rebase the queue value and reapply it; subclasses override ChangeQueue for
 * particle and sprite renderers.
 */
using UnityEngine;
using System.Collections;

public class SetQueue : MonoBehaviour
{
	public int queue;
	public bool additive;
	public bool shared;
	public bool multipleMaterials = false;

	public void Awake ()
	{
		ChangeQueue ();
	}

	[EditorButton]
	public virtual void ChangeQueue ()
	{
		// Outside play mode nothing changes, so the buttons only take effect while playing.
		if (!Application.isPlaying)
			return;
		Renderer rend = GetComponent<Renderer> ();
		if (multipleMaterials) {
			Material[] mats = shared ? rend.sharedMaterials : rend.materials;
			foreach (Material mat in mats) {
				mat.renderQueue = additive ? mat.renderQueue - queue : queue;
			}
			if (shared) {
				rend.sharedMaterials = mats;
			} else {
				rend.materials = mats;
			}
		} else {
			Material mat = shared ? rend.sharedMaterial : rend.material;
			mat.renderQueue = additive ? mat.renderQueue - queue : queue;
		}

	}

	[EditorButton ("Front = Queue - 1")]
	private void Front ()
	{
		queue--;
		ChangeQueue ();
	}

	[EditorButton ("Back = Queue + 1")]
	private void Back ()
	{
		queue++;
		ChangeQueue ();
	}

	[EditorButton ("Transparent = 3XXX")]
	private void Transparent ()
	{
		// Keeps the last three digits, so queue 2450 becomes 3450.
		int lastDigits = queue % 1000;
		queue = 3000 + lastDigits;
		ChangeQueue ();
	}

	[EditorButton ("Opaque = 2XXX")]
	private void Opaque ()
	{
		int lastDigits = queue % 1000;
		queue = 2000 + lastDigits;
		ChangeQueue ();
	}
}
