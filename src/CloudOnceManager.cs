/*
 * Tracks CloudOnce sign-in state and mirrors it in the UI by enabling or disabling buttons and
 * playing a tween. Update polls Cloud.IsSignedIn and calls OnConnect or OnDisconnect. isConnected
 * changes only in OnTweenEnd, which copies the direction of the last tween, so SignIn and the
 * overlay methods follow the finished animation. Initialization runs once per app session through
 * a static flag, then signs in automatically unless the stored preference says otherwise.
 */
using UnityEngine;

public class CloudOnceManager : MonoBehaviour {
	private const string keyAutoConnect = "auto_connect";

	/// <summary>
	/// Because this flag is static, later instances skip Initialize once the first initialization
	/// has completed.
	/// </summary>
	private static bool isInitialized;
	
	public UIButton[] disableEnableButtons;
	public UIPlayTween onSignInChanged;

	private bool isConnected;
	private bool playingForward;

	void Awake() {
		if (!isConnected) {
			OnDisconnect();
		}

		CloudOnce.Cloud.OnSignInFailed += OnSignInFailed;

		if (!isInitialized) {
			CloudOnce.Cloud.OnInitializeComplete += OnInitializeComplete;
			CloudOnce.Cloud.Initialize(false, false, false);
		}
	}

	void OnDestroy() {
		CloudOnce.Cloud.OnInitializeComplete -= OnInitializeComplete;
		CloudOnce.Cloud.OnSignInFailed -= OnSignInFailed;
	}

	/// <summary>
	/// The auto-connect preference defaults to true and is set to false only by a sign-out through
	/// SignIn.
	/// </summary>
	void OnInitializeComplete ()
	{
		CloudOnce.Cloud.OnInitializeComplete -= OnInitializeComplete;
		isInitialized = true;

		bool autoConnect = PlayerPrefsX.GetBool(keyAutoConnect, true);
		if (autoConnect) {
			CloudOnce.Cloud.SignIn(true);
		}
	}

	void OnSignInFailed() {
		isConnected = false;
		OnDisconnect();
		print("OnSignInFailed cancelado?");
	}

	void OnDisconnect() {
		for (int i = 0; i < disableEnableButtons.Length; i++) {
			disableEnableButtons[i].isEnabled = false;
		}
		onSignInChanged.Play(false);
		playingForward = false;
	}

	void OnConnect() {
		for (int i = 0; i < disableEnableButtons.Length; i++) {
			disableEnableButtons[i].isEnabled = true;
		}
		onSignInChanged.Play(true);
		playingForward = true;
	}

	public void SignIn() {
		if (isConnected) {
			CloudOnce.Cloud.SignOut();
			PlayerPrefsX.SetBool(keyAutoConnect, false);
		} else {
			CloudOnce.Cloud.SignIn(true);
			PlayerPrefsX.SetBool(keyAutoConnect, true);
		}
	}

	public void ShowAchievements() {
		if (isConnected) {
			CloudOnce.Cloud.Achievements.ShowOverlay();
		}
	}

	public void ShowLeaderboard() {
		if (isConnected) {
			CloudOnce.Cloud.Leaderboards.ShowOverlay();
		}
	}

	/// <summary>
	/// Calls OnConnect or OnDisconnect on every frame in which the polled state differs from
	/// isConnected, which lasts until OnTweenEnd catches up.
	/// </summary>
	void Update() {
		if (CloudOnce.Cloud.IsSignedIn) {
			if (!isConnected) {
				OnConnect();
			}
		} else {
			if (isConnected) {
				OnDisconnect();
			}
		}
	}

	public void OnTweenEnd() {
		isConnected = playingForward;
	}
}
