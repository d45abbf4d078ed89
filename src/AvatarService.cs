using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using MiniJSON;
using pellaNo.Rendering;

/// <summary>
/// Avatar data: dresses a FlashScene from avatar data (slot name to item id, 0 for an empty slot),
/// reads it back, and loads and saves it on the server.
/// </summary>
public class AvatarService : ServiceBase
{
	protected static AvatarService sharedInstance;

	public AvatarService() : base()
	{
	}

	/// <summary>
	/// Calling this again keeps the existing instance. GetInstance returns null until it has run.
	/// </summary>
	public static new void Initialize()
	{
		if (sharedInstance == null)
		{
			sharedInstance = new AvatarService();
		}
	}

	public static AvatarService GetInstance()
	{
		return sharedInstance;
	}

	/// <summary>
	/// Dresses the scene. With onlyListedSlots the slots missing from avatarData keep what they
	/// wear; otherwise avatarData is the whole look and every missing slot is emptied. An item id
	/// the slot does not have empties it too. Keys that name no slot, such as "uid", are ignored.
	/// </summary>
	public void LoadAvatarData(FlashScene flashScene, Dictionary<string, object> avatarData, bool onlyListedSlots = false)
	{
		FlashSceneData sceneData = flashScene.GetSceneData();
		if (sceneData == null || avatarData == null)
		{
			return;
		}

		for (int i = 0; i < sceneData.slots.Count; i++)
		{
			SCustomizationSlot slot = sceneData.slots[i];
			int itemId = 0;
			if (avatarData.ContainsKey(slot.name))
			{
				itemId = Convert.ToInt32(avatarData[slot.name]);
			}
			else if (onlyListedSlots)
			{
				continue;
			}

			slot.ChangeCustomization(GetCustomizationIndex(slot, itemId), flashScene, slot.custColor);
			if (flashScene.selectedCustomizations != null && i < flashScene.selectedCustomizations.Length)
			{
				flashScene.selectedCustomizations[i] = slot.selectedCustomization;
			}
		}

		flashScene.UpdateLocalSprites();
		flashScene.UpdateMaterial();
		flashScene.isDirty = true;
	}

	/// <summary>
	/// The same with the avatar data as JSON text. Empty text is an avatar with every slot empty.
	/// </summary>
	public void LoadAvatarData(FlashScene flashScene, string avatarJson, bool onlyListedSlots = false)
	{
		Dictionary<string, object> avatarData = null;
		if (!string.IsNullOrEmpty(avatarJson))
		{
			avatarData = Json.Deserialize(avatarJson) as Dictionary<string, object>;
		}
		if (avatarData == null)
		{
			avatarData = new Dictionary<string, object>();
		}
		LoadAvatarData(flashScene, avatarData, onlyListedSlots);
	}

	/// <summary>
	/// What the scene wears, as JSON text of slot name to item id.
	/// </summary>
	public string GetAvatarDataString(FlashScene flashScene)
	{
		Dictionary<string, object> avatarData = new Dictionary<string, object>();
		FlashSceneData sceneData = flashScene.GetSceneData();
		if (sceneData != null)
		{
			foreach (SCustomizationSlot slot in sceneData.slots)
			{
				int index = slot.selectedCustomization - GetNoneCount(slot);
				int itemId = 0;
				if (index >= 0 && index < slot.customizations.Count)
				{
					itemId = slot.customizations[index].GetItemId();
				}
				avatarData[slot.name] = itemId;
			}
		}
		return Json.Serialize(avatarData);
	}

	/// <summary>
	/// Keeps what the scene wears as the player's avatar on this device (PlayerInfo.avatarJson),
	/// which dresses the player's avatar in every scene until the server's copy replaces it.
	/// </summary>
	public void SaveAvatarData(FlashScene flashScene)
	{
		KwGameManager.GetInstance().PlayerInfo.avatarJson = GetAvatarDataString(flashScene);
	}

	/// <summary>
	/// Forgets the avatar kept on this device, so the player's avatar starts with every slot empty.
	/// </summary>
	public void DebugClearAvatarData()
	{
		KwGameManager.GetInstance().PlayerInfo.avatarJson = string.Empty;
	}

	/// <summary>
	/// Completes a change for a load with onlyListedSlots. A change of clothes can hide or show the
	/// other clothes of the outfit (a onepiece covers tops and bottoms), so when changeData touches
	/// the clothes every other clothes slot of avatarData, the whole outfit after the change, is
	/// added to it.
	/// </summary>
	public void SetMinNeedAvatarData(Dictionary<string, object> changeData, Dictionary<string, object> avatarData)
	{
		AvatarWearManager wearManager = AvatarWearManager.Instance;
		bool touchesClothes = false;
		foreach (string category in changeData.Keys)
		{
			if (wearManager.CheckOnepieceRangeClothes(category))
			{
				touchesClothes = true;
				break;
			}
		}
		if (!touchesClothes)
		{
			return;
		}

		foreach (KeyValuePair<string, object> slot in avatarData)
		{
			if (!changeData.ContainsKey(slot.Key) && wearManager.CheckOnepieceRangeClothes(slot.Key))
			{
				changeData[slot.Key] = slot.Value;
			}
		}
	}

