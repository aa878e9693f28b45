/*
 * Shows one yes/no alert at a time through a static instance and passes the answer back to the
 * IAlertYesNo given to ShowAlert. A click plays the same panel, alert and optional background
 * tweens again before the callback runs.
 */
using UnityEngine;

public class AlertYesNo : MonoBehaviour
{
	public enum Alert
	{
		DeleteData,
		RestartLevel,
		ExitLevel,
		ExitMainMenu,
		ContinueLevel,
		NewGame
	}

	public UIPlayTween[] alerts;
	public UIPlayTween background;

	[HideInInspector]
	public Alert alertPlayed;

	private IAlertYesNo caller;
	private UIPlayTween tweener;
	private int playedAlert;
	private bool backgroundEnabled;
	public static AlertYesNo instance { get; private set; }

	void Awake()
	{
		instance = this;
		tweener = this.GetComponent<UIPlayTween> ();
		this.gameObject.SetActive (false);
	}

	public void ShowAlert(Alert alert, IAlertYesNo ialert, bool enableBackground = false)
	{
		caller = ialert;
		tweener.Play (true);
		alertPlayed = alert;
		// The enum value is used as an index into alerts, so the array must be in the same order
		// as the enum.
		playedAlert = (int)alert;
		alerts [playedAlert].Play (true);
		backgroundEnabled = enableBackground;
		if (enableBackground)
			background.Play (true);
	}

	public void OnClickYes()
	{
		OnClick (true);
	}
	
	public void OnClickNo()
	{
		OnClick (false);
	}

	private void OnClick(bool op)
	{
		tweener.Play (true);
		alerts [playedAlert].Play (true);
		
		if (backgroundEnabled)
			background.Play (true);
		
		if (caller != null)
		{
			// The caller is cleared before the callback runs, so a callback that calls ShowAlert
			// again keeps its new caller.
			IAlertYesNo temp = caller;
			caller = null;

			if(op)
				temp.OnClickYes();
			else
				temp.OnClickNo();
		}
	}
}
