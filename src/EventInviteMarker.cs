/*
 * Puts an invite button under this marker when a project is active, its name lacks "help", and the
 * slot variable "<project>_eventfriend_<index>" is still 0. Picking a friend stores that friend's
 * UId in the slot, records an invite-friend action and reloads the loaded level; once the slot
 * holds a non-zero UId, Initialize skips it.
 */
using pellaNo.Manager;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

public class EventInviteMarker : MonoBehaviour
{
	public GameObject inviteButton;
	public int index;

	private gtProjectManager.ProjectInstance instance;

	void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		instance = gtProjectManager.Instance.CurrentActiveProject;
		if(instance == null)
		{
			Debug.LogWarning("Project instance is null");
		}

		// The null test comes first, so ProjectDefinition is never read from a null instance.
		if(instance == null || gtVariableTable.GetValue(instance.ProjectDefinition.Name + "_eventfriend_" + index) != 0)
		{
			return;
		}

		if(instance.ProjectDefinition.Name.Contains("help"))
		{
			return;
		}

		var b = GameObject.Instantiate(inviteButton) as GameObject;
		b.transform.parent = this.transform;
		b.transform.localPosition = Vector3.zero;

		var projectInviteButtonController = b.GetComponent<ProjectInviteButtonController>();
		projectInviteButtonController.Initialize((ContactsContentController content)=>
		{
			OnSelectFriend(content);
		});
	}

	private void OnSelectFriend(ContactsContentController content)
	{
		gtVariableTable.SetValue(instance.ProjectDefinition.Name + "_eventfriend_" + index, content.ContactData.UId);
		KwActionService.GetInstance().AddInviteFriendAction(instance.ProjectDefinition.Name, Application.loadedLevelName, content.ContactData.UId, false, QuestDataManager.Instance.GetQuestIDByProject(instance));
		gtGameManager.StartSceneTransition(Application.loadedLevelName, null, false);
	}
}
