using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Sending a gift, visiting rooms and following their owners, editing one's own room, by typed commands.</summary>
	public class RoomTests
	{
		const string Item0 = "HudController/contactsHudController/contactListCtrl/_parent/ContactItem 0";

		/// <summary>The contacts' followers, the first selected (the only follower).</summary>
		static readonly string[] SelectFollower =
		{
			"tap HudController.ShowContactsUI", "frames 60", "tap ContactsHudController.OnClickFollowerTabButton", "frames 30",
			"tap " + Item0 + " ContactsContentController.OnSelectPlayer", "frames 10",
		};

		// ---- send a gift ----

		const string Hair = "HudController/sendGiftParent/_sendGiftPrefab(Clone)/itemCategoryController/contentListController/_parent/item/baseObject/parent/buttonPrefab(Clone)[1]";

		[Fact]
		public void GiftFromContactsReachesTheFriendAndTheLastOneCannotBeGivenAgain()
		{
			GameHarness.NewPlayer();
			var me = GameHarness.PlayerOnServer();
			var bea = SocialTests.Follower("Bea");
			GameHarness.Play(SelectFollower);
			GameHarness.Play("tap ContactsHudController.OnClickGift", "frames 60", "tap " + Hair + " GiftSelectContentButtonController.OnClickAction", "frames 10",
				"tap GiftSelectDialogController.OnClickSendButton", "frames 30");
			Assert.Contains("itemExplainText: Short Bob", GameHarness.Screen());
			// The first send fails at the server: its error shows, nothing is sent, the dialog stays for another try.
			GameHarness.WhileServerFails(() => GameHarness.Play("tap SendGiftConfirmPopupController.OnClickOK", "frames 60"));
			Assert.Contains("(エラーコード：500-500)", GameHarness.Screen());
			Assert.False(HudController.GetInstance().LoadingObj.activeSelf);
			Assert.Empty(bea.Gifts);
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 10",
				"tap GiftSelectDialogController.OnClickSendButton", "frames 30", "tap SendGiftConfirmPopupController.OnClickOK", "frames 60");
			Assert.Contains("ギフトを送りました！", GameHarness.Screen());
			var gift = bea.Gifts.Single();
			Assert.Equal(me.Uid, (int)gift["from"]);
			Assert.Equal(2, (int)gift["item_id"]);
			Assert.Equal(0, me.Closet[2]);

			// Opened again, the dialog reads the closet back: nothing of that item is left to give.
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30", "tap ContactsHudController.OnClickGift", "frames 60");
			Assert.Contains(Hair + "/baseObject/ownCountText: x0", GameHarness.Screen());
			GameHarness.Play("tap " + Hair + " GiftSelectContentButtonController.OnClickAction", "frames 10");
			Assert.Contains("このアイテムはギフトできません", GameHarness.Screen());
			SocialTests.NoException();
		}

		// ---- visit a friend's or a random room, become friends ----

		static InteriorSelectorMarker Slot(string name)
		{
			return GameObject.Find(name).GetComponent<InteriorSelectorMarker>();
		}

		[Fact]
		public void VisitAFollowersRoomFollowThereAndTravelOn()
		{
			GameHarness.NewPlayer();
			var me = GameHarness.PlayerOnServer();
			var bea = SocialTests.Follower("Bea");
			GameHarness.Api(bea.Device, "PUT", "room/index/1?flooritem1_1=103&wall=101");
			GameHarness.Play(SelectFollower);
			// The room can't be read at first: the player stays.
			GameHarness.WhileServerFails(() => GameHarness.Play("tap ContactsHudController.OnClickVisit", "frames 30"));
			Assert.Contains("部屋情報の取得に失敗しました", GameHarness.Screen());
			GameHarness.Play("frames 60");
			Assert.Equal("TutMyRoom", Application.loadedLevelName);

			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "tap ContactsHudController.OnClickVisit", "frames 400");
			Assert.Equal("Shibuya_Building_3", Application.loadedLevelName);
			Assert.Contains("myRoomHudController/ownerName: Bea", GameHarness.Screen());
			Assert.Equal(103, Slot("_icon_flooritem1_1").CurrentData.Id);
			Assert.Equal(101, Slot("room_wall").CurrentData.Id);
			Assert.Null(Slot("_icon_flooritem1_2").CurrentData);

			// In a follower's room the follow button shows. Its first tap fails at the server; the retry follows.
			GameHarness.Play("tap QuestClearPopupController.OnClickOK", "frames 60");
			GameHarness.WhileServerFails(() => GameHarness.Play("tap HudController/myRoomHudController/followButton MyRoomHudController.OnClickFollowButton", "frames 30"));
			Assert.Contains("再試行しますか", GameHarness.Screen());
			Assert.DoesNotContain(bea.Uid, me.Followings);
			GameHarness.Play("tap HudController/yesNoModalDialog ModalDialogController.OnClickOKButton", "frames 30");
			Assert.Contains("フォローしました", GameHarness.Screen());
			Assert.Contains(bea.Uid, me.Followings);
			Assert.False(GameHarness.Field<GameObject>(MyRoomHudController.GetInstance(), "followButton").activeSelf);

			// On to a random player's room: the room scene again, with its owner.
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "tap MyRoomHudController.OnClickTravelButton", "frames 400");
			Assert.Contains("account/random", GameHarness.Log.ToString());
			Assert.Contains(GameHarness.Server.Users.Values, u => u.Uid == RoomInitializer.friendID && u != me);
			SocialTests.NoException();
		}

		/// <summary>From the first room the player walks into the own room and closes the goal's clear popup.</summary>
		static readonly string[] ToMyRoom =
		{
			"tap toRoom/navButton/button_canvas/button(Clone) gtButton.OnClick", "frames 300", "tap QuestClearPopupController.OnClickOK", "frames 60",
		};

		[Fact]
		public void RandomVisitWithNobodyElseSaysEveryoneIsOut()
		{
			using (var alone = new GameServer.Server(0))
			{
				alone.Start();
				Assert.True(GameHarness.Start(GameHarness.NewDevice(), alone.BaseUrl));
				GameHarness.Play(GameHarness.ToTheFirstRoom);
				GameHarness.Play(GameHarness.WelcomeChat);
				GameHarness.Play(ToMyRoom);
				GameHarness.Play("tap MyRoomHudController.OnClickTravelButton", "frames 30");
				Assert.Contains("みんなお出かけ中みたい", GameHarness.Screen());
				Assert.Equal(0, RoomInitializer.friendID);
			}
		}

		// ---- editing my room ----

		static string Open(string slot)
		{
			return "tap Room/" + slot + "/icon InteriorIconController.OnClickIcon MyRoomHudController";
		}

		const string Content = "tap HudController/myRoomHudController/editUIController/contentTop/contentsPrefab(Clone) InteriorContentController.OnClick";
		const string Count = "editUIController/contentTop/contentsPrefab(Clone)/countText: ";

		[Fact]
		public void OwnerPlacesASofaAndTheRoomIsSavedAndReadBack()
		{
			string device = GameHarness.NewPlayer();
			var me = GameHarness.PlayerOnServer();
			GameHarness.Play(ToMyRoom);
			GameHarness.Play("tap MyRoomHudController.OnClickEditButton", "frames 10", Open("_icon_flooritem1_1"), "frames 10");
			Assert.Contains("editUIController/title: 床置きアイテムS", GameHarness.Screen());
			Assert.Contains(Count + "1/1", GameHarness.Screen());
			GameHarness.Play(Content, "frames 10");
			Assert.Contains(Count + "0/1", GameHarness.Screen());
			// The first save fails at the server: its error shows and the server's room stays as it was.
			GameHarness.Play("tap MyRoomHudController.HideEditUI", "frames 10");
			GameHarness.WhileServerFails(() => GameHarness.Play("tap MyRoomHudController.OnClickCompleteButton", "frames 30"));
			Assert.Contains("部屋の保存に失敗しました", GameHarness.Screen());
			Assert.False(me.Rooms.ContainsKey("1"));
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "tap MyRoomHudController.OnClickCompleteButton", "frames 30");
			Assert.Equal("103", me.Rooms["1"]["flooritem1_1"]);
			Assert.Equal("0", me.Rooms["1"]["flooritem1_2"]);
			SocialTests.NoException();

			// The next start goes back to the room and shows the sofa where it was put.
			Assert.True(GameHarness.Start(device));
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");
			Assert.Equal("Shibuya_Building_3", Application.loadedLevelName);
			Assert.Equal(103, Slot("_icon_flooritem1_1").CurrentData.Id);
		}

		[Fact]
		public void OneSofaGoesInOneSlotTappingItAgainTakesItBackAndTheWallStays()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(ToMyRoom);
			GameHarness.Play("tap MyRoomHudController.OnClickEditButton", "frames 10", Open("_icon_flooritem1_1"), Content, "frames 10", "tap MyRoomHudController.HideEditUI",
				Open("_icon_flooritem1_2"), Content, "frames 10");
			// The only sofa is placed: the second sofa slot stays empty.
			Assert.Null(Slot("_icon_flooritem1_2").CurrentData);
			// Tapped again where it stands, the sofa is taken away and can be placed again.
			GameHarness.Play("tap MyRoomHudController.HideEditUI", Open("_icon_flooritem1_1"), Content, "frames 10");
			Assert.Null(Slot("_icon_flooritem1_1").CurrentData);
			Assert.Contains(Count + "1/1", GameHarness.Screen());
			// A wall cannot be left bare: tapping the placed wall again keeps it.
			GameHarness.Play("tap MyRoomHudController.HideEditUI", Open("room_wall"), Content, "frames 10", Content, "frames 10");
			Assert.Equal(101, Slot("room_wall").CurrentData.Id);
			Assert.Equal(1, RoomInitializer.ownedInteriorData[101].put_quantity);
			// A reset while the owned items can't be read: its error shows, and the wall stays.
			GameHarness.WhileServerFails(() => GameHarness.Play("tap MyRoomHudController.HideEditUI", "tap MyRoomHudController.OnClickResetButton", "frames 60"));
			Assert.Contains("所持しているインテリアの取得に失敗しました", GameHarness.Screen());
			Assert.Equal(101, Slot("room_wall").CurrentData.Id);
		}
	}
}
