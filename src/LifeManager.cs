/*
 * Keeps the player's lives in ZPlayerPrefs, clamped to 1..5 with 5 as the default, and notifies
 * registered ILife listeners when they change. OnPlayerDied either spends a life and runs the
 * caller's continuation or, at zero, opens the AdManager menu with that continuation. AdManager
 * later calls AddLifes with the same delegate to restore lives and resume. lastLifes caches the
 * value sent to listeners and stays -1 until it is first read or written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class LifeManager {
	private const string keyLifes = "2d5b822e929cba436500c191723f4e0b";
	private static int lastLifes = -1;
	private static int lifes { 
		get {
			GlobalConfig.InitPrefs();
			// Because of the clamp, a stored 0 reads back as 1.
			return Mathf.Clamp(ZPlayerPrefs.GetInt(keyLifes, 5), 1, 5); 
		} set { 
			lastLifes = Mathf.Clamp(value, 1, 5);
			GlobalConfig.InitPrefs();
			ZPlayerPrefs.SetInt(keyLifes, lastLifes); 
		}
	}

	private static EventDelegate currentDelegate;
	
	public static void OnPlayerDied(EventDelegate ed) {
		currentDelegate = ed;
		// On levels 2 and below one life is added back, so none is spent there. On level 5 with 1
		// life, cant is 0 and the ads menu opens without changing the stored lives.
		int cant = lifes - 1 + (Utiles.GetLevelNum() > 2 ? 0 : 1);
		if (cant <= 0) {
			AdManager.ShowAdsMenu(ed);
		} else {
			lifes = cant;
			NotifyListeners();
			ed.Execute();
		}
	}

	public static void AddLifes(int cant, EventDelegate ed) {
		// Acts only for the delegate saved by the last OnPlayerDied and clears it afterwards, so a
		// repeat call with that delegate does nothing. Lives are set to cant, not increased by it.
		if (ed != null && currentDelegate != null && ed.Equals(currentDelegate)) {
			lifes = cant;
			NotifyListeners();
			ed.Execute();

			currentDelegate = null;
		}
	}

	private static List<ILife> lifeListeners;

	public static void AddOnLifeChangedListener(ILife listener) {
		if (lifeListeners == null) {
			lifeListeners = new List<ILife>();
		}

		if (!lifeListeners.Contains(listener)) {
			lifeListeners.Add(listener);

			if (lastLifes == -1) {
				lastLifes = lifes;
			}

			listener.OnLifeChanged(lastLifes);
		}
	}

	static void NotifyListeners() {
		if (lifeListeners == null)
			return;

		for (int i = 0; i < lifeListeners.Count; i++) {
			var item = lifeListeners[i];
			// Equals(null) also catches Unity objects that were destroyed. The --i keeps the loop
			// on the element that moved into slot i.
			if (item == null || item.Equals(null)) {
				lifeListeners.RemoveAt(i);
				--i;
			} else {
				item.OnLifeChanged(lastLifes);
			}
		}
	}

	public static void OnUnlockLevel(ShowResult result) {
		if (result == ShowResult.Finished) {
			// This goes through the setter, so 5 stays 5 and lastLifes is updated before listeners
			// are told.
			++lifes;
			NotifyListeners();
		}
	}
}
