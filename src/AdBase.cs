using UnityEngine;
using System;

/// <summary>
/// An ad that the ads menu can show; it tells OnAdFinished or OnAdCanceled when the ad ends.
/// </summary>
public abstract class AdBase : MonoBehaviour {
	public string id;
	public Action OnAdFinished;
	public Action OnAdCanceled;

	public virtual void Init() {
	}

	public abstract void ShowAd();

	public abstract bool CanShow();
}
