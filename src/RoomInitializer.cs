/*
 * Loads a room layout, either the player's own room or a friend's, and applies its interior IDs to
 * the selector markers under this object, then serializes the markers back when saving. Static
 * caches hold the owned interiors and the layout JSON of room 1, filled by GetOwnedInteriorData
 * and GetPlayerRoomData. Start reads roomData[1] unless friendRoomJson was set beforehand, so one
 * of the two must be in place before the scene starts. friendRoomJson is used once and cleared, so
 * the next Start falls back to the player's room. SaveMyRoomData and ResetRoom both refresh the
 * owned data before they touch the cache or the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using pellaNo.Manager;
using pellaNo.UI;
using pellaNo.Objects;
using pellaNo.Sound;
using MiniJSON;
using pellaNo;

using KWorld.Account;

public class RoomInitializer : MonoBehaviour {
	//imageとインテリアのキーは一緒
	//Hashにして現在のデータをIDで保存する
	//Key=roomID
	//Value=jsonString
	public static string friendRoomJson = string.Empty;
	/// <summary>
	/// Set to 0 when the player's own room is shown; in a friend's room it is the user ID passed to
	/// GetUserInfo and GetAvatarDataById.
	/// </summary>
	public static int friendID = 0;

	/// <summary>
	/// Only key 1 is ever written in this class.
	/// </summary>
	public static Dictionary<int, string> roomData = new Dictionary<int, string>();
	public static Dictionary<int, OwndInteriorData> ownedInteriorData = new Dictionary<int, OwndInteriorData>();

	private Dictionary<string, InteriorMarker> markerDict;
	private Dictionary<string, InteriorSelectorMarker> selectorDict;
	private InteriorEditUIController editUI;
	private string savedRoomJson = string.Empty;

	//HUDを取得することで複数配置できるものか判定する
	private Dictionary<int, OwndInteriorData> tempInteriorData;
	/// <summary>
	/// Keys whose ID InitializeInterior applies to every selector with a matching name suffix
	/// rather than to one named selector.
	/// </summary>
	private List<string> multiTypeInterior = new List<string>(){ "floor", "wall" };

	public static void GetOwnedInteriorData (Action onComplete, Action onError) {
		RoomService.GetInstance().GetOwnedInteriorData((obj) => {
			// The cache is cleared only once the service answers, so on failure the previous
			// contents stay.
			ownedInteriorData.Clear();
			foreach (OwndInteriorData interiorData in obj) {
				ownedInteriorData.Add(interiorData.id, interiorData);
			}

			if (onComplete != null) onComplete();
		}, () => {
			HudController.GetInstance().ShowModalDialog("Error", "所持しているインテリアの取得に失敗しました", null, null, "はい");
			if (onError != null) onError();
		});
	}

	public static void GetPlayerRoomData (Action onComplete, Action onError) {
		// Requests room "1" of the current player; both failure callbacks show the same dialog and
		// call onError.
		RoomService.GetInstance().GetRoomData(KwGameManager.Instance.PlayerInfo.UId.ToString(), "1", (obj) => {
			roomData.Clear();
			roomData.Add(1, Json.Serialize(obj.Content, false));
			if (onComplete != null) onComplete();
		}, (obj) => {
			HudController.GetInstance().ShowModalDialog("Error", "部屋の取得に失敗しました", null, null, "はい");
			if (onError != null) onError();
		}, (obj) => {
			HudController.GetInstance().ShowModalDialog("Error", "部屋の取得に失敗しました", null, null, "はい");
			if (onError != null) onError();
		});
	}

	// Use this for initialization
	void Start () {
		var markers = GetComponentsInChildren<InteriorMarker>();
		markerDict = new Dictionary<string, InteriorMarker>();
		foreach (InteriorMarker marker in markers) {
			// GameObject names are the keys, so two markers with the same name make Add throw.
			markerDict.Add(marker.gameObject.name.ToString(), marker);
		}

		var selectors = GetComponentsInChildren<InteriorSelectorMarker>();
		selectorDict = new Dictionary<string, InteriorSelectorMarker>();
		foreach (InteriorSelectorMarker selector in selectors) {
			selectorDict.Add(selector.gameObject.name.ToString(), selector);
		}

		// フレンドの部屋でないなら自分の部屋のjsonをとってくる
		string json = string.Empty;
		// An empty friendRoomJson selects the player's room, which requires roomData[1] to be
		// filled already.
		if (string.IsNullOrEmpty(friendRoomJson)) {
			json = roomData[1];
			savedRoomJson = json;

			MyRoomHudController.GetInstance().gameObject.SetActive(true);
			//アバター取得GameObject
			var avatarObj = GameObject.FindWithTag("MyRoom");
			friendID = 0;
			MyRoomHudController.GetInstance().HideMyRoomBottomHud();
			MyRoomHudController.GetInstance().InitializeOwnerStatus(null);

			// The own-room HUD is initialized only when an object tagged MyRoom exists, and it is
			// hidden again while a project is active so that the mini-game HUD shows instead.
			if(avatarObj != null) {
				MyRoomHudController.GetInstance().Initialize(base.gameObject);
				if (gtProjectManager.Instance.CurrentActiveProject != null) {
					MyRoomHudController.GetInstance().gameObject.SetActive(false);
					HudController.GetInstance().ShowMiniGameHud();
				}
			}
			else {
				MyRoomHudController.GetInstance().gameObject.SetActive(false);
			}

			// MyRoom作成時にLocationHUDが出ないようにする
			Invoke("HideLocationHud", 0.3f);
		}
		// フレンドの部屋なら保持してたjsonをとる
		else {
			json = friendRoomJson;

			// いらないUIを消して必要なUIを出す
			HudController.GetInstance().HideTopHud();
			HudController.GetInstance().HideBottomHud();
			RankingController.Instance.DisableRankingObject();

			MyRoomHudController.GetInstance().gameObject.SetActive(true);
			MyRoomHudController.GetInstance().InitializeOwnerStatus(null);

			KwSystemManager.Instance.GetUserInfo(false, friendID, obj => {
				MyRoomHudController.GetInstance().InitializeOwnerStatus(obj);
			}, null, null);

			MyRoomHudController.GetInstance().ShowMyRoomBottomHud();
			MyRoomHudController.GetInstance().HideAllButton(0.3f);

			// マーカーのアバターを変更
			AvatarService.GetInstance().GetAvatarDataById(friendID.ToString(), obj => {
				KwAvatarMarkerComponent.PopFriendUser(obj);
			}, () => {
				// Do nothing.
			}, obj => {
				// Do nothing.
			});

			// Cleared after use so the next Start loads the player's room.
			friendRoomJson = string.Empty;

		}
		InitializeInterior(json);
	}

	void HideLocationHud () {
		HudController.GetInstance().HideLocationHud();
	}

	public void InitializeInterior (string roomInteriorJson) {
		var roomInterior = new Dictionary<string, object>();
		roomInterior = (Dictionary<string, object>)Json.Deserialize(roomInteriorJson);

		//初期化
		foreach (InteriorSelectorMarker selector in selectorDict.Values) {
			// Wall and floor selectors keep their current interior; all other targets are emptied
			// first, so a category missing from the JSON ends up empty.
			if (selector.Category == "wall" || selector.Category == "floor") continue;
			foreach (InteriorMarker target in selector.Targets) {
				target.bl2d = null;
				target.ReplaceInterior(false);
			}
		}

		//jsonから置き換え
		foreach (string interiorKey in roomInterior.Keys) {

			// Values are parsed as integers, so a non-numeric value throws; ID 0 means nothing is
			// placed and is skipped.
			int id = int.Parse (roomInterior[interiorKey].ToString());
			if (id == 0)
				continue;
			if (multiTypeInterior.Contains (interiorKey)) {
				//Wall FloorにキーIDを適用する
				if (interiorKey == "floor" || interiorKey == "wall") {
					foreach (string selectorKey in selectorDict.Keys) {
						// A key of "floor" applies the ID to every selector whose name ends in
						// "_floor".
						if (selectorKey.EndsWith ("_" + interiorKey)) {
							var data = new KwInteriorData ();
							data.Id = id;
							data.Category = interiorKey.Split ('_') [0];
							selectorDict [selectorKey].SetInterior (data);
						}
					}
				}
			}
			else {
				string selectorKey = interiorKey;
				// Other keys map to a selector named "_icon_" plus the key: "chair_2" looks up
				// "_icon_chair_2" with Category "chair". Keys without such a selector are skipped.
				selectorKey = selectorKey.Insert(0,"_icon_");
				if(!selectorDict.ContainsKey(selectorKey)) continue;

				var data = new KwInteriorData();
				data.Id = id;
				data.Category = interiorKey.Split('_')[0];
				selectorDict[selectorKey].SetInterior(data);
			}
		}
	}

	public void SaveMyRoomData () {
		// The JSON is built before the request, but roomData and PlayerPrefs are updated only
		// after the put and the owned-data refresh both succeed; the PlayerPrefs key is the
		// current location's scene name.
		savedRoomJson = GenerateMyRoomJson();
		RoomService.GetInstance().PutRoomData("1", GenerateMyRoomDictionary(), obj => {
			GetOwnedInteriorData(() => {
				roomData[1] = savedRoomJson;
				PlayerPrefs.SetString(gtGameManager.currentLocation.SceneName, savedRoomJson);
				PlayerPrefs.Save();
			}, null);
		}, obj => {
			HudController.GetInstance().ShowModalDialog("Error", "部屋の保存に失敗しました\n" + obj.VerboseReason, null, null, "はい");
		}, obj => {
			HudController.GetInstance().ShowModalDialog("Error", "部屋の保存に失敗しました\n" + obj.Message, null, null, "はい");
		});

	}

	public void ResetRoom () {
		KwGameManager.Instance.FadeOutScreen(0.3f, pEvent => {
			GetOwnedInteriorData(() => {
				// Rebuilds from the last cached layout, so marker changes that were not saved are
				// dropped.
				InitializeInterior(roomData[1]);
				KwGameManager.Instance.FadeInScreen(1.5f);
			}, () => {
				// On failure the screen is faded back in with the current layout kept.
				KwGameManager.Instance.FadeInScreen(1.5f);
			});
		});
	}

	//今の部屋の配置からjsonを生成する
	Dictionary<string, object> GenerateMyRoomDictionary () {
		var ret = new Dictionary<string, object>();
		foreach (InteriorMarker marker in markerDict.Values) {
			var MarkerName = marker.gameObject.name.ToString();
			var nameBlocks = MarkerName.Split('_');
			// Marker names need at least one underscore, and the second block selects the key:
			// "m_chair_01" becomes "chair_01" through the default case, and "m_rightwallitem_3"
			// becomes "wallitemr".
			var keyName = nameBlocks[1];

			switch (keyName) {
			case "wall": case "floor":
				break;
			case "rightwallitem":
				keyName = "wallitemr";
				break;
			case "leftwallitem":
				keyName = "walliteml";
				break;
			default:
				keyName = keyName + "_" + nameBlocks[nameBlocks.Length - 1];
				break;
			}

			if (marker.InteriorData != null) {
				// Several markers can map to one key; the first one visited wins, and an empty
				// marker records 0.
				if(!ret.ContainsKey(keyName)) {
					ret.Add(keyName, marker.InteriorData.Id);
				}
			}
			else {
				if (!ret.ContainsKey(keyName)) {
					ret.Add(keyName, 0);
				}
			}
		}
		return ret;
	}

	string GenerateMyRoomJson () {
		return Json.Serialize(GenerateMyRoomDictionary(), true);
	}
}
