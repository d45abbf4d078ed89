/*
 * Drives an event button that works in one of two modes, set by whichever initializer ran last. In
 * date mode it opens the invite UI and passes the chosen contact's relation data to its callback.
 * In party mode it pops up a time-selection panel whose entries pass an int index to its callback.
 * StartProject writes the event NPC variable only in date mode, queues the project start with
 * KwGameManager and then reloads the current scene.
 */
using pellaNo.Manager;
using System;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

public class EventButtonController : MonoBehaviour
{
	private string projectName;
	private Action<KwPlayerRelationDataModel> onClickDateButton;
	private Action<int> onClickPartyButton;
	private bool isDateButton = true;
	public GameObject selectTimeUI;

	public void InitializeDateButton(string projectName, Action<KwPlayerRelationDataModel> onClick = null)
	{
		isDateButton = true;
		this.projectName = projectName;
		onClickDateButton = onClick;
	}

	public void InitializerPartyButton(string projectName, Action<int> onClick = null)
	{
		isDateButton = false;
		this.projectName = projectName;
		onClickPartyButton = onClick;
	}

	public void StartProject(int index = 2)
	{
		if (isDateButton == true)
		{
			pellaNo.gtVariableTable.SetValue(projectName + "_eventnpc_0", index);
		}
		KwGameManager.GetInstance().InitPreSceneChangeAction(() =>
		{
			gtProjectManager.Instance.StartProject(projectName, index);
		});
		gtGameManager.StartSceneTransition(gtGameManager.currentLocation.SceneName,null, true);
	}

	public void OnClick(int index = 0)
	{
		if (isDateButton)
		{
			HudController.GetInstance().ShowInviteUI(isDateButton ? ContactMode.ContactModeInviteNPC : ContactMode.ContactModeInviteFriend, (contactContent) =>
			{
				onClickDateButton(contactContent.ContactData);
			});
		} else
		{
			// The scale is reset to zero first, so the 0.3 second tween grows the panel from
			// nothing even if it was left open.
			selectTimeUI.gameObject.transform.localScale = Vector3.zero;
			iTween.ScaleTo(selectTimeUI.gameObject, iTween.Hash("islocal", true, "scale", Vector3.one, "time", 0.3f));
		}
	}

	public void OnClickSelectTimeContent(int index)
	{
		// onClick defaults to null in InitializerPartyButton, so this needs a party callback to
		// have been supplied there.
		onClickPartyButton(index);
	}

	public void OnClickCloseButton()
	{
		iTween.ScaleTo(selectTimeUI.gameObject, iTween.Hash("islocal", true, "scale", Vector3.zero, "time", 0.3f));
	}

}
