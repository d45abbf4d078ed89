using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// Spot in a project scene where a partner can be invited to the running project. While the
	/// spot's partner slot (slot number index) is empty, an invite button is placed on it; the
	/// contact picked fills the slot, the invite is queued as an action and the scene reloads so
	/// the partner appears.
	/// </summary>
	public class ProjectInviteMarker : MonoBehaviour
	{
		public GameObject inviteButton;
		public int index;

		private gtProjectManager.ProjectInstance instance;
		private GameObject buttonObject;

		public void Initialize()
		{
			instance = gtProjectManager.Instance.CurrentActiveProject;
			if (instance == null)
			{
				return;
			}

			string projectName = instance.ProjectDefinition.Name;
			if (gtVariableTable.GetValue(projectName + "_eventfriend_" + index) != 0 || gtVariableTable.GetValue(projectName + "_eventnpc_" + index) != 0)
			{
				return;
			}

			// One button per spot, however often the project is started here.
			if (buttonObject != null)
			{
				return;
			}

			buttonObject = Instantiate(inviteButton) as GameObject;
			buttonObject.transform.SetParent(transform);
			buttonObject.transform.localPosition = Vector3.zero;

			ProjectInviteButtonController buttonController = buttonObject.GetComponent<ProjectInviteButtonController>();
			buttonController.Initialize(OnSelectContact);
		}

		private void OnSelectContact(ContactsContentController content)
		{
			KwPlayerRelationDataModel contact = content.ContactData;
			string slot = contact.IsNPC ? "_eventnpc_" : "_eventfriend_";

			gtVariableTable.SetValue(instance.ProjectDefinition.Name + slot + index, contact.UId);
			KwActionService.GetInstance().AddInviteFriendAction(instance.ProjectDefinition.Name, Application.loadedLevelName, contact.UId, contact.IsNPC, QuestDataManager.Instance.GetQuestIDByProject(instance));
			gtGameManager.StartSceneTransition(Application.loadedLevelName, null, false);
		}
	}
}
