using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;

/// <summary>
/// One placement slot of the room: the edit-mode icon above it (an InteriorIconController child)
/// and the InteriorMarker objects that draw what is placed there. Wall and floor slots always
/// hold something; the item slots may be empty.
/// </summary>
public class InteriorSelectorMarker : MonoBehaviour
{
	/// <summary>
	/// Interior category of the slot ("wall", "floor", "flooritem1", ...). When left empty it is
	/// read from the object name: "_icon_flooritem1_2" gives "flooritem1", "room_floor" gives
	/// "floor".
	/// </summary>
	[SerializeField]
	private string category;

	/// <summary>
	/// Markers drawing this slot. When left empty, the InteriorMarker children are used, or else
	/// the room's markers whose save key matches this slot.
	/// </summary>
	[SerializeField]
	private InteriorMarker[] targets;

	private KwInteriorData currentData;
	private InteriorIconController icon;

	public string Category
	{
		get
		{
			if (string.IsNullOrEmpty(category))
			{
				category = GetCategoryFromName(gameObject.name);
			}
			return category;
		}
	}

	/// <summary>
	/// What is placed here, or null for an empty slot.
	/// </summary>
	public KwInteriorData CurrentData
	{
		get { return currentData; }
	}

	/// <summary>
	/// Whether the slot may be left empty: every slot but wall and floor.
	/// </summary>
	public bool Nullable
	{
		get { return Category != InteriorCategory.Wall && Category != InteriorCategory.Floor; }
	}

	public InteriorMarker[] Targets
	{
		get
		{
			if (targets == null || targets.Length == 0)
			{
				targets = FindTargets();
			}
			return targets;
		}
	}

	private void Awake()
	{
		icon = GetComponentInChildren<InteriorIconController>();
	}

	/// <summary>
	/// Prepares the icon and the markers for editing the player's own room.
	/// </summary>
	public void Initialize()
	{
		icon.Initialize(Category);
		foreach (InteriorMarker target in Targets)
		{
			target.Initialize(Category);
		}
	}

	/// <summary>
	/// Places data here; data with id 0 empties the slot. The interior's drawing is read from the
	/// downloaded assets (Interior/&lt;id&gt;.bl2d).
	/// </summary>
	public void SetInterior(KwInteriorData data)
	{
		if (data == null || data.Id == 0)
		{
			currentData = null;
			foreach (InteriorMarker target in Targets)
			{
				target.InteriorData = null;
				target.bl2d = null;
				target.ReplaceInterior(true);
			}
			return;
		}

		currentData = data;
		foreach (InteriorMarker target in Targets)
		{
			InteriorMarker marker = target;
			marker.InteriorData = data;
			gtFileManager.LoadExternalBl2DText("Interior", data.Id + ".bl2d", (bytes) => {
				marker.bl2d = bytes;
				marker.ReplaceInterior(true);
			}, () => {
				gtLogger.LogWarning("Room", "No drawing for interior " + data.Id);
			});
		}
	}

	/// <summary>
	/// Shows the edit-mode icon.
	/// </summary>
	public void Show()
	{
		icon.gameObject.SetActive(true);
		iTween.ScaleTo(icon.gameObject, iTween.Hash("islocal", true, "scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
	}

	/// <summary>
	/// Shrinks the edit-mode icon away over duration seconds.
	/// </summary>
	public void Hide(float duration = 0.3f)
	{
		if (!icon.gameObject.activeSelf)
		{
			return;
		}
		iTween.ScaleTo(icon.gameObject, iTween.Hash("islocal", true, "scale", Vector3.zero, "time", duration, "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteHide"));
	}

	private void OnCompleteHide()
	{
		icon.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the edit panel for this slot when the tap hit its visible icon.
	/// </summary>
	public void CheckHit(MyRoomHudController hudController)
	{
		if (!icon.gameObject.activeInHierarchy)
		{
			return;
		}
		icon.CheckHit(hudController);
	}

	private static string GetCategoryFromName(string objectName)
	{
		if (objectName.StartsWith("_icon_"))
		{
			return objectName.Substring("_icon_".Length).Split('_')[0];
		}
		string[] blocks = objectName.Split('_');
		return blocks[blocks.Length - 1];
	}

	private InteriorMarker[] FindTargets()
	{
		InteriorMarker[] children = GetComponentsInChildren<InteriorMarker>();
		if (children.Length > 0 || transform.parent == null)
		{
			return children;
		}

		// Slot key as the room save uses it: "flooritem1_2" for "_icon_flooritem1_2", or the
		// category alone for wall and floor.
		string key = gameObject.name.StartsWith("_icon_") ? gameObject.name.Substring("_icon_".Length) : Category;
		List<InteriorMarker> found = new List<InteriorMarker>();
		foreach (InteriorMarker marker in transform.parent.GetComponentsInChildren<InteriorMarker>())
		{
			if (GetMarkerKey(marker.gameObject.name) == key)
			{
				found.Add(marker);
			}
		}
		return found.ToArray();
	}

	/// <summary>
	/// Save key of a marker named "&lt;room&gt;_&lt;kind&gt;_..._&lt;n&gt;", built the way
	/// RoomInitializer saves the room.
	/// </summary>
	private static string GetMarkerKey(string markerName)
	{
		string[] blocks = markerName.Split('_');
		if (blocks.Length < 2)
		{
			return string.Empty;
		}
		switch (blocks[1])
		{
		case "wall":
		case "floor":
			return blocks[1];
		case "rightwallitem":
			return InteriorCategory.WallItemR;
		case "leftwallitem":
			return InteriorCategory.WallItemL;
		default:
			return blocks[1] + "_" + blocks[blocks.Length - 1];
		}
	}
}
