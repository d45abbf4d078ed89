/*
 * Shows one feed popup from a prefab and tears it down when the popup closes. ShowGameNotification
 * hides the HUD, sets IsShowGameNotifi, and builds and runs the popup. The close callback clears
 * the flag, runs the caller's callback, destroys the popup and then lets
 * SystemNotificationController show a waiting notification. Instance points at the live component
 * between Awake and OnDestroy.
 */
using UnityEngine;
using System;
using KWFramework.PhotoSystem;

public class GameNotificationController : MonoBehaviour
{
	public static GameNotificationController Instance;
	
	public const string FEED_NOTIFICATION_SAVE = "FEED_NOTIFICATION_SAVE";

	[SerializeField] private GameObject _parent;

	[SerializeField] private GameObject _prefabFeed;

	private GameNotificationType typeNotification;
	private GameObject notifiObject = null;

	public bool IsShowGameNotifi;


	///****** UI USAGE ******
	void Awake(){
		Instance = this;

		IsShowGameNotifi = false;
	}

	/// <summary>
	/// Shows the game notification.
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="onFinish">On finish.</param>
	public void ShowGameNotification(GameNotificationType type, GameNotificationContent content, Action onFinish)
	{
		HudController.GetInstance().bottomHudController.ShowNotificationFeed(true);
		SystemNotificationController.Instance.showBottomHideFlag = false;
		HudController.GetInstance().HideAllHud();
		IsShowGameNotifi = true;
		KwAudioManager.GetInstance().PlayAudioByName("feed_pop");

		notifiObject = HudController.GetInstance().CreateObject(_prefabFeed, _parent, Vector3.zero);

		FeedNotificationController _feedController = notifiObject.GetComponent<FeedNotificationController>();
		
		_feedController.InitializeFeedContent(content);

		// The caller's onFinish runs before the popup is destroyed, and the system notification
		// check runs last.
		_feedController.ShowFeedNotification(delegate
		                                     {
			IsShowGameNotifi = false;
			if(onFinish != null)
			{
				onFinish();
			}
			
			GameObject.Destroy(notifiObject);
			notifiObject = null;
			if(SystemNotificationController.Instance.CheckShowNotifi())
			{
				SystemNotificationController.Instance.ShowNotification();
			}
		});
	}

	void OnDestroy()
	{
		Instance = null;
	}
}

/// <summary>
/// Title, body and type of one system notification.
/// </summary>
public class SystemNotificationData
{
	public string Title;
	public string Content;
	public SystemNotificationType TypeNotification;
}
