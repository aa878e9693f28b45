/*
 * Serializable holder that groups six cube-face textures into one inspector field.
 */
using UnityEngine;

[System.Serializable]
public class SkyboxTextures {
	public Texture top;
	public Texture bottom;
	public Texture front;
	public Texture back;
	public Texture right;
	public Texture left;
}
