using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>Sending a gift (J17), visiting rooms and following their owners (J19), editing one's own room (J20).</summary>
	public class RoomTests
	{

		/// <summary>The contacts opened on that tab and the row of that player selected.</summary>
		static void SelectContact(string tab, int uid)
		{
			HudController.GetInstance().ShowContactsUI();
			Player.RunFrames(30);
			GameHarness.Tap<ContactsHudController>(tab);
			Player.RunFrames(30);
			var row = Player.FindComponents("ContactsContentController").Cast<ContactsContentController>()
				.Single(r => r.name.StartsWith("ContactItem") && r.ContactData != null && r.ContactData.UId == uid);
			Player.Call(row, "OnSelectPlayer");
			Player.RunFrames(5);
		}

		// ---- J17: send a gift ----

		/// <summary>The gift dialog for the selected following, on its first (hair) tab, with that item's button.</summary>
		static GiftSelectContentButtonController OpenGift(int to, int itemId)
		{
			SelectContact("OnClickFollowingTabButton", to);
			GameHarness.Tap<ContactsHudController>("OnClickGift");
			Player.RunFrames(30);
			var dialog = GameHarness.Find<GiftSelectDialogController>();
			var button = GameHarness.Field<ItemCategoryController>(dialog, "itemCategoryController").GetContentListController().GetButton(itemId);
			Assert.True(button != null, "no button for item " + itemId);
			return (GiftSelectContentButtonController)button;
		}

		static void PickAndSend(GiftSelectContentButtonController button)
		{
			Player.Call(button, "OnClickAction");
			Player.Call(GameHarness.Find<GiftSelectDialogController>(), "OnClickSendButton");
			Player.RunFrames(20);
			GameHarness.Tap<SendGiftConfirmPopupController>("OnClickOK");
			Player.RunFrames(60);
		}

		[Fact]
		public void GiftFromContactsReachesTheFriendAndTheLastOneCannotBeGivenAgain()
		{
			var friend = GameHarness.ReturningPlayer();
			var me = GameHarness.ReturningPlayer(u => { u.Followings.Add(friend.Uid); u.Closet[2] = 1; u.Closet[11] = 2; });
			var button = OpenGift(friend.Uid, 2);
			Assert.Contains("x1", GameHarness.Screen());
			Assert.Contains("x2", GameHarness.Screen());
			PickAndSend(button);
			Assert.Contains("ギフトを送りました！", GameHarness.Screen());
			Assert.Equal(0, me.Closet[2]);
			var gift = friend.Gifts.Single();
			Assert.Equal(me.Uid, (int)gift["from"]);
			Assert.Equal(2, (int)gift["item_id"]);
			Assert.Equal("avatar", (string)gift["type"]);
			Assert.Null(GameHarness.Find<GiftSelectDialogController>());
			Player.Call(GameHarness.Field<ModalDialogController>(HudController.GetInstance(), "modalDialog"), "OnClickOKButton");

			// Opened again, the dialog reads the closet back: nothing of that item is left to give.
			button = OpenGift(friend.Uid, 2);
			Assert.Contains("x0", GameHarness.Screen());
			Player.Call(button, "OnClickAction");
			Player.RunFrames(5);
			Assert.Contains("このアイテムはギフトできません", GameHarness.Screen());
			Assert.Null(GameHarness.Field<ItemData>(GameHarness.Find<GiftSelectDialogController>(), "selectedGiftItemData"));
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

		[Fact]
		public void GiftTheServerRefusesShowsItsReasonAndSendsNothing()
		{
			var friend = GameHarness.ReturningPlayer();
			var me = GameHarness.ReturningPlayer(u => { u.Followings.Add(friend.Uid); u.Closet[2] = 1; });
			var button = OpenGift(friend.Uid, 2);
			me.Closet[2] = 0;    // given away meanwhile (from another device)
			PickAndSend(button);
			Assert.Contains("not enough items", GameHarness.Screen());
			Assert.Contains("400-1007", GameHarness.Screen());
			Assert.Empty(friend.Gifts);
			Assert.False(HudController.GetInstance().LoadingObj.activeSelf);
			Assert.NotNull(GameHarness.Find<GiftSelectDialogController>());
		}

		// ---- J19: visit a friend's or a random room, become friends ----

		static RoomInitializer Room()
		{
			return GameHarness.Find<RoomInitializer>();
		}

		static InteriorSelectorMarker Slot(string name)
		{
			return GameObject.Find(name).GetComponent<InteriorSelectorMarker>();
		}

		[Fact]
		public void VisitFromContactsShowsTheFriendsRoomThenFollowAndTravelOn()
		{
			// The friend has a sofa in the room and follows me: I find the friend among my followers.
			var friend = GameHarness.ReturningPlayer(u =>
			{
				u.Name = "Aki";
				u.Rooms["1"] = new Dictionary<string, string> { ["flooritem1_1"] = "103", ["wall"] = "101" };
			});
			var me = GameHarness.ReturningPlayer();
			friend.Followings.Add(me.Uid);
			SelectContact("OnClickFollowerTabButton", friend.Uid);
			GameHarness.Tap<ContactsHudController>("OnClickVisit");
			GameHarness.Arrived("Shibuya_Building_3");
			Assert.Equal(friend.Uid, RoomInitializer.friendID);
			Assert.Equal(103, Slot("_icon_flooritem1_1").CurrentData.Id);
			Assert.Equal(101, Slot("room_wall").CurrentData.Id);
			Assert.Null(Slot("_icon_flooritem1_2").CurrentData);
			Assert.True(MyRoomHudController.GetInstance().gameObject.activeSelf);
			Assert.Contains("myRoomHudController/ownerName: " + friend.Name, GameHarness.Screen());
			// A follower I don't follow: the follow button shows, "already following" doesn't.
			var hud = MyRoomHudController.GetInstance();
			Assert.True(GameHarness.Field<GameObject>(hud, "followButton").activeSelf);
			Assert.False(GameHarness.Field<GameObject>(hud, "alreadyFollowButton").activeSelf);

			GameHarness.Tap<MyRoomHudController>("OnClickFollowButton");
			Player.RunFrames(30);
			Assert.Contains("フォローしました", GameHarness.Screen());
			Assert.Contains(friend.Uid, me.Followings);
			Assert.False(GameHarness.Field<GameObject>(hud, "followButton").activeSelf);
			Assert.True(GameHarness.Field<GameObject>(hud, "alreadyFollowButton").activeSelf);

			// On to a random player's room: the room scene again, with its owner's layout.
			var room = Room();
			GameHarness.Tap<MyRoomHudController>("OnClickTravelButton");
			Assert.True(Player.RunUntil(() => Room() != null && Room() != room, 600));
			GameHarness.Arrived("Shibuya_Building_3");
			Assert.NotEqual(me.Uid, RoomInitializer.friendID);
			Assert.Contains(GameHarness.Server.Users.Values, u => u.Uid == RoomInitializer.friendID);
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

		[Fact]
		public void RoomThatCannotBeReadKeepsThePlayerWhereTheyAre()
		{
			var friend = GameHarness.ReturningPlayer();
			GameHarness.ReturningPlayer(u => u.Followings.Add(friend.Uid));
			SelectContact("OnClickFollowingTabButton", friend.Uid);
			GameHarness.WhileServerFails(() =>
			{
				GameHarness.Tap<ContactsHudController>("OnClickVisit");
				Player.RunFrames(30);
			});
			Assert.Contains("部屋情報の取得に失敗しました", GameHarness.Screen());
			Player.RunFrames(60);
			Assert.Equal("TutMyRoom", Application.loadedLevelName);
			Assert.Equal(string.Empty, RoomInitializer.friendRoomJson);
		}

		[Fact]
		public void FollowThatFailsOffersARetryThatFollows()
		{
			var friend = GameHarness.ReturningPlayer();
			var me = GameHarness.ReturningPlayer();
			RoomService.GetInstance().TravelToFriendRoom(friend.Uid, "1");
			GameHarness.Arrived("Shibuya_Building_3");
			GameHarness.WhileServerFails(() =>
			{
				GameHarness.Tap<MyRoomHudController>("OnClickFollowButton");
				Player.RunFrames(30);
			});
			Assert.Contains("再試行しますか", GameHarness.Screen());
			Assert.DoesNotContain(friend.Uid, me.Followings);
			Player.Call(GameHarness.Field<ModalDialogController>(HudController.GetInstance(), "yesNoModalDialog"), "OnClickOKButton");
			Player.RunFrames(30);
			Assert.Contains(friend.Uid, me.Followings);
			Assert.Contains("フォローしました", GameHarness.Screen());
		}

		[Fact]
		public void RandomVisitWithNobodyElseSaysEveryoneIsOut()
		{
			using (var alone = new GameServer.Server(0))
			{
				alone.Start();
				string device = GameHarness.RegisterOnNewDevice(alone.BaseUrl);
				GameHarness.StartInTheTutorialRoom(device, alone.BaseUrl);
				RoomService.GetInstance().TravelRandomUserRoom();
				Player.RunFrames(30);
				Assert.Contains("みんなお出かけ中みたい", GameHarness.Screen());
				Assert.Equal("TutMyRoom", Application.loadedLevelName);
			}
		}

		// ---- J20: editing my room ----

		/// <summary>From the tutorial room the player walks into the own room, where the room HUD shows.</summary>
		static MyRoomHudController EnterMyRoom()
		{
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			Assert.Equal(0, RoomInitializer.friendID);
			var hud = MyRoomHudController.GetInstance();
			Assert.True(hud.gameObject.activeSelf);
			return hud;
		}

		/// <summary>The edit panel of that slot opened with its icon; the panel's buttons by interior id.</summary>
		static Dictionary<int, InteriorContentController> OpenSlot(MyRoomHudController hud, string slot)
		{
			Player.Call(GameObject.Find(slot).GetComponentInChildren<InteriorIconController>(), "OnClickIcon", hud);
			Player.RunFrames(5);
			var panel = GameHarness.Field<InteriorEditUIController>(hud, "editUIController");
			return GameHarness.Field<Transform>(panel, "contentTop").GetComponentsInChildren<InteriorContentController>()
				.ToDictionary(c => GameHarness.Field<KwInteriorData>(c, "data").Id);
		}

		static void Tap(InteriorContentController button)
		{
			Player.Call(button, "OnClick");
			Player.RunFrames(10);
		}

		static void CloseSlot()
		{
			GameHarness.Tap<MyRoomHudController>("HideEditUI");
		}

		[Fact]
		public void OwnerPlacesASofaAndTheRoomIsSavedAndReadBack()
		{
			string device = GameHarness.RegisterOnNewDevice();
			var me = GameHarness.PlayerOnServer();
			GameHarness.StartInTheTutorialRoom(device);
			var hud = EnterMyRoom();
			GameHarness.Tap<MyRoomHudController>("OnClickEditButton");
			var buttons = OpenSlot(hud, "_icon_flooritem1_1");
			Assert.Contains("床置きアイテムS", GameHarness.Screen());
			Assert.Equal(new[] { 103 }, buttons.Keys.ToArray());
			Assert.Equal("1/1", GameHarness.Field<UnityEngine.UI.Text>(buttons[103], "countText").text);
			Tap(buttons[103]);
			Assert.Equal("0/1", GameHarness.Field<UnityEngine.UI.Text>(buttons[103], "countText").text);
			CloseSlot();
			GameHarness.Tap<MyRoomHudController>("OnClickCompleteButton");
			Player.RunFrames(30);
			Assert.Equal("103", me.Rooms["1"]["flooritem1_1"]);
			Assert.Equal("0", me.Rooms["1"]["flooritem1_2"]);
			Assert.Equal(1, RoomInitializer.ownedInteriorData[103].put_quantity);
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());

			// The next start goes back to the room and shows the sofa where it was put.
			Assert.True(GameHarness.Start(device));
			GameHarness.Arrived("Shibuya_Building_3");
			Assert.Equal(103, Slot("_icon_flooritem1_1").CurrentData.Id);
		}

		[Fact]
		public void OneSofaGoesInOneSlotTappingItAgainTakesItBackAndTheWallStays()
		{
			GameHarness.ReturningPlayer();
			var hud = EnterMyRoom();
			GameHarness.Tap<MyRoomHudController>("OnClickEditButton");
			Tap(OpenSlot(hud, "_icon_flooritem1_1")[103]);
			CloseSlot();
			// The only sofa is placed: the second sofa slot stays empty.
			Tap(OpenSlot(hud, "_icon_flooritem1_2")[103]);
			Assert.Null(Slot("_icon_flooritem1_2").CurrentData);
			CloseSlot();
			// Tapped again where it stands, the sofa is taken away and can be placed again.
			var buttons = OpenSlot(hud, "_icon_flooritem1_1");
			Tap(buttons[103]);
			Assert.Null(Slot("_icon_flooritem1_1").CurrentData);
			Assert.Equal("1/1", GameHarness.Field<UnityEngine.UI.Text>(buttons[103], "countText").text);
			CloseSlot();
			// A wall cannot be left bare: tapping the placed wall again keeps it.
			buttons = OpenSlot(hud, "room_wall");
			Tap(buttons[101]);
			Tap(buttons[101]);
			Assert.Equal(101, Slot("room_wall").CurrentData.Id);
			Assert.Equal(1, RoomInitializer.ownedInteriorData[101].put_quantity);
		}

		[Fact]
		public void SaveThatFailsShowsTheErrorAndKeepsTheServersRoom()
		{
			var me = GameHarness.ReturningPlayer();
			var hud = EnterMyRoom();
			GameHarness.Tap<MyRoomHudController>("OnClickEditButton");
			Tap(OpenSlot(hud, "_icon_flooritem2_1")[104]);
			CloseSlot();
			GameHarness.WhileServerFails(() =>
			{
				GameHarness.Tap<MyRoomHudController>("OnClickCompleteButton");
				Player.RunFrames(30);
			});
			Assert.Contains("部屋の保存に失敗しました", GameHarness.Screen());
			Assert.False(me.Rooms.ContainsKey("1"));
		}
	}
}
