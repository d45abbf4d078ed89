using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>Phone calls (J4), and the refusals of the dressing room (J8) and the photo booth (J9).</summary>
	public class PhoneTests
	{
		GameServer.User user;

		/// <summary>
		/// A player who registered before (IsNotRegister cleared) starts again in the tutorial room, with the server
		/// state setup gives, and answers Mina's welcome.
		/// </summary>
		void Arrive(Action<GameServer.User> setup = null)
		{
			user = GameHarness.ReturningPlayer(setup);
			GameHarness.Say(GameObject.Find("npc01").GetComponentInChildren<KwChatUIObject>(), "Nice to meet you!");
		}

		static void Dialog(string dialog, string button)
		{
			Player.Call(GameHarness.Field(GameHarness.Find<HudController>(), dialog), button);
			Player.RunFrames(30);
		}

		static string Worn()
		{
			return AvatarService.GetInstance().GetAvatarDataString(KwGameManager.Instance.PlayerAvatarObject.GetComponent<pellaNo.Rendering.FlashScene>());
		}

		[Fact]
		public void PhoneButtonRingsYuiAndHerAnswerEndsTheCallForAnHour()
		{
			Arrive();
			var bottom = GameHarness.Find<HudController>().bottomHudController;

			Player.Call(bottom, "OnClickPhoneButton");
			Player.RunFrames(60);
			Assert.True(bottom.phoneChatOpened);
			Assert.Contains("phoneBubble/mainChatContent: Hi, it's Yui! Have you been to the Corner Cafe yet?", GameHarness.Screen());
			Assert.Contains("phoneBubble/speakerName: Yui", GameHarness.Screen());

			GameHarness.Say(GameObject.Find("phoneBubble").GetComponent<KwChatUIObject>(), "Not yet!");
			Assert.False(bottom.phoneChatOpened);
			Assert.False(KwGameManager.Instance.IsCharacterTalking);
			Assert.Equal(1, pellaNo.gtVariableTable.GetValue("yui_called"));
			Assert.DoesNotContain("Yui", GameHarness.Screen());
			Assert.Contains("locationText: My Room (tutorial)", GameHarness.Screen());

			// The call ended just now: within the hour the phone rings no one.
			Player.Call(bottom, "OnClickPhoneButton");
			Player.RunFrames(60);
			Assert.False(bottom.phoneChatOpened);
			Assert.DoesNotContain("Yui", GameHarness.Screen());
		}

		[Fact]
		public void DoneWithoutAChangeLeavesTheDressingRoomWithoutAskingOrSaving()
		{
			Arrive(u => { u.Wearing["tops"] = 8; u.Closet[8] = 1; u.Closet[7] = 1; });
			GameHarness.OpenDressingRoom();

			GameHarness.Tap<CustomizeScreenController>("OnClickDoneButton");

			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "TutMyRoom", 600));
			Assert.DoesNotContain("このコーデにしますか？", GameHarness.Screen());
			Assert.Equal(0, user.ThumbLast);
			Assert.Equal(8, user.Wearing["tops"]);
		}

		[Fact]
		public void NoToTheNewOutfitPutsTheOldOneBackAndSavesNothing()
		{
			Arrive(u => { u.Wearing["tops"] = 8; u.Closet[8] = 1; u.Closet[7] = 1; });
			GameHarness.OpenDressingRoom();
			var screen = GameHarness.Find<CustomizeScreenController>();
			var category = (ItemCategoryController)GameHarness.Field(screen, "itemCategoryController");
			Player.Call(category, "OnClickCategoryTab", "tops");
			Player.RunFrames(5);
			Player.Call(category.GetContentListController().GetButton(7), "OnClickAction");
			Player.RunFrames(5);
			Assert.Contains("\"tops\":7", Worn());

			GameHarness.Tap<CustomizeScreenController>("OnClickDoneButton");
			Assert.Contains("このコーデにしますか？", GameHarness.Screen());
			Dialog("yesNoModalDialog", "OnClickCancelButton");
			Assert.Contains("\"tops\":8", Worn());

			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "TutMyRoom", 600));
			Assert.Equal(8, user.Wearing["tops"]);
			Assert.Equal(0, user.ThumbLast);
		}

		/// <summary>
		/// Opens the photo booth, picks Beach at Dusk (level 3, 500 coins), shoots and taps buy-and-shoot; gives the
		/// coins the player had.
		/// </summary>
		static int BuyTheBeachAndShoot()
		{
			GameHarness.OpenDressingRoom();
			GameHarness.Tap<CustomizeScreenController>("OnClickToPhotoBooth");
			Player.RunFrames(90);
			int coin = KwGameManager.Instance.PlayerInfo.Coin;
			var beach = Player.FindComponents("PhotoBoothListButtonController")
				.First(b => GameHarness.Field(b, "data") != null && ((PhotoBoothData)GameHarness.Field(b, "data")).Name == "Beach at Dusk");
			Player.Call(beach, "OnClickButton");
			GameHarness.Tap<PhotoBoothScreenController>("OnClickStootButton");
			Assert.Contains("moneyThreeSelectModalDialog/cashNumberText: 500", GameHarness.Screen());
			Dialog("moneyThreeSelectModalDialog", "OnClickOKButton");
			Player.RunFrames(60);
			return coin;
		}

		static int Photos()
		{
			return System.IO.Directory.GetFiles(Application.temporaryCachePath, "SavedPhoto_*.jpg").Length;
		}

		[Fact]
		public void PhotoBoothRefusesABackgroundTheCoinsDoNotCover()
		{
			Arrive(u => { u.Level = 3; u.Xp = 150; u.Cash = 0; });

			int coin = BuyTheBeachAndShoot();

			Assert.Contains("coinExchangeModalDialog/mainText: コインが不足しています / ダイヤをコインに交換しますか？", GameHarness.Screen());
			Assert.Contains("coinExchangeModalDialog/cashNumberText: " + (500 - coin), GameHarness.Screen());
			Assert.InRange(coin, 0, 499);
			Assert.Equal(coin, KwGameManager.Instance.PlayerInfo.Coin);
			Assert.False(PlayerPhotoBoothDataManager.Instance.CheckIsOwn(2));
			Assert.Equal(0, Photos());
		}

		[Fact]
		public void PhotoBoothNeitherChargesNorGivesABackgroundAboveThePlayersLevel()
		{
			Arrive();

			int coin = BuyTheBeachAndShoot();

			Assert.True(coin >= 500);
			Assert.Equal(coin, KwGameManager.Instance.PlayerInfo.Coin);
			Assert.False(PlayerPhotoBoothDataManager.Instance.CheckIsOwn(2));
			Assert.DoesNotContain("コインが不足しています", GameHarness.Screen());
		}
	}
}
