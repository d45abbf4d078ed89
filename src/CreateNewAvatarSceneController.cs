/*
 * On Start, calls AvatarService's DebugClearAvatarData and then initializes the customize screen.
 * On Done, saves the player avatar and then starts a transition to the "k_so_chic_intro" scene.
 */
using UnityEngine;
using pellaNo.Rendering;
using pellaNo.GameSystems;

/// <summary>
/// Create new avatar scene controller.
/// </summary>
public class CreateNewAvatarSceneController : MonoBehaviour
{
	[SerializeField]
	private CustomizeScreenController customizeScreenController;

	private void Start()
	{
		AvatarService.GetInstance().DebugClearAvatarData();
		this.customizeScreenController.Initialize();
	}

	public void OnClickDone()
	{
		this.customizeScreenController.PlayerAvatar.SaveAvatarData();
		pellaNo.Manager.gtGameManager.StartSceneTransition("k_so_chic_intro", null, true);
	}
}
