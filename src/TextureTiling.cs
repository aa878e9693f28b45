/*
 * Scrolls the renderer's main texture offset by speed times tiling per second. It works on the
 * shared material or a per-renderer copy, and resets the offset on destroy.
 */
using UnityEngine;

public class TextureTiling : MonoBehaviour {

	public bool sharedMaterial;
	public Vector2 speed = Vector2.zero;
	public Vector2 offset;
	public Vector2 tiling;

	private Material material;

	// Use this for initialization
	void Awake () {
		var rend = GetComponent<Renderer>();
		material = sharedMaterial ? rend.sharedMaterial : rend.material;
	}
	
	// Update is called once per frame
	void Update () {
		offset.x += Time.deltaTime * speed.x * tiling.x;
		offset.y += Time.deltaTime * speed.y * tiling.y;
		// Dropping the whole part keeps the offset within (-1, 1): 1.2 becomes 0.2 and -1.2
		// becomes -0.2.
		offset.x -= (int)offset.x;
		offset.y -= (int)offset.y;
		material.mainTextureOffset = offset;
		material.mainTextureScale = tiling;
	}

	void OnDestroy()
	{
		material.mainTextureOffset = Vector2.zero;
	}
}
