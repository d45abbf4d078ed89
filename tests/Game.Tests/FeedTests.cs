using System.Linq;
using System.Net.Http;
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
		static readonly HttpClient http = new HttpClient();

		/// <summary>A call to the stand-in server as another device (another player).</summary>
		static JsonNode Api(string device, string method, string path)
		{
			var req = new HttpRequestMessage(new HttpMethod(method), GameHarness.Server.BaseUrl + "/v1_5_1/" + path);
			req.Headers.Add("x-enishapp-deviceid", device);
			return JsonNode.Parse(http.Send(req).Content.ReadAsStringAsync().Result)["content"];
		}

		/// <summary>Registers another player with that name and lets them post; their uid.</summary>
		static int OtherPlayerPosts(string name, string text)
		{
			string device = System.Guid.NewGuid().ToString("N");
			int uid = (int)Api(device, "PUT", "register")["uid"];
			Api(device, "PUT", "account/user_name?name=" + name);
			Api(device, "POST", "bleeper/status?spot=off&text=" + System.Uri.EscapeDataString(text));
			return uid;
		}

		static GameServer.User Me()
		{
			return GameHarness.Server.Users.Values.Single(u => u.Uid == KwGameManager.Instance.PlayerInfo.UId);
		}

		static JsonArray MyPosts()
		{
			return Api(Me().Device, "GET", "bleeper/timeline/private").AsArray();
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
			((InputField)typeof(BleepUIController).GetField("inputField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bleep)).text = text;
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
			Me().Followings.Add(friend);
			OpenFeed();
			Assert.Contains("Ann says hi", GameHarness.Screen());

			GameHarness.Tap<FeedHudController>("OnClickBleeperButton");
			Bleep("Hello feed");
			Assert.Equal("Hello feed", (string)MyPosts().Single()["data"]["text"]);
			Assert.Contains("Hello feed", GameHarness.Screen());

			TapRow("Ann says hi", "OnClickLikeButton");
			Assert.Equal(1, (int)Api(Me().Device, "GET", "bleeper/timeline/user/" + friend)[0]["num_favorited"]);
			Assert.Contains(Row("Ann says hi").GetComponentsInChildren<Text>(), t => t.text == "1");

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
			Api(Me().Device, "POST", "bleeper/status?spot=off&text=mine");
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
			Me().Followings.Add(friend);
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
		}

		[Fact]
		public void FeedServerErrorShowsTheErrorDialog()
		{
			Assert.True(GameHarness.Start());
			GameHarness.Server.ErrorCodeForAll = 500;
			try
			{
				OpenFeed();
			}
			finally
			{
				GameHarness.Server.ErrorCodeForAll = 0;
			}
			Assert.Contains("server error", GameHarness.Screen());
			Assert.Contains("500", GameHarness.Screen());
		}
	}
}
