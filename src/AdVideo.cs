/*
 * Plays a Unity Ads placement by id and turns its result into the AdBase finished or canceled
 * event, logging each outcome to Unity Analytics.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class AdVideo : AdBase {	
	public bool canBeSkipped;

	public override void Init() {
		base.Init();

		if (!Advertisement.isInitialized)
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
	}

	public override void ShowAd() {
		ShowOptions options = new ShowOptions();
		options.resultCallback = HandleShowResult;
		Advertisement.Show(id, options);
	}

	public override bool CanShow() {
		return Advertisement.IsReady(id);
	}
	
	/// <summary>
	/// A skip counts as finished only when canBeSkipped is set. Otherwise a skip, like a failure,
	/// raises the canceled event, which makes AdManager undo its ad count.
	/// </summary>
	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				OnAdFinished();
				Analytics.CustomEvent("adFinished", new Dictionary<string, object>{
					{"id", id},
				});
				break;
			case ShowResult.Skipped:
				if (canBeSkipped) {
					OnAdFinished(); 
				} else {
					OnAdCanceled();
				}

				Analytics.CustomEvent("adSkipped", new Dictionary<string, object>{
					{"id", id},
				});
				break;
			case ShowResult.Failed: 
				OnAdCanceled(); 

				Analytics.CustomEvent("adFailed", new Dictionary<string, object>{
					{"id", id},
				});
				break;
		}
	}
}