	/// <summary>
	/// GET avatar/wearing/&lt;uid&gt;: what the user wears.
	/// </summary>
	public void GetAvatarDataById(string uid, Action<Dictionary<string, object>> onSuccess, Action onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Get;
		request.Category = "avatar";
		request.Action = "wearing";
		request.Parameters.Add(uid);

		KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse obj) =>
		{
			if (onSuccess != null)
			{
				onSuccess(obj.Content as Dictionary<string, object>);
			}
		}, (KwServerResponse obj) =>
		{
			if (onError != null)
			{
				onError();
			}
		}, (Exception ex) =>
		{
			if (onException != null)
			{
				onException(ex);
			}
		}));
	}

	/// <summary>
	/// PUT avatar/wearing: saves what the player wears, one query pair of slot name to item id.
	/// isFirstTime marks the first avatar made at registration ("first" = "1"), whose items the
	/// server gives the player. The answer is what the player now wears.
	/// </summary>
	public void PutAvatarData(Dictionary<string, object> avatarData, Action<Dictionary<string, object>> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException, bool isFirstTime)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Put;
		request.Category = "avatar";
		request.Action = "wearing";
		foreach (KeyValuePair<string, object> slot in avatarData)
		{
			request.Query[slot.Key] = Convert.ToString(slot.Value);
		}
		if (isFirstTime)
		{
			request.Query["first"] = "1";
		}

		KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse obj) =>
		{
			if (onSuccess != null)
			{
				onSuccess(obj.Content as Dictionary<string, object>);
			}
		}, (KwServerResponse obj) =>
		{
			if (onError != null)
			{
				onError(obj);
			}
		}, (Exception ex) =>
		{
			if (onException != null)
			{
				onException(ex);
			}
		}));
	}

	/// <summary>
	/// GET avatar/closet?uid=&lt;uid&gt;: the avatar items the user owns, as "id", "quantity" and
	/// "giftable_quantity".
	/// </summary>
	public void GetOwnedAvatars(string uid, Action<List<OwnedAvatarModel>> onSuccess, Action onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Get;
		request.Category = "avatar";
		request.Action = "closet";
		request.Query["uid"] = uid;

		KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse obj) =>
		{
			List<OwnedAvatarModel> ownedAvatars = new List<OwnedAvatarModel>();
			if (obj.Content != null)
			{
				foreach (object entry in (IEnumerable)obj.Content)
				{
					Dictionary<string, object> item = (Dictionary<string, object>)entry;
					OwnedAvatarModel owned = new OwnedAvatarModel();
					owned.id = Convert.ToInt32(item["id"]);
					owned.quantity = Convert.ToInt32(item["quantity"]);
					owned.giftable_quantity = Convert.ToInt32(item["giftable_quantity"]);
					ownedAvatars.Add(owned);
				}
			}
			if (onSuccess != null)
			{
				onSuccess(ownedAvatars);
			}
		}, (KwServerResponse obj) =>
		{
			if (onError != null)
			{
				onError();
			}
		}, (Exception ex) =>
		{
			if (onException != null)
			{
				onException(ex);
			}
		}));
	}

	/// <summary>
	/// POST avatar/thumbnail: uploads the player's thumbnail (JPEG) as the "photo" file.
	/// </summary>
	public void SendPlayerThumbnail(byte[] thumbnail, Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException)
	{
		KwServerRequest request = new KwServerRequest();
		request.Clear();
		request.Method = HTTPMethods.Post;
		request.Category = "avatar";
		request.Action = "thumbnail";
		request._uploadFileData = thumbnail;

		KwGameManager.BeginCoroutine(request.SendRequest((KwServerResponse obj) =>
		{
			if (onSuccess != null)
			{
				onSuccess(obj);
			}
		}, (KwServerResponse obj) =>
		{
			if (onError != null)
			{
				onError(obj);
			}
		}, (Exception ex) =>
		{
			if (onException != null)
			{
				onException(ex);
			}
		}));
	}

	/// <summary>
	/// The selection index of an item in the slot: the empty choice ("None") comes first when the
	/// slot has one, then the customizations in order. An unknown item empties the slot.
	/// </summary>
	private static int GetCustomizationIndex(SCustomizationSlot slot, int itemId)
	{
		if (itemId != 0)
		{
			for (int i = 0; i < slot.customizations.Count; i++)
			{
				if (slot.customizations[i].GetItemId() == itemId)
				{
					return i + GetNoneCount(slot);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 1 when the slot's choices start with "None", 0 when they are the customizations only.
	/// </summary>
	private static int GetNoneCount(SCustomizationSlot slot)
	{
		string[] names = slot.GetCustomizationNames();
		if (names == null)
		{
			return 1;
		}
		return names.Length - slot.customizations.Count;
	}
}
