/*
 * After each frame's updates, copies three water float properties from another renderer's material
 * onto this one and keeps this material one render-queue slot after it.
 */
using UnityEngine;

public class CopyShaderValues : MonoBehaviour
{
	public Renderer			copyFrom;
	Renderer				rend;

	void Awake()
	{
		rend = GetComponent<Renderer>();
	}

	void LateUpdate()
	{
		CopyValue(WaterPlane.idOffset);
		CopyValue(WaterPlane.idScale);
		CopyValue(WaterPlane.idTiling);
		rend.material.renderQueue = copyFrom.material.renderQueue + 1;
	}

	void CopyValue(int s)
	{
		rend.material.SetFloat(s, GetValue(s));    
	}

	float GetValue(int s)
	{
		return copyFrom.material.GetFloat(s);
	}
}
