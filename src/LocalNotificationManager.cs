/*
 * Lazily creates one manager together with an Android Java plugin object, and schedules or cancels
 * local notifications through that plugin.
 */
using UnityEngine;
using System;

public class LocalNotificationManager{
	
	private static AndroidJavaObject notifyPlugin;
	private static LocalNotificationManager sharedInstance;

	public static LocalNotificationManager GetInstance() {
		if (sharedInstance == null) {
			sharedInstance = new LocalNotificationManager ();
			notifyPlugin = new AndroidJavaObject ("jp.sollevik.localnotifyplugin.LocalNotify");
		}
		return sharedInstance;
	}

	public void InitiLocalNotification(DateTime fireDate,string body,string type,int tag = 0) {
		// The delay is in whole seconds from now, truncated: a fire date 90.7 s ahead passes 90,
		// and a past date gives a negative value.
		int timer = (int)(fireDate - DateTime.Now).TotalSeconds;
		notifyPlugin.Call ("schedule", new object[]{body,timer,(int)tag});
	}

	public void RegisterLocalNotification() {
	}

	public void ClearLocalNotification() {
		// Cancels by integer value every tag from FanUp through ShopUpdate, both ends included.
		for(int i = (int)RemoteNotificationType.FanUp;i <= (int)RemoteNotificationType.ShopUpdate; i++){
			notifyPlugin.Call("cancel",new object[]{i});
		}
	}
}
