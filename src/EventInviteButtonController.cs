/*
 * Handles an invite choice. It queues storing the uid under the current scene's "_eventnpc_0"
 * variable, records an invite-friend action tagged with the active project's quest ID, then
 * reloads the current scene.
 */
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;

public class EventInviteButtonController : MonoBehaviour
{
	public void OnClickEvent(int uid, bool isNPC)
	{	
		KwGameManager.GetInstance().InitPreSceneChangeAction(() =>
		{
			AddUser(uid);
		});
		var questName = string.Empty;
		questName = QuestDataManager.Instance.GetQuestIDByProject(gtProjectManager.Instance.CurrentActiveProject);
		KwActionService.GetInstance().AddInviteFriendAction(gtProjectManager.Instance.CurrentActiveProject.ProjectDefinition.Name, gtGameManager.currentLocation.SceneName, uid, isNPC, questName);
		gtGameManager.StartSceneTransition(gtGameManager.currentLocation.SceneName, null, true);
	}

	private void AddUser(int index)
	{
		gtVariableTable.SetValue(gtGameManager.currentLocation.SceneName + "_eventnpc_0", index);
	}
}
