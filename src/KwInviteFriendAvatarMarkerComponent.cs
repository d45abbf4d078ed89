/*
 * Places a friend's or an NPC's avatar at this marker when the scene starts, if the current
 * project has stored one for this marker's index. Start reads the user ID from the variable table,
 * takes a cached avatar object, and parents and aligns it through PositionAvatar. It then requests
 * the avatar data asynchronously. Only on success is the avatar loaded, flipped, given the
 * marker's sorting layer and order, and Poped set. Both failure callbacks show the same modal
 * error dialog.
 */
using UnityEngine;

using pellaNo;
using pellaNo.Objects;
using pellaNo.Rendering;
using pellaNo.Manager;
using pellaNo.Audio;

public class KwInviteFriendAvatarMarkerComponent : MonoBehaviour
{
	ChatNodeData nodeData;
	public KwRandomUserData RandomUserData
	{
		get;
		private set;
	}
	public float scaleRatio = 1.0f;
	public bool flipX = false;
	public int index = 0;

	bool poped = false;
	public bool Poped { get { return poped; } }

	GameObject avatarObject = null;

	void Start ()
	{
		gtProjectManager.ProjectInstance currentProject = gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject;
		if (currentProject == null)
		{
			return;
		}
		Marker myMarker = GetComponent<Marker>();
		// The event-friend key for this index is tried first. Zero means unset, so the NPC key is
		// the fallback, and if both are zero no avatar is placed.
		int friendUserId = gtVariableTable.GetValue(currentProject.ProjectDefinition.Name + "_eventfriend_" + index.ToString());
		if (friendUserId == 0)
		{
			friendUserId = gtVariableTable.GetValue(currentProject.ProjectDefinition.Name + "_eventnpc_" + index.ToString());
		}
		if (friendUserId != 0)
		{
			var avatarObject = KwGameManager.Instance.GetFriendAvatarCache();
			if (avatarObject == null)
			{
				return;
			}
			PositionAvatar(avatarObject);
			FlashScene flashScene = avatarObject.GetComponent<FlashScene>();
			AvatarService.GetInstance().GetAvatarDataById(friendUserId.ToString(), (avatardata) => {
				AvatarService.GetInstance().LoadAvatarData(flashScene, avatardata, false);
				avatarObject.GetComponent<FlashScene>().flipX = this.flipX;
				poped = true;
				
				if( myMarker != null )
				{
					flashScene.LayerSortingOrder = myMarker.sortOrder;
					flashScene.SetSortingLayer( myMarker.sortingLayer );
				}
			}, () => {
				HudController.GetInstance().ShowModalDialog (
					"通信エラー",
					"フレンドのアバター情報を取得するのに失敗しました",
					null,
					null,
					"はい"
				);
			}, (e) => {
				HudController.GetInstance().ShowModalDialog (
					"通信エラー",
					"フレンドのアバター情報を取得するのに失敗しました",
					null,
					null,
					"はい"
				);
			});
		}
	}

	private void PositionAvatar(GameObject avatarObject)
	{
		avatarObject.gameObject.SetActive (true);
		avatarObject.gameObject.GetComponent<PlayerAvatarController>().HideNameLabel();
		avatarObject.transform.SetParent (this.transform);
		// This local placement is only a starting point: the shift further down moves the avatar
		// again so the two markers line up.
		avatarObject.transform.localPosition = new Vector3 (
			0f, 
			-this.transform.position.y, 
			avatarObject.transform.position.z
		);

		avatarObject.transform.localScale = Vector3.one * scaleRatio;

		Marker myMarker = avatarObject.GetComponentInChildren<Marker>();
		// Moves the avatar so that its own child Marker lands exactly on this marker's world
		// position, whatever the scale or local offset set above.
		Vector3 diff = (transform.position - myMarker.transform.position);
		avatarObject.transform.position += diff;

		KwChatWindow chatWindow = avatarObject.GetComponentInChildren<KwChatWindow>();
		if (chatWindow!=null)
		{
			chatWindow.RefreshUI(null);
		}
	}
}
