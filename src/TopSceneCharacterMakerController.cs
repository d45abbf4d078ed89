/*
 * Drives the character-creation screen. Initialize plugs data, button and tab callbacks into the
 * item category controller and its content list. GenerateContentItem fills lstItem for each tab
 * from master shop and avatar data, and button callbacks mark an item checked when
 * topCtrl.avatarData holds its id. Clicking an item or the random button rewrites that shared
 * dictionary and reloads the avatar. Starting the game saves the avatar locally, captures a
 * thumbnail and uploads it, then sends the avatar to the server (retrying through the error
 * dialog), grants the worn items, and leaves for the saved location or a debug scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using pellaNo;
using pellaNo.Rendering;
using MiniJSON;
using JsonFx;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine.UI;

public class TopSceneCharacterMakerController : MonoBehaviour
{
	/// <summary>
	/// Owns avatarData (category key to item id) and the avatar player; every check and change on
	/// this screen reads or writes that dictionary.
	/// </summary>
	public TopSceneController topCtrl;
	/// <summary>
	/// The inspector value is replaced in InitializeItemCategoryController by the category
	/// controller's own list, before any callback is set on it.
	/// </summary>
	public ItemCategoryContentListController contentListController;
	[SerializeField]
	private PlayerThumbnailCapture playerThumbnailCapture;
	[SerializeField]
	private ItemCategoryController itemCategoryController;
	public GameObject buttonPrefab;

	/// <summary>
	/// Taken in Initialize from the game manager's avatar object and used only to save avatar data
	/// when the game starts.
	/// </summary>
	private PlayerAvatarController playerAvatar;


	Dictionary<int, TopSceneCharacterMakerItemController> buttonDic;


	/// <summary>
	/// Backing list for the GetListData and GetListDataLength callbacks; a new list is assigned
	/// each time GenerateContentItem runs.
	/// </summary>
	List<ItemData> lstItem;

	public GameObject randomButton;
	public Transform playerScaleParent;


	/// <summary>
	/// Stays false until one second after the first content generation, so the initial tab build
	/// plays no selection sound.
	/// </summary>
	bool isInitedUI;
	void Awake()
	{
		isInitedUI = false;
		// Running from Awake has all callbacks registered before the category controller first
		// asks for content.
		Initialize();
	}


	public void Initialize()
	{
		// Needs the game manager's avatar object to carry a PlayerAvatarController; GetComponent
		// gives null otherwise.
		playerAvatar = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<PlayerAvatarController>();

		playerThumbnailCapture.SetAvatarTransform(playerScaleParent);


		buttonDic = new Dictionary<int, TopSceneCharacterMakerItemController>();
		// Must come before the SetButtonPrefab and callback calls below, because it rebinds
		// contentListController to the category controller's list.
		InitializeItemCategoryController();

		contentListController.SetButtonPrefab(buttonPrefab);
		contentListController.SetGetItemDataCallBack(GetListData);
		contentListController.SetGetItemDataLengthCallBack(GetListDataLength);
		contentListController.SetInitButtonCallback(InitButtonItem);

		itemCategoryController.SetBannerView(false, false);
		itemCategoryController.SetContentGridSpace(false);
		// The category controller is initialized before the content list, and the close and tab
		// callbacks are set only after both.
		itemCategoryController.Initialize();
		contentListController.Initialize();

		itemCategoryController.SetOnClickCloseButtonCallBack(OnClickClose);
		itemCategoryController.SetOnClickItemTypeTabCallBack(OnClickTab);

		// The over callback receives the captured image bytes and starts the upload chain; the
		// set-view callback shows or hides the random button.
		playerThumbnailCapture.SetCaptureOverCallback(CapturePlayerThumbnailOver);
		playerThumbnailCapture.SetCaptureSetViewCallback(CapturePlayerThumbnailSetView);
	}

	/// <summary>
	/// Also called again from the random-cloth flow, so the generate and update callbacks stay
	/// bound to the current content list.
	/// </summary>
	public void InitializeItemCategoryController()
	{
		contentListController = itemCategoryController.GetContentListController();
		contentListController.SetGenerateContentItemCallBack(GenerateContentItem);
		contentListController.SetUpdateContentItemCallBack(UpdateContentItem);
	}

	public void OnClickTab(string itemType)
	{
		itemCategoryController.ChangeItemType(itemType);
	}

	/// <summary>
	/// itemObj is the clicked item button itself, as bound with SetItemBtnCallBack in
	/// InitButtonItem.
	/// </summary>
	public void OnClickItemButton(object itemObj)
	{
		// 音を出す
		KwAudioManager.GetInstance().PlayAudioByName("selection");

		TopSceneCharacterMakerItemController controller = (TopSceneCharacterMakerItemController)itemObj;

		ItemData itemData = (ItemData)controller.GetItemObj();


		// A locked item only shows the dialog; avatarData, button checks and the avatar stay as
		// they were.
		if (!itemData.isCMUnlock)
		{
			HudController.GetInstance().ShowModalDialog(
				"キャラクターメイク",
				"物語を進めると選べるようになるよ！",
				null,
				null,
				"はい");
			return;
		}

		//更新原UI按钮
		ItemCategoryContentButton button;
		// Each entry maps an avatarData key to the id it changes to after this pick; the loop
		// handles however many entries come back.
		Dictionary<string, object> dicChange = AvatarWearManager.Instance.GetChangeAvatar(itemData.Category, itemData.id, topCtrl.avatarData, true, false);
		int oldId = 0, newId = 0;
		foreach (KeyValuePair<string, object> kv in dicChange)
		{
			// The indexer throws KeyNotFoundException when a changed key is missing from
			// avatarData. Example: avatarData["hair"] = 12 and picking 15 gives {"hair":15}, so
			// button 12 is unchecked and button 15 is checked.
			oldId = Convert.ToInt32(topCtrl.avatarData[kv.Key]);
			newId = Convert.ToInt32(kv.Value);
			// GetButton can return null for an id with no button in the current list, and that
			// button is then skipped.
			button = contentListController.GetButton(oldId);
			if (button != null)
			{
				button.UpdateChecked(false);
			}
			button = contentListController.GetButton(newId);
			if (button != null)
			{
				button.UpdateChecked(true);
			}
			// Written after the button updates because oldId is read from the value this line
			// replaces.
			topCtrl.avatarData[kv.Key] = newId;
		}
		itemCategoryController.UpdateItemExplain(itemData.Name);


		AvatarService.GetInstance().SetMinNeedAvatarData(dicChange, topCtrl.avatarData);
		// Only the changed entries are loaded onto the player, after SetMinNeedAvatarData has been
		// given them with the full dictionary.
		AvatarService.GetInstance().LoadAvatarData(topCtrl.player, dicChange, true);
	}

	/// <summary>
	/// Logs the pairs as "key:value," text. For example, {"hair":15} logs "hair:15,".
	/// </summary>
	void MyDictionaryToJson(Dictionary<string, object> dict)
	{
		string result = string.Empty;
		foreach (string key in dict.Keys)
		{
			result += key + ":" + dict[key] + ",";
		}
		Debug.Log(result);
	}

	public void OnClickClose()
	{
	}


	void GenerateContentItem(ItemCategoryContentListController contentList, string itemType, string categoryTabType)
	{
		// Guard against re-entry while a list is being built; InitListData clears the flag.
		if (itemCategoryController.GetCategoryIsUpdating())
		{
			return;
		}
		itemCategoryController.SetCategoryIsUpdating(true);

		if (isInitedUI)
			KwAudioManager.GetInstance().PlayAudioByName("selection");
		else
		{
			StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(1f, delegate
				{
					isInitedUI = true;
				}));
		}

		// Every call rebuilds lstItem from scratch for the given item type and tab.
		buttonDic.Clear();
		lstItem = new List<ItemData>();
		List<KwShopItemData> categoryItems;
		var tabTypeList = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categoryTabType);
		if (tabTypeList != null)
		{
			Dictionary<int, KwShopItemData> shopItems = KwMasterData.GetLstShopData(itemType);

			KwShopItemData shopItem;
			KwItemData itemInfo;
			int newCount = 0;
			Dictionary<string, List<KwShopItemData>> dicCategoryShopItem = new Dictionary<string, List<KwShopItemData>>();
			// Groups shop items by category; the break puts each item under only the first tab
			// category it matches.
			foreach (KeyValuePair<int, KwShopItemData> entry in shopItems)
			{
				foreach (string category in tabTypeList)
				{
					shopItem = entry.Value;
					// Looked up for every shop item and category pair; itemInfo.Category is read
					// without a null check.
					itemInfo = KwMasterData.GetItemDataById(itemType, shopItem.ItemId);
					if (shopItem.Type == itemType && itemInfo.Category == category)
					{
						if (!dicCategoryShopItem.ContainsKey(category))
						{
							categoryItems = new List<KwShopItemData>();
							dicCategoryShopItem.Add(category, categoryItems);
						}
						else
						{
							categoryItems = dicCategoryShopItem[category];
						}
						categoryItems.Add(shopItem);

						break;
					}
				}
			}

			// Walking the tab list keeps the output ordered by tab category first and by shop
			// Order inside each category.
			foreach (string category in tabTypeList)
			{
				if (!dicCategoryShopItem.ContainsKey(category))
				{
					continue;
				}
				categoryItems = dicCategoryShopItem[category];
				// Ascending by Order: orders 3, 1, 2 become 1, 2, 3.
				categoryItems.Sort(delegate (KwShopItemData a, KwShopItemData b) { return a.Order - b.Order; });

				foreach (KwShopItemData shopData in categoryItems)
				{
					KwAvatarData avatarData = KwMasterData.GetAvatarDataById(shopData.ItemId);
					// Shop entries with no avatar master data are left out of the list.
					if (avatarData != null)
					{
						ItemData item = new ItemData(
										shopData.ItemId,
										avatarData.Name,
										itemType,
										avatarData.Category,
										shopData.CMUnLock,
										shopData.Level);
						newCount++;
						lstItem.Add(item);
					}
				}

				// On the face tab, empty ItemData entries pad the list after each category by the
				// count the list controller asks for, to align the grid.
				if (categoryTabType == "face")
				{
					int extra = contentListController.GetListAlignmentExtraAdd(lstItem.Count);
					for (int i = 0; i < extra; i++)
					{
						lstItem.Add(new ItemData());
					}
				}
			}
		}

		// When the tab list is null, lstItem stays empty but is still handed on, so the updating
		// flag is released.
		InitListData(lstItem);
	}

	void InitListData(List<ItemData> lstItem)
	{
		// SetListData reads its entries through the GetListData and GetListDataLength callbacks,
		// which see the lstItem just built.
		contentListController.SetListData();
		itemCategoryController.SetCategoryIsUpdating(false);
	}

	int GetListDataLength()
	{
		return lstItem.Count;
	}
	object GetListData(int index)
	{
		return lstItem[index];
	}
	/// <summary>
	/// Called for each button the list builds. Null data and ID 0 get no click callback and no
	/// check state.
	/// </summary>
	void InitButtonItem(ItemCategoryContentButton button)
	{
		TopSceneCharacterMakerItemController itemButton = button as TopSceneCharacterMakerItemController;

		ItemData data = itemButton.GetGoods();

		if (data == null)
		{
			return;
		}

		if (data.ID == 0)
		{
			return;
		}

		itemButton.SetItemBtnCallBack(OnClickItemButton);

		if (topCtrl.avatarData.ContainsKey(data.Category))
		{
			// Compares string forms because avatarData values are objects of whatever numeric type
			// they were stored as; a long 15 and an int 15 both become "15".
			if (topCtrl.avatarData[data.Category].ToString() != data.ID.ToString())
			{
				button.UpdateChecked(false);
			}
			else
			{
				button.UpdateChecked(true);
			}
		}
	}
	/// <summary>
	/// Walks every transform under the list, refreshes each item button and resets its check
	/// against avatarData.
	/// </summary>
	public void UpdateContentItem(ItemCategoryContentListController contentList)
	{
		Transform[] childrenObjects = contentList.GetComponentsInChildren<Transform>();
		TopSceneCharacterMakerItemController itemController;
		ItemData data;
		foreach (Transform child in childrenObjects)
		{
			if (this.transform == child)
			{
				continue;
			}

			itemController = child.gameObject.GetComponent<TopSceneCharacterMakerItemController>();
			if (itemController != null)
			{
				itemController.UpdateUI();
				data = itemController.GetGoods();

				// Like InitButtonItem, entries with no data, no category, or a category missing
				// from avatarData are skipped.
				if (data == null || data.Category == null || !topCtrl.avatarData.ContainsKey(data.Category))
				{
					continue;
				}
				if (topCtrl.avatarData[data.Category].ToString() != data.ID.ToString())
				{
					itemController.UpdateChecked(false);
				}
				else
				{
					itemController.UpdateChecked(true);
				}
			}
		}
	}
	/// <summary>
	/// Returns slot name to DisplayedCustomization for each player slot named in the tab's type
	/// list, or null when the tab is unknown. A repeated slot name would make Add throw.
	/// </summary>
	public Dictionary<string, int> GetDisplayedCustomizeIndexDic(string itemType, string categorytabType)
	{
		ItemCategoryTabTypeList tabType = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categorytabType);

		if (tabType == null)
		{
			return null;
		}

		Dictionary<string, int> dicCustomize = new Dictionary<string, int>();
		foreach (var slot in topCtrl.player.GetSceneData().slots)
		{
			if (tabType.Contains(slot.name))
			{
				dicCustomize.Add(slot.name, slot.DisplayedCustomization);
			}
		}

		return dicCustomize;
	}

	/// <summary>
	/// Debounce for the random button: set on click and cleared about 0.8 s later (0.3 s delay plus
	/// 0.5 s after the new avatar is applied).
	/// </summary>
	bool waitClick;
	public void OnClickButtonRandomCloth()
	{
		if (waitClick)
		{
			return;
		}
		// The loading overlay stays up until the inner timer clears waitClick.
		HudController.GetInstance().LoadingObj.SetActive(true);
		waitClick = true;
		KwAudioManager.GetInstance().PlayAudioByName("selection");

		StartCoroutine(
				HudController.GetInstance().WaitForSomeSeconds(0.3f,
								   () => {
									   // Replaces the whole dictionary and loads it in full, then
									   // re-initializes both controllers so the check marks follow
									   // the new avatar.
									   topCtrl.avatarData = topCtrl.GetRandomAvatar();
									   AvatarService.GetInstance().LoadAvatarData(topCtrl.player, topCtrl.avatarData, false);

									   InitializeItemCategoryController();
									   itemCategoryController.Initialize();
									   contentListController.Initialize();
									   StartCoroutine(
										   HudController.GetInstance().WaitForSomeSeconds(0.5f, () =>
											   {
												   waitClick = false;
												   HudController.GetInstance().LoadingObj.SetActive(false);
											   }))
									   ;
								   }));
	}




	public void OnClickButtonStartGame()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		// The avatar is saved locally before the capture starts; the capture's over callback
		// continues to the server save.
		playerAvatar.SaveAvatarData();

		playerThumbnailCapture.ToTakePictute(KwGameManager.Instance.PlayerInfo.UId.ToString());
	}

	/// <summary>
	/// Success, error and exception all go on to ToSaveAvartarDataInServer, so a failed thumbnail
	/// upload does not block registration.
	/// </summary>
	void CapturePlayerThumbnailOver(byte[] data)
	{
		HudController.GetInstance().LoadingObj.SetActive(true);
		AvatarService.GetInstance().SendPlayerThumbnail(data,
			(result) =>
			{
				HudController.GetInstance().LoadingObj.SetActive(false);
				gtLogger.Log("SendPlayerThumbnail result:" + result);

				ToSaveAvartarDataInServer();
			},
			(err) =>
			{
				HudController.GetInstance().LoadingObj.SetActive(false);
				gtLogger.Log("PlayerThumbnail", "PlayerThumbnail error");

				ToSaveAvartarDataInServer();
			},
			(err) =>
			{
				gtLogger.Log("PlayerThumbnail", "PlayerThumbnail Exception");

				ToSaveAvartarDataInServer();
			});

	}

	void CapturePlayerThumbnailSetView(bool isPreSet)
	{
		if (isPreSet)
		{
			// While isPreSet is true the random button is hidden.
			randomButton.SetActive(false);
		}
		else
		{
			randomButton.SetActive(true);
		}
	}

	void ToSaveAvartarDataInServer()
	{
		// The shield is turned on here and is not turned off in this class; the save's loading
		// overlay shows on top.
		topCtrl.shield.SetActive(true);
		SaveAvartarDataInServer(delegate ()
		{
			// Setting this key to 0 records that registration finished, and only after the server
			// accepted the avatar.
			PlayerPrefs.SetInt("IsNotRegister", 0);
			PlayerPrefs.Save();

			if (gtVariableTable.GetValue("show_main_ui") != 0)
			{
				HudController.GetInstance().ShowAllHud(true);
			}

			// A non-empty debug scene name sets debug_1 and goes to that scene; otherwise the last
			// saved location loads.
			if (string.IsNullOrEmpty(KwGameManager.GetInstance().debugSceneNameCache))
			{
				gtGameManager.instance.LoadLastSaveLocation();
			}
			else
			{
				gtVariableTable.SetValue("debug_1", 1);
				gtGameManager.StartSceneTransition(KwGameManager.GetInstance().debugSceneNameCache, null, true);
			}
		});
	}
	/// <summary>
	/// On error or exception the error dialog shows, and its OK tries again. onFinish runs only
	/// after a success.
	/// </summary>
	void SaveAvartarDataInServer(Action onFinish)
	{
		HudController.GetInstance().LoadingObj.SetActive(true);

		// avatarCustomizeData on success is the server's key-to-id dictionary. The last argument
		// passes true to PutAvatarData.
		AvatarService.GetInstance().PutAvatarData(
			topCtrl.avatarData,
			(avatarCustomizeData) =>
			{
				HudController.GetInstance().LoadingObj.SetActive(false);
				gtLogger.Log("Customize", "PutAvatarData success");

				AvatarItemManager avatarItemMgr = PlayerItemManager.GetAvatarItemMgr();
				// Every returned id except the body and bc keys is granted once in the avatar item
				// manager.
				foreach (var kv in avatarCustomizeData)
				{
					if (kv.Key == "body")
					{/*体型*/
						continue;
					}
					if (kv.Key == "bc")
					{/*肤色*/
						continue;
					}
					int id = Convert.ToInt32(kv.Value);
					avatarItemMgr.SetItemCount(id, 1);
				}

				// uid is removed before the dictionary is serialized and scanned for quest
				// progress.
				if (avatarCustomizeData.ContainsKey("uid"))
				{
					avatarCustomizeData.Remove("uid");
				}

				// Grants the seven body-type items along with the worn ones.
				SetDefaultAvatar();

				KwGameManager.GetInstance().PlayerInfo.avatarJson = JsonWriter.Serialize(avatarCustomizeData);


				// Each non-zero id reports equip_item progress under "category_id"; for example,
				// category hair and id 15 give the hash of "hair_15".
				foreach (var avatarId in avatarCustomizeData.Values)
				{
					int avatarIdNew = int.Parse(avatarId.ToString ());
					if (avatarIdNew == 0) {
						continue;
					}
					var avatarMaster = KwMasterData.GetAvatarDataById(avatarIdNew);
					QuestDataManager.Instance.GoalProgressCheck(
						gtHelpers.Hash("equip_item"),
						gtHelpers.Hash(avatarMaster.Category + "_" + avatarMaster.Id),
						0, 0
					);
				}

				onFinish();
			},
			(err) =>
			{
				HudController.GetInstance().LoadingObj.SetActive(false);
				gtLogger.Log("TopScene", "PutAvatarData error");
				HudController.GetInstance().ShowErrorMsgDialog(err, (dialogData) => SaveAvartarDataInServer(onFinish));
			},
			(err) =>
			{
				HudController.GetInstance().LoadingObj.SetActive(false);
				gtLogger.Log("TopScene", "PutAvatarData Exception");
				HudController.GetInstance().ShowExceptionMsgDialog(err, (dialogData) => SaveAvartarDataInServer(onFinish));
			},
			true);
	}

	/// <summary>
	/// SetParent keeps world scale by default, so the local scale is set back to one to take the
	/// parent's scale.
	/// </summary>
	GameObject CreateObject(GameObject prefab, GameObject parent)
	{
		GameObject returnValue = Instantiate(prefab);
		returnValue.transform.SetParent(parent.transform);
		returnValue.transform.localScale = Vector3.one;
		return returnValue;
	}

	/// <summary>
	/// Grants item ids 1 to 7 inclusive, one of each.
	/// </summary>
	void SetDefaultAvatar()
	{
		AvatarItemManager avatarItemMgr = PlayerItemManager.GetAvatarItemMgr();

		// 体型
		for (int i = 1; i <= 7; i++)
		{
			avatarItemMgr.SetItemCount(i, 1);
		}
	}

	void OnDestroy()
	{

	}
}
