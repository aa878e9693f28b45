/*
 * Draws an on-screen button that asks an Android Java plugin to send a test notification five
 * seconds later.
 */
using UnityEngine;

public class TestGUI : MonoBehaviour {
	private void OnGUI(){
		if(GUI.Button(new Rect(5f, 5f, 300f, 100f), "Send Notification in 5 seconds")){
			var notifier = new AndroidJavaObject("com.zeljkosassets.notifications.Notifier");
			notifier.CallStatic("sendNotification","Test Name","Test Title","Test Label",5);
		}
	}
}
