/*
 * On Start, picks which event button to spawn for the current scene: a date button when
 * "<scene>_date" is 1, otherwise a party button when "<scene>_party" is 1, and neither while a
 * project is active. Each spawned EventButtonController gets a callback that queues a project
 * start and then reloads the current scene. The party path also records an invite action and sets
 * the shared "help" variable, which blocks later party buttons.
 */
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

public class EventMarker : MonoBehaviour
{
	public GameObject dateMarker;
	public GameObject partyMarker;
	public string[] projectName;

	void Start()
	{
		var dateKey = gtGameManager.currentLocation.SceneName + "_date";
		var partyKey = gtGameManager.currentLocation.SceneName + "_party";
		if (gtVariableTable.GetValue(dateKey) == 1)
		{
			if (gtProjectManager.Instance.CurrentActiveProject == null)
			{
				PopDateButton();
			}
		} else if (gtVariableTable.GetValue(partyKey) == 1)
		{
			if (gtProjectManager.Instance.CurrentActiveProject == null)
			{
				PopPartyButton();
			}
		}
	}

	private void PopDateButton()
	{
		if(this.dateMarker == null)
		{
			return;
		}

		var g = GameObject.Instantiate(dateMarker) as GameObject;
		g.transform.parent = this.transform;
		g.transform.localPosition = Vector3.zero;
		g.transform.localScale = Vector3.one;

		var controller = g.GetComponent<EventButtonController>();
		controller.InitializeDateButton(projectName[0], (KwPlayerRelationDataModel data) =>
			{				
				KwGameManager.GetInstance().InitPreSceneChangeAction(() =>
					{
						this.gameObject.SetActive(false);
						// The level combines favour level and NPC rank in blocks of four per rank.
						// FavoriteLv 2 with Rank 3 gives 2 + (3 - 1) * 4 = 10, so a projectName[0]
						// of "date" starts "date_id10".
						var level = data.FavoriteLv + (KwMasterData.GetNPCDataById(data.UId).Rank - 1) * 4;
						var name = projectName[0] + "_id" + level;
						gtProjectManager.Instance.StartProject(name, data.UId);
						pellaNo.gtVariableTable.SetValue(name + "_eventnpc_0", data.UId);
						FindObjectOfType<KwEventAvatarMarkerComponent>().Initialize();
					});
				gtGameManager.StartSceneTransition(gtGameManager.currentLocation.SceneName,null, true);
				
			});
	}
	
	private void PopPartyButton(int index = 0)
	{
		// Any non-zero "help" value stops the button; the party callback below sets it to the
		// invited UId. A non-zero RoomInitializer.friendID also stops it.
		if(gtVariableTable.GetValue("help") != 0)
		{
			return;
		}

		if(this.partyMarker == null)
		{
			return;
		}

		if(RoomInitializer.friendID != 0)
		{
			return;
		}

		if (gtProjectManager.Instance.CurrentActiveProject != null)
		{
			return;
		}

		var g = GameObject.Instantiate(partyMarker) as GameObject;
		g.transform.parent = this.transform;
		g.transform.localPosition = Vector3.zero;
		g.transform.localScale = Vector3.one;

		var controller = g.GetComponent<EventButtonController>();
		controller.InitializerPartyButton(projectName[index], (int obj) =>
			{
				HudController.GetInstance().ShowInviteUI(ContactMode.ContactModeInviteFriend, (contactContent) =>
					{
						pellaNo.gtVariableTable.SetValue(projectName[obj] + "_eventfriend_" + index, contactContent.ContactData.UId);
						pellaNo.gtVariableTable.SetValue("help", contactContent.ContactData.UId);
						// The quest ID lookup runs inside this post-change callback, so it reads
						// CurrentActiveProject when the callback runs, not when it is registered.
						KwGameManager.Instance.InitPostSceneChangeAction(()=>
							{
								KwActionService.GetInstance().AddInviteFriendAction(projectName[obj], Application.loadedLevelName, contactContent.ContactData.UId, false, QuestDataManager.Instance.GetQuestIDByProject(gtProjectManager.Instance.CurrentActiveProject));
							});
						KwGameManager.GetInstance().InitPreSceneChangeAction(() =>
							{
								this.gameObject.SetActive(false);
								gtProjectManager.Instance.StartProject(projectName[obj], 0);
							});
						gtGameManager.StartSceneTransition(gtGameManager.currentLocation.SceneName,null, true);
					});
			});
	}
}
