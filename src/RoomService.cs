/*
 * Wraps the server's room endpoints using one shared KwServerRequest, which is cleared and
 * refilled before each call, and hands results back through callbacks. Interior lists are
 * converted into OwndInteriorData objects. Room reads and writes put the room id in the path and
 * the uid in the query. The travel methods chain these calls: a random user is picked, their room
 * data is fetched, and the result is stored for the room scene before the scene transition starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using BestHTTP;

using pellaNo.Objects;
using pellaNo.GameSystems;
using pellaNo.Manager;


public class RoomService : ServiceBase {
	
	private static KwServerRequest request;
	protected static RoomService sharedInstance;
	
	public RoomService() : base() {
		
	}
	
	/// <summary>
	/// This method should be called after all region services are initialized.
	/// </summary>
	public static void Initilalize() {
		// The request is replaced on every call, but the instance is created only once.
		RoomService.request = new KwServerRequest();
		if(RoomService.sharedInstance == null) RoomService.sharedInstance = new RoomService();
	}
	
	public static RoomService GetInstance() {
		return RoomService.sharedInstance;
	}
	
	
	/// <summary>
	/// インテリア情報
	/// </summary>
	public void GetOwnedInteriorData(Action<List<OwndInteriorData>> onComplete, Action onError) {
		RoomService.request.Clear();
		RoomService.request.Method = HTTPMethods.Get;
		RoomService.request.Category = "room";
		RoomService.request.Action = "interiors";
		KwGameManager.BeginCoroutine(RoomService.request.SendRequest(
			(KwServerResponse response) => {
				List<OwndInteriorData> owndIntriorList = new List<OwndInteriorData>();
				// The response content must be an array of string-keyed dictionaries. Each field
				// is converted to int.
				Dictionary<string, object>[] serverItems = (Dictionary<string, object>[])response.Content;
				foreach(Dictionary<string, object> serverData in serverItems){
					OwndInteriorData owndInterior = new OwndInteriorData();
					owndInterior.id = System.Convert.ToInt32(serverData["id"]);
					owndInterior.quantity = System.Convert.ToInt32(serverData["quantity"]);
					owndInterior.giftable_quantity = System.Convert.ToInt32(serverData["giftable_quantity"]);
					owndInterior.put_quantity = System.Convert.ToInt32(serverData["put_quantity"]);
					owndIntriorList.Add(owndInterior);
					
				}
				onComplete(owndIntriorList);
			},
			(KwServerResponse response) => {
                            
				// onError is optional and is skipped when null, for both error responses and
				// exceptions.
				if(onError != null) onError();
			},
			(Exception exception) => {
				if(onError != null) onError();
			}
			)
		);
	}
	
	/// <summary>
	/// 部屋データを取得
	/// </summary>
	public void GetRoomData(string uid, string roomId, Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException) {
		RoomService.request.Clear();
		RoomService.request.Method = HTTPMethods.Get;
		RoomService.request.Category = "room";
		// The room id goes into the request path and the uid into the query string.
		RoomService.request.Parameters.Add(roomId);
		RoomService.request.Query.Add("uid", uid);
		KwGameManager.BeginCoroutine(RoomService.request.SendRequest(onSuccess, onError, onException));
	}
	
	/// <summary>
	/// ランダムに選ばれたユーザーの部屋に遊びに行きます。
	/// </summary>
	public void TravelRandomUserRoom(){
		KwGameManager.GetInstance().GetRandomUser((KwRandomUserData randomUser) => {
			if(randomUser != null){
				// A random visit always opens room "1" of the chosen user.
				TravelToFriendRoom(randomUser.uid,"1");
			}else{
				// A null user means no room was found, which gets its own dialog rather than the
				// communication-error one used on failure.
				HudController.GetInstance().ShowModalDialog("検索結果", "みんなお出かけ中みたい！\nしばらく時間をおいてから試してみてね。", null, null, "はい");
			}
		},()=>HudController.GetInstance().ShowModalDialog("通信エラー", "部屋情報の取得に失敗しました", null, null, "はい"));
	}
	
	/// <summary>
	/// 友達の部屋に遊びに行きます。
	/// </summary>
	/// <param name="uid">友達のUID</param>
	/// <param name="roomid">ルームのID</param>
	public void TravelToFriendRoom(int uid, string roomid) {
		GetRoomData(uid.ToString(), roomid,
			(KwServerResponse response) => {
				// The room data is re-serialized to JSON and the friend's id is stored in static
				// fields before the transition, so the room scene can read them after loading.
				RoomInitializer.friendRoomJson = Json.Serialize(response.Content);
				RoomInitializer.friendID = uid;
				pellaNo.Manager.gtGameManager.StartSceneTransition("Shibuya_Building_3", null, true);
			},
			(KwServerResponse response) => {
				HudController.GetInstance().ShowModalDialog("通信エラー", "部屋情報の取得に失敗しました", null, null, "はい");
			},
			(Exception exception) => {
				HudController.GetInstance().ShowModalDialog("通信エラー", "部屋情報の取得に失敗しました", null, null, "はい");
			}
		);
	}


	
	public void PutRoomData(string roomId, Dictionary<string,object> roomDictionary,Action<KwServerResponse> onSuccess, Action<KwServerResponse> onError, Action<Exception> onException) {
		RoomService.request.Clear();
		RoomService.request.Method = HTTPMethods.Put;
		RoomService.request.Category = "room";
		RoomService.request.Parameters.Add(roomId);
		// The uid is always the current player's, and each dictionary entry is added to the query
		// as its ToString() value.
		RoomService.request.Query.Add("uid", KwGameManager.GetInstance().PlayerInfo.UId.ToString());
		foreach(string key in roomDictionary.Keys){
			RoomService.request.Query.Add(key,roomDictionary[key].ToString());
		}
		
		KwGameManager.BeginCoroutine(RoomService.request.SendRequest(onSuccess, onError, onException));
	}	
}
