/*
 * Offers a rewarded Unity Ads placement that unlocks the level held in UIBuyGame.currentLevel.
 * Update keeps the ad button enabled only while the placement is ready, and UnlockWithAd disables
 * this component so Update cannot re-enable the button while the ad plays. A finished ad adds a
 * life, marks the level unlocked through AdManager and hides the UIBuyGame screen. A skip or
 * failure re-enables the component, so the button follows readiness again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UIUnlockLevel : MonoBehaviour {
	public string id;	
	public UIButton adButton;

	private bool showing;

	private UIBuyGame controller;

	void Awake() {		
		controller = GetComponent<UIBuyGame>();
		if (!Advertisement.isInitialized)
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
	}

	void Update() {
		adButton.isEnabled = Advertisement.IsReady(id);
	}

	public void UnlockWithAd() {
		if (Advertisement.IsReady(id)) {						
			enabled = false;

			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show(id, options);

			adButton.isEnabled = false;
		}
	}
	
	void HandleShowResult(ShowResult res) {
		switch (res)
		{
			case ShowResult.Finished:
				LifeManager.OnUnlockLevel(res);
				AdManager.OnUnlockLevel(res, UIBuyGame.currentLevel);
				controller.HideShowScreen(true);
				Analytics.CustomEvent("adFinished", new Dictionary<string, object>{
					{"id", id},
				});
				break;
			case ShowResult.Skipped: 
				enabled = true;
				Analytics.CustomEvent("adSkipped", new Dictionary<string, object>{
					{"id", id},
				});
				break;
			case ShowResult.Failed:
				Analytics.CustomEvent("adFailed", new Dictionary<string, object>{
					{"id", id},
				});
				enabled = true;
				break;
		}
	}
}
