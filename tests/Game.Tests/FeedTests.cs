using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The feed (J21), ranking (J22), SNS sharing (J23), news (J24) and help (J25).</summary>
	public class FeedTests
	{
		/// <summary>Registers another player with that name and lets them post; their uid.</summary>
		static int OtherPlayerPosts(string name, string text)
		{
			var other = GameHarness.OtherPlayer(name);
			GameHarness.Api(other.Device, "POST", "bleeper/status?spot=off&text=" + System.Uri.EscapeDataString(text));
			return other.Uid;
		}

		static JsonArray MyPosts()
		{
			return GameHarness.Api(GameHarness.PlayerOnServer().Device, "GET", "bleeper/timeline/private").AsArray();
		}

		static void OpenFeed()
		{
			GameHarness.Tap<HudController>("ShowFeedUI");
			Player.RunFrames(30);
		}

		/// <summary>Writes text in the open bleep panel and sends it.</summary>
		static void Bleep(string text)
		{
			var bleep = GameHarness.Find<BleepUIController>();
			GameHarness.Field<InputField>(bleep, "inputField").text = text;
			GameHarness.Tap<BleepUIController>("OnClickBleepButton");
			Player.RunFrames(30);
		}

		/// <summary>The live feed row showing that text.</summary>
		static FeedContentController Row(string text)
		{
			return Player.FindComponents("FeedContentController").OfType<FeedContentController>()
				.First(r => r.GetComponentsInChildren<Text>().Any(t => t.text == text));
		}

		static void TapRow(string text, string handler)
		{
			Player.Call(Row(text), handler);
			Player.RunFrames(30);
		}

		[Fact]
		public void PostLikeDeleteAndFriendTimelineOnTheFeed()
		{
			Assert.True(GameHarness.Start());
			int friend = OtherPlayerPosts("Ann", "Ann says hi");
			GameHarness.PlayerOnServer().Followings.Add(friend);
			OpenFeed();
			Assert.Contains("Ann says hi", GameHarness.Screen());

			GameHarness.Tap<FeedHudController>("OnClickBleeperButton");
			Bleep("Hello feed");
			Assert.Equal("Hello feed", (string)MyPosts().Single()["data"]["text"]);
			Assert.Contains("Hello feed", GameHarness.Screen());

			TapRow("Ann says hi", "OnClickLikeButton");
			Assert.Equal(1, (int)GameHarness.Api(GameHarness.PlayerOnServer().Device, "GET", "bleeper/timeline/user/" + friend)[0]["num_favorited"]);
			Assert.Contains(Row("Ann says hi").GetComponentsInChildren<Text>(), t => t.text == "1");
			// A first like earns fans, the master's like_fans, to the one who likes and to the author.
			Assert.Equal(50, KwGameManager.Instance.PlayerInfo.TotalFan);
			Assert.Equal(50, GameHarness.PlayerOnServer().Fans);

			TapRow("Ann says hi", "OnClickFriend");
			var timeline = GameHarness.Find<FeedFriendTimelineController>();
			Assert.Contains(timeline.GetComponentsInChildren<Text>(), t => t.text == "Ann");
			Assert.Contains(timeline.GetComponentsInChildren<Text>(), t => t.text == "Ann says hi");
			Assert.DoesNotContain(timeline.GetComponentsInChildren<Text>(), t => t.text == "Hello feed");

			TapRow("Hello feed", "OnClickDeleteButton");
			GameHarness.Tap<CommonPopupController>("OnClickOK");
			Player.RunFrames(30);
			Assert.Empty(MyPosts());
			Assert.DoesNotContain("Hello feed", GameHarness.Screen());
		}

		[Fact]
		public void LikingOwnPostIsRefused()
		{
			Assert.True(GameHarness.Start());
			GameHarness.Api(GameHarness.PlayerOnServer().Device, "POST", "bleeper/status?spot=off&text=mine");
			OpenFeed();
			TapRow("mine", "OnClickLikeButton");
			Assert.Contains("自分のつぶやきにイイネ！はできません", GameHarness.Screen());
			Assert.Equal(0, (int)MyPosts().Single()["num_favorited"]);
		}

		[Fact]
		public void ReplyToAFollowedPlayerMentionsThemAndTheDetailNamesThem()
		{
			Assert.True(GameHarness.Start());
			int friend = OtherPlayerPosts("Bo", "Bo asks");
			GameHarness.PlayerOnServer().Followings.Add(friend);
			OpenFeed();
			TapRow("Bo asks", "OnClickReplyButton");
			Bleep("Bo answered");
			var post = MyPosts().Single()["data"];
			Assert.Equal(friend.ToString(), (string)post["mentions"]);
			Assert.Equal(friend.ToString(), (string)post["in_reply_to"]);

			TapRow("Bo answered", "OnClickDetailButton");
			Assert.Contains(GameHarness.Find<FeedDetailController>().GetComponentsInChildren<Text>(), t => t.text == "Bo");
		}

		[Fact]
		public void EmptyPostWithLocationOffSendsNothing()
		{
			Assert.True(GameHarness.Start());
			OpenFeed();
			GameHarness.Tap<FeedHudController>("OnClickBleeperButton");
			GameHarness.Tap<BleepUIController>("OnChangeSwitchLocation", false);
			Bleep("");
			Assert.Empty(MyPosts());
		}

		[Fact]
		public void LeaderboardListsPlayersWithTheirFans()
		{
			Assert.True(GameHarness.Start());
			int uid = OtherPlayerPosts("Cy", "Cy posts");
			GameHarness.Server.Users.Values.Single(u => u.Uid == uid).Fans = 500;
			GameHarness.Tap<HudController>("ShowLeaderboardUI");
			Player.RunFrames(30);
			string screen = GameHarness.Screen();
			Assert.Contains("Cy", screen);
			Assert.Contains("fans 500", screen);
		}

		static void OpenOptions(string button)
		{
			GameHarness.Tap<HudController>("ShowTopHud");
			GameHarness.Tap<TopHudController>("OnClickPopOptionDialog");
			GameHarness.Tap<OptionDialogController>(button);
			Player.RunFrames(30);
		}

		[Fact]
		public void NewsShowsTheServersNotices()
		{
			Assert.True(GameHarness.Start());
			OpenOptions("OnClickNewsButton");
			string screen = GameHarness.Screen();
			Assert.Contains("Welcome!", screen);
			Assert.Contains("Spring Closet Gacha", screen);
			Assert.Contains("1/1", screen);
		}

		[Fact]
		public void HelpShowsTheFaqAndComposesTheSupportMail()
		{
			Assert.True(GameHarness.Start());
			OpenOptions("OnClickHelp");
			Assert.Contains("Getting started", GameHarness.Screen());
			GameHarness.Tap<HelpListItemController>("OnClickButton");
			Player.RunFrames(30);
			Assert.Contains("How do I change clothes?", GameHarness.Screen());
			GameHarness.Tap<HelpDialogController>("SendFeedbackMailIdea");
			Assert.StartsWith("mailto:" + HelpDialogController.mailRecipient + "?subject=", Player.OpenedUrls.Last());
			// The platform id the server knows from the game's session.
			Assert.Contains(GameHarness.PlayerOnServer().Guid, Player.OpenedUrls.Last());
			Assert.NotEqual("", GameHarness.PlayerOnServer().Guid);
		}

		[Fact]
		public void FeedServerErrorShowsTheErrorDialog()
		{
			Assert.True(GameHarness.Start());
			GameHarness.WhileServerFails(OpenFeed);
			Assert.Contains("server error", GameHarness.Screen());
			Assert.Contains("500", GameHarness.Screen());
		}
	}
}
