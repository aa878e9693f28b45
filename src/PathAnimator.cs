/*
 * Scrubs a CameraPathAnimator's editor preview from gizmo drawing: while animate is set, each
 * OnDrawGizmos call advances path.editorPercentage by updatePercentage per real second elapsed.
 */
using UnityEngine;

public class PathAnimator : MonoBehaviour {

	public bool animate;

	public float updatePercentage = 0.001f;

	[Range(0,1)]
	public float percentage;

	public CameraPathAnimator path;

	float m_LastEditorUpdateTime;

	void OnDrawGizmos () {
		if (!animate) {
			// Keeps the timestamp current while idle, so turning animate on adds no idle gap in
			// one step.
			m_LastEditorUpdateTime = Time.realtimeSinceStartup;
			return;
		}

		percentage = path.editorPercentage;

		float realtimeSinceStartup = Time.realtimeSinceStartup;
		float deltaTime = realtimeSinceStartup - m_LastEditorUpdateTime;
		m_LastEditorUpdateTime = realtimeSinceStartup;

		percentage += updatePercentage * deltaTime;
		path.editorPercentage = percentage;
	}

	public void MoveFrames (float times) {
		// The step's sign comes from times alone; updatePercentage's sign is ignored.
		path.editorPercentage += Mathf.Abs(updatePercentage) * times;
	}

	public void ChangeDir () {
		updatePercentage *= -1f;
	}
}
