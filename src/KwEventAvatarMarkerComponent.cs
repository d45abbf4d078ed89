/*
 * Places a cached NPC avatar at this marker for the current project's event NPC slot chosen by
 * index. Initialize runs from Start. It reads the NPC id from a variable and takes a cached avatar
 * by the NPC's female flag. It then positions the avatar through PositionAvatar, loads its avatar
 * data, and copies the flip and the Marker sorting onto it. Poped reports whether an avatar was
 * placed.
 */
using pellaNo;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Rendering;
using UnityEngine;

public class KwEventAvatarMarkerComponent : MonoBehaviour
{
	private ChatNodeData nodeData;

	/// <summary>
	/// Copied onto the avatar's FlashScene.
	/// </summary>
	public bool flipX;

	public int index;

	private bool poped;

	private GameObject avatarObject;

	/// <summary>
	/// Uniform scale applied to the placed avatar.
	/// </summary>
	public float scaleRatio = 1f;

	public bool isDateMarker = true;

	public KwRandomUserData RandomUserData
	{
		get;
		private set;
	}

	public bool Poped
	{
		get
		{
			return this.poped;
		}
	}

	private void Start()
	{
		this.Initialize();
	}

	public void Initialize()
	{
		gtProjectManager.ProjectInstance currentActiveProject = gtStaticComponent<gtProjectManager>.Instance.CurrentActiveProject;
		if (currentActiveProject == null)
		{
			return;
		}
		Marker marker = base.GetComponent<Marker>();
		// The key is the project name, _eventnpc_ and the index; a project Cafe with index 2 reads
		// Cafe_eventnpc_2.
		int npcId = gtVariableTable.GetValue(currentActiveProject.ProjectDefinition.Name + "_eventnpc_" + this.index.ToString());
		// An npcId of 0 means no NPC is set for this spot, and nothing is placed.
		if (npcId != 0)
		{
			KwNPCData npcData = KwMasterData.GetNPCDataById(npcId);
			if (npcData == null)
			{
				return;
			}
			GameObject npcCache = KwGameManager.Instance.GetNPCCache(npcData.IsFemale);
			if (npcCache == null)
			{
				return;
			}
			this.PositionAvatar(npcCache);
			FlashScene flashScene = npcCache.GetComponent<FlashScene>();
			AvatarService.GetInstance().LoadAvatarData(flashScene, npcData.AvatarData, false);
			npcCache.GetComponent<FlashScene>().flipX = this.flipX;
			this.poped = true;
			if (marker != null)
			{
				// Marker sorting is copied so the avatar draws in the marker's slot.
				flashScene.LayerSortingOrder = marker.sortOrder;
				flashScene.SetSortingLayer(marker.sortingLayer);
			}
		}
	}

	private void PositionAvatar(GameObject avatarObject)
	{
		avatarObject.gameObject.SetActive(true);
		avatarObject.transform.SetParent(base.transform);
		// After parenting, local y becomes minus this object's world y, and the avatar's world z
		// is kept as its local z.
		avatarObject.transform.localPosition = new Vector3(0f, -base.transform.position.y, avatarObject.transform.position.z);
		avatarObject.transform.localScale = Vector3.one * this.scaleRatio;
		Marker innerMarker = avatarObject.GetComponentInChildren<Marker>();
		// Shifts the avatar so its inner marker lands on this transform: this at (5, 3, 0) and
		// inner marker at (5, 1, 0) move the avatar by (0, 2, 0).
		Vector3 offset = base.transform.position - innerMarker.transform.position;
		avatarObject.transform.position += offset;
		KwChatWindow chatWindow = avatarObject.GetComponentInChildren<KwChatWindow>();
		if (chatWindow != null)
		{
			// A null node makes the chat window drop any chat it shows, unless it is locked.
			chatWindow.RefreshUI(null);
		}
	}
}
