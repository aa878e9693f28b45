using UnityEngine;

/// <summary>
/// A hint picked at random from tips, shown in the loading scene's label.
/// </summary>
public class Tips : MonoBehaviour {
	public string[] tips;
	public UILabel label;
	public UIWidget tipsWidget;

	public void Show() {
		label.text = tips[Random.Range(0, tips.Length)];
		tipsWidget.alpha = 1f;
	}
}
