/*
 * Runs the out-of-lives menu, which offers an interstitial, a short video, a long video or a
 * purchase to recover lives, and keeps per-level unlock flags in ZPlayerPrefs. LifeManager opens
 * the menu through ShowAdsMenu and passes a callback. The chosen AdBase reports back through
 * OnAdFinished or OnAdCanceled, and OnAdFinished hands lifesToRecover and that callback to
 * LifeManager.AddLifes. AdCount keeps in-memory counts of the ads started from this object. Those
 * counts decide whether the interstitial is offered and whether WatchedCompleteVideo unlocks
 * levels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour, IAlertYesNo {
	private const string keyLevel = "B215D2748E62BBCEDEAB69176367F99E86AE6233";
	private static AdManager _instance;

	/// <summary>
	/// Counts the ads started through the menu. UndoLastAdd reverts only the kind recorded by the
	/// most recent Add call, and a lastCount of -1 makes it do nothing before any add.
	/// </summary>
	private class AdCount {
		public int interstitial { get; private set; }
		public int shortVideo { get; private set; }
		public int longVideo { get; private set; }

		/// <summary>
		/// This uses integer division. With 1 short video, 0 long videos and 3 interstitials, t is
		/// 1 and 3 / 3 is 1, so the result is false. With no videos at all it is always false.
		/// </summary>
		public bool canShowInterstitial { get { int t = shortVideo + longVideo; return t != 0 && (t - interstitial / 3) != 0; } }

		private int lastCount = -1;

		public void AddInterstitial() { 
			interstitial++; 
			lastCount = 0; 
		}

		public void AddShortVideo() { 
			shortVideo++; 
			lastCount = 1; 
		}

		public void AddLongVideo() { 
			longVideo++; 
			lastCount = 2; 
		}

		public void UndoLastAdd() {
			switch (lastCount) {
				case 0: interstitial--; break;
				case 1: shortVideo--; break;
				case 2: longVideo--; break;
			}
		}
	}

	private AdCount adCount;
	public UIPlayTween tweener;
	public GameObject twoAds;
	public GameObject threeAds;

	public AdBase interstitial;
	public AdBase shortVideo;
	public AdBase longVideo;
	public Animator heartAnimator;
    AdBase[] allAds;

    /// <summary>
    /// Lazily finds the scene instance. If there is none, it instantiates the "Ad Selector"
    /// resource under the parent of UICamera.mainCamera's transform.
    /// </summary>
    public static AdManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdManager>();
                if (_instance == null) {
					GameObject prefab = Resources.Load<GameObject>("Ad Selector");
					_instance = Instantiate(prefab, UICamera.mainCamera.transform.parent, false).GetComponent<AdManager>();
                }
            }

            return _instance;
        }
    }

	private AdCount GetCount() {
		if (adCount == null) {
			adCount = new AdCount();
		} 
		return adCount;
	}

	AdCount currentCount;
	/// <summary>
	/// Shows three options when the interstitial is allowed and two otherwise. It also sets
	/// currentCount, which the Show methods and OnAdCanceled rely on, so it must run before any of
	/// them.
	/// </summary>
	public void OnShowAdsMenu() {
		currentCount = GetCount();

		if (currentCount.canShowInterstitial) {
			twoAds.SetActive(false);
			threeAds.SetActive(true);
		} else {
			twoAds.SetActive(true);
			threeAds.SetActive(false);
		}

		tweener.Play(true);

		foreach (var item in allAds) {
			item.Init();
		}

		// Unscaled time lets the heart animation play while Time.timeScale is reduced or zero.
		heartAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		heartAnimator.Play("Heart Death");
	}

	/// <summary>
	/// The callback is stored first so that OnAdFinished can pass it to LifeManager.AddLifes, which
	/// ignores any callback other than the one from the latest OnPlayerDied.
	/// </summary>
	public static void ShowAdsMenu(EventDelegate ed) {
		instance.currentDelegate = ed;
		instance.OnShowAdsMenu();
	}

	/// <summary>
	/// The key is keyLevel with the level number appended, so level 3 reads keyLevel + "3". Only a
	/// stored 1 counts as unlocked.
	/// </summary>
	public static bool CanEnterLevel(int levelNum) {
		GlobalConfig.InitPrefs();
		return ZPlayerPrefs.GetInt(keyLevel + levelNum, 0) == 1;
	}

	public static void OnUnlockLevel(ShowResult result, int levelNum) {
		if (result == ShowResult.Finished) {
			GlobalConfig.InitPrefs();
			ZPlayerPrefs.SetInt(keyLevel + levelNum, 1);

			var count = instance.GetCount();
			count.AddLongVideo();
		}
	}

	/// <summary>
	/// Levels 0 and below are always enterable. Otherwise, once two short videos or one long video
	/// have been counted, both level and level + 1 are marked unlocked; for example, level 4
	/// unlocks 4 and 5.
	/// </summary>
	public static bool WatchedCompleteVideo(int level) {
		if (level <= 0) 
			return true;

		var count = instance.GetCount();
		bool canEnter = count.shortVideo >= 2 || count.longVideo >= 1;

		if (canEnter) {
			GlobalConfig.InitPrefs();
			ZPlayerPrefs.SetInt(keyLevel + level, 1);
			ZPlayerPrefs.SetInt(keyLevel + (level + 1), 1);
		}

		return canEnter;
	}
	
	void Awake() {
		// All three ad components share one pair of handlers, and the menu object starts inactive.
		allAds = new AdBase[] { interstitial, shortVideo, longVideo };
		foreach (var item in allAds) {
			item.OnAdFinished += OnAdFinished;
			item.OnAdCanceled += OnAdCanceled;
		}

		gameObject.SetActive(false);
	}

	int lifesToRecover;

	/// <summary>
	/// The purchasing flag lets OnPurchased reward lives only for a purchase started from this
	/// menu.
	/// </summary>
	public void ShowIAP() {
		lifesToRecover = 5;
		purchasing = true;
		BuyGame.instance.BuyCompleteGame();
	}

	/// <summary>
	/// lifesToRecover is set before the ad starts because the result callback reads it in
	/// OnAdFinished. The count is added at once and reverted by OnAdCanceled if the ad does not
	/// complete.
	/// </summary>
	public void ShowInterstitial() {
		lifesToRecover = 1;
		interstitial.ShowAd();
		currentCount.AddInterstitial();
	}

	public void ShowShortVideo() {
		lifesToRecover = 3;
		shortVideo.ShowAd();
		currentCount.AddShortVideo();
	}

	public void ShowLongVideo() {
		lifesToRecover = 5;
		longVideo.ShowAd();
		currentCount.AddLongVideo();
	}

	public void ShowRestart() {
		tweener.Play(false);
		AlertYesNo.instance.ShowAlert(AlertYesNo.Alert.RestartLevel, this, false);
	}

	private EventDelegate currentDelegate;
	private bool purchasing;

	public static void OnPurchased() {
		if (_instance != null && _instance.purchasing) {
			_instance.OnAdFinished();
		}
	}

	/// <summary>
	/// Hides the menu and passes lifesToRecover to LifeManager, which sets lives to that value
	/// clamped to 1..5 rather than adding it.
	/// </summary>
	private void OnAdFinished() {
		tweener.Play(false);
		LifeManager.AddLifes(lifesToRecover, currentDelegate);
		
		heartAnimator.updateMode = AnimatorUpdateMode.Normal;
		heartAnimator.Play("Heart Restore");
	}

	private void OnAdCanceled() {
		currentCount.UndoLastAdd();
	}

	/// <summary>
	/// Restores normal time before reloading. Level 14 is loaded by scene name and any other level
	/// by the active scene's build index, and that level's saved state is removed.
	/// </summary>
	public void OnClickYes() {
		Time.timeScale = 1;

		int levelNum = Utiles.GetLevelNum();
		if (levelNum == 14) {
			LoadingScreen.instance.LoadLevel("Level14");
		} else {
			LoadingScreen.instance.LoadLevel(SceneManager.GetActiveScene().buildIndex);	
		}
		GlobalConfig.RemoveSavedLevel(levelNum);

		heartAnimator.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reopens the menu that ShowRestart hid before showing the alert.
	/// </summary>
	public void OnClickNo() {
		tweener.Play(true);
	}
}
