/*
 * Starts a help mini-game project when the room's friend, RoomInitializer.friendID, is a mutual
 * friend of the player. The marker hides itself at Start and requests mutual user IDs with a
 * callback. On a match it hides the HUD and, if no project is active, calls OnClick. OnClick
 * starts the project only when no instance named projectID is running and "help" is 0, and it
 * writes the friend ID to "help" first.
 */
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.UI;

public class HelpMarker : MonoBehaviour
{
	[SerializeField]
	private RoomInitializer roomInitializer;
	public string projectID;
	
	void Start()
	{
		gameObject.SetActive(false);
		
		KwSystemManager.Instance.GetAllMutualUserID(KwGameManager.Instance.PlayerInfo.UId,
		(mutualUsers)=>{
			bool isMutualFriend = false;
			foreach (var mutualUser in mutualUsers) {
				if (mutualUser.UId == RoomInitializer.friendID){
					isMutualFriend = true;
					break;
				}
			}
			if(isMutualFriend)
			{
				HudController.GetInstance().HideCurrentShownHud();
				if(gtProjectManager.Instance.CurrentActiveProject == null)
				{
					OnClick();
				}
			}
		}, null, null);
		
	}

	public void OnClick()
	{
		var isProjectRunning = false;
		foreach (var item in gtProjectManager.Instance.ProjectInstances)
		{
			if(item.ProjectDefinition.Name == projectID)
			{
				isProjectRunning = true;
				break;
			}
		}				
		if(!isProjectRunning && gtVariableTable.GetValue("help") == 0)
		{
			StartHelpMiniGame();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	private void StartHelpMiniGame()
	{
		gtVariableTable.SetValue("help", RoomInitializer.friendID);
		gtProjectManager.Instance.StartProject(projectID, RoomInitializer.friendID);
		HudController.GetInstance().GenerateProjectStartScreen();
		KwGameManager.Instance.reservedShowMiniGameStartEffect = false;
		gameObject.SetActive(false);
	}
}
