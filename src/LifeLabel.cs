/*
 * Shows the life count from LifeManager, which calls OnLifeChanged at once on registration and
 * again on each change. If the game was purchased or the level number is 2 or less, it activates
 * the infinite object and deactivates itself.
 */
using UnityEngine;

public class LifeLabel : MonoBehaviour, ILife {

	UILabel label;
	public GameObject infinite;

	void Awake() {
		label = GetComponent<UILabel>();
		LifeManager.AddOnLifeChangedListener(this);
	}

	public void OnLifeChanged(int life) {
		if (BuyGame.instance.WasPurchased() || Utiles.GetLevelNum() <= 2) {
			if (infinite != null) {
				infinite.SetActive(true);
				gameObject.SetActive(false);
			}
		} 

		label.text = string.Empty + life;
	}
}
