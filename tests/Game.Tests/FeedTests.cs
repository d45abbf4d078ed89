using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The feed, played by typed commands.</summary>
	public class FeedTests
	{
		const string Rows = "HudController/feedHudController/_feedListCtrl/_parent/";
		const string Bleep = "HudController/popupParent/bleepPrefab(Clone)/baseObject/inputField";

		/// <summary>The screen shows that text (the screen printed when not).</summary>
		static void Shows(string text)
		{
			string screen = GameHarness.Screen();
			Assert.True(screen.Contains(text), text + " not on\n" + screen);
		}

		[Fact]
		public void PostLikeReplyFriendTimelineAndDeleteOnTheFeed()
		{
			string device = GameHarness.NewDevice();
			using (var server = OwnServer.Start(device))
			{
				OwnServer.NewPlayer(device, server);
				int ann = OwnServer.OtherPlayerPosts(server, "Ann", "Ann says hi");
				var me = server.Users.Values.Single(u => u.Uid != ann);
				// A server error on opening the feed shows its dialog.
				server.ErrorCodeForAll = 500;
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickFeedButton", "frames 30");
				Shows("(エラーコード：500-500)");
				server.ErrorCodeForAll = 0;
				GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
					"tap HudController.HideCurrentShownHud", "frames 30");

				// Ann is followed from the ranking; her post shows on the feed.
				GameHarness.Play(OwnServer.FollowTheSecondOnTheRanking);
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickFeedButton", "frames 60",
					// an empty post sends nothing; a typed one is posted
					"tap FeedHudController.OnClickBleeperButton", "frames 30",
					"tap HudController/popupParent/bleepPrefab(Clone) BleepUIController.OnChangeSwitchLocation false",
					"tap BleepUIController.OnClickBleepButton", "frames 30");
				Assert.Single(server.Log, l => l.StartsWith("POST /v1_5_1/bleeper/status"));   // Ann's only
				GameHarness.Play("type " + Bleep + " Hello feed from me", "tap BleepUIController.OnClickBleepButton", "frames 60");
				Shows(Rows + "FeedItem0/baseObject/_txtDetailText: Hello feed from me");
				Shows(Rows + "FeedItem1/baseObject/_txtDetailText: Ann says hi");

				// Liking one's own post is refused; Ann's is liked and gives fans to both.
				GameHarness.Play("tap " + Rows + "FeedItem0 FeedContentController.OnClickLikeButton", "frames 30");
				Shows("自分のつぶやきにイイネ！はできません");
				GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
					"tap " + Rows + "FeedItem1 FeedContentController.OnClickLikeButton", "frames 60");
				Shows(Rows + "FeedItem1/baseObject/_txtBtnLikeTotal: 1");
				Assert.Equal(50, me.Fans);
				Assert.Equal(50, server.Users.Values.Single(u => u.Uid == ann).Fans);

				// A reply mentions Ann; her timeline shows her posts only.
				GameHarness.Play("tap " + Rows + "FeedItem1 FeedContentController.OnClickReplyButton", "frames 30",
					"type " + Bleep + " Hi Ann, thanks!", "tap BleepUIController.OnClickBleepButton", "frames 60");
				Shows(Rows + "FeedItem0/baseObject/_txtDetailText: Hi Ann, thanks!");
				GameHarness.Play("tap " + Rows + "FeedItem0 FeedContentController.OnClickDetailButton", "frames 60");
				Shows("_feedDetailCtrl/baseObject/_txtMention: Ann");
				GameHarness.Play("tap " + Rows + "FeedItem2 FeedContentController.OnClickFriend", "frames 60");
				string timeline = string.Join("\n", GameHarness.Screen().Split('\n').Where(l => l.Contains("_friendTimelinePrefab")));
				Assert.Contains("Ann says hi", timeline);
				Assert.DoesNotContain("Hello feed", timeline);

				// The first post is deleted after its confirmation.
				GameHarness.Play("tap FeedFriendTimelineController.OnCloseView", "frames 60",
					"tap " + Rows + "FeedItem1 FeedContentController.OnClickDeleteButton", "frames 30",
					"tap CommonPopupController.OnClickOK", "frames 60");
				Assert.DoesNotContain("Hello feed from me", GameHarness.Screen());
				Shows("Hi Ann, thanks!");
			}
		}
	}

	/// <summary>
	/// A stand-in server of the test's own, as the start runs one: it keeps its state and reads an operator's settings
	/// in the device's folder, and has no players of other tests, so list rows come in a known order.
	/// </summary>
	internal static class OwnServer
	{
		/// <summary>Its server on that port (a free one by default), as a second start of the start has it again.</summary>
		public static GameServer.Server Start(string dir, string settings = null, int port = 0)
		{
			if (settings != null) File.WriteAllText(Path.Combine(dir, "server-settings.json"), settings);
			var server = new GameServer.Server(port) { StateFile = Path.Combine(dir, "server-state.json") };
			server.Start();
			return server;
		}

		/// <summary>A new player on that device and server, by the typed lines of GameHarness.NewPlayer.</summary>
		public static void NewPlayer(string device, GameServer.Server server)
		{
			Assert.True(GameHarness.Start(device, server.BaseUrl), GameHarness.Log.ToString());
			GameHarness.Play(GameHarness.ToTheFirstRoom);
			GameHarness.Play(GameHarness.WelcomeChat);
		}

		/// <summary>A returning player starts the game again on that device and taps the title.</summary>
		public static void Restart(string device, string serverUrl)
		{
			Assert.True(GameHarness.Start(device, serverUrl), GameHarness.Log.ToString());
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");
		}

		/// <summary>Another phone registers with that name and posts those texts; its uid.</summary>
		public static int OtherPlayerPosts(GameServer.Server server, string name, params string[] texts)
		{
			var other = GameHarness.OtherPlayer(name, server);
			foreach (string text in texts) GameHarness.Api(other.Device, "POST", "bleeper/status?spot=off&text=" + Uri.EscapeDataString(text), server);
			return other.Uid;
		}

		/// <summary>The ranking opened, the player below the first (the other phone, on a fresh server) followed.</summary>
		public static readonly string[] FollowTheSecondOnTheRanking =
		{
			"tap HudController.ShowLeaderboardUI", "frames 60",
			"tap HudController/leaderboardController/_baseObject/leaderboardListCtrl/_parent/LeaderboardItem 1 LeaderboardItemController.OnClickFollow", "frames 60",
			"tap HudController.HideCurrentShownHud", "frames 30",
		};
	}
}
