using pellaNo;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Rendering;
using UnityEngine;

/// <summary>
/// Puts a cached NPC avatar at this spot when the project variable
/// "&lt;project&gt;_eventnpc_&lt;index&gt;" holds a non-zero NPC id.
/// </summary>
public class KwEventAvatarMarkerComponent : MonoBehaviour
{
	private ChatNodeData nodeData;

	public bool flipX;

	public int index;

	private bool poped;

	private GameObject avatarObject;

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
		Marker component = base.GetComponent<Marker>();
		int value = gtVariableTable.GetValue(currentActiveProject.ProjectDefinition.Name + "_eventnpc_" + this.index.ToString());
		// A value of 0 means no NPC is set for this spot, and nothing is placed.
		if (value != 0)
		{
			KwNPCData npcDataById = KwMasterData.GetNPCDataById(value);
			if (npcDataById == null)
			{
				return;
			}
			GameObject npcCache = KwGameManager.Instance.GetNPCCache(npcDataById.IsFemale);
			if (npcCache == null)
			{
				return;
			}
			this.PositionAvatar(npcCache);
			FlashScene component2 = npcCache.GetComponent<FlashScene>();
			AvatarService.GetInstance().LoadAvatarData(component2, npcDataById.AvatarData, false);
			npcCache.GetComponent<FlashScene>().flipX = this.flipX;
			// Poped is set only after the avatar has been positioned and loaded.
			this.poped = true;
			if (component != null)
			{
				component2.LayerSortingOrder = component.sortOrder;
				component2.SetSortingLayer(component.sortingLayer);
			}
		}
	}

	private void PositionAvatar(GameObject avatarObject)
	{
		avatarObject.gameObject.SetActive(true);
		avatarObject.transform.SetParent(base.transform);
		// The local y of -world y puts the avatar's origin at world height 0 under this marker.
		avatarObject.transform.localPosition = new Vector3(0f, -base.transform.position.y, avatarObject.transform.position.z);
		avatarObject.transform.localScale = Vector3.one * this.scaleRatio;
		Marker componentInChildren = avatarObject.GetComponentInChildren<Marker>();
		// Then moves the whole avatar so that its inner Marker lands exactly on this object.
		Vector3 b = base.transform.position - componentInChildren.transform.position;
		avatarObject.transform.position += b;
		KwChatWindow componentInChildren2 = avatarObject.GetComponentInChildren<KwChatWindow>();
		if (componentInChildren2 != null)
		{
			// A null node clears any bubble left in the reused cached avatar.
			componentInChildren2.RefreshUI(null);
		}
	}
}
