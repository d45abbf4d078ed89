using System;
using System.Linq;
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Level-up, fan rank and rank-up, and follow/unfollow from the leaderboard (J22).</summary>
	public class RankTests
	{
		GameServer.User user;

		/// <summary>A registered player (avatar made before) starts again with that server state and arrives in the tutorial room.</summary>
		void Arrive(Action<GameServer.User> setup = null, string device = null)
		{
			if (device == null)
			{
				device = GameHarness.NewDevice();
				Assert.True(GameHarness.Start(device));
				PlayerPrefs.SetInt("IsNotRegister", 0);
				PlayerPrefs.Save();
			}
			user = GameHarness.Server.Users[pellaNo.Utilities.gtDevice.DeviceGUID];
			if (setup != null) setup(user);
			Assert.True(GameHarness.Start(device));
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "TutMyRoom" && gtGameManager.currentLocation != null, 600));
			Player.RunFrames(60);
		}

		static string Shown(Component c)
		{
			return string.Join(" | ", c.GetComponentsInChildren<Text>().Select(t => t.text));
		}

		/// <summary>The player's fan total changes while playing (as a like's answer or a quest's fan bonus sets it).</summary>
		static void FansBecome(int fans)
		{
			KwGameManager.Instance.PlayerInfo.TotalFan = fans;
			Player.RunFrames(10);
		}

		/// <summary>The star clip's end event.</summary>
		static void StarClipEnds()
		{
			Player.Call(RankingController.Instance.starAnimeCtrl, "FinishStarAnime");
			Player.RunFrames(30);
		}

		[Fact]
		public void QuestXpPastTheLevelThresholdShowsTheLevelUpPopupAndItsOkGivesTheRewards()
		{
			Arrive(u => u.Xp = 45);
			var bubble = GameObject.Find("npc01").GetComponentInChildren<KwChatUIObject>();
			for (int i = 0; i < 3; i++)
			{
				Player.Call(bubble, "OnClick");
				Player.RunFrames(30);
			}
			Player.Call(GameObject.Find("npc01").GetComponentsInChildren<KwChatOptionUIObject>().First(), "OnClick");
			Player.RunFrames(60);
			Player.Call(GameObject.Find("toRoom").GetComponentInChildren<pellaNo.UI.gtButton>(), "OnClick");
			Assert.True(Player.RunUntil(() => gtGameManager.currentLocation != null && gtGameManager.currentLocation.SceneName == "Shibuya_Building_3", 600));
			Player.RunFrames(60);
			// The room quest's clear popup pays 10 xp: 55, past level 2's 50.
			GameHarness.Tap<QuestClearPopupController>("OnCompleteShow");
			Player.RunFrames(60);
			GameHarness.Tap<QuestClearPopupController>("OnClickOK");
			Player.RunFrames(60);
			foreach (var pickup in Player.FindComponents("ExampleRewardObject"))
				Player.Call(pickup, "Trigger");
			Player.RunFrames(200);

			Assert.Equal(55, user.Xp);
			Assert.Equal(2, user.Level);
			Assert.Equal(2, KwGameManager.Instance.PlayerInfo.Level);
			string screen = GameHarness.Screen();
			Assert.Contains("xpText: Level2", screen);
			Assert.Contains("_txtContent: レベルが 1 から 2 に上がりました！", screen);
			Assert.Contains("体力：30 → 32", screen);
			Assert.Contains("_diamondRewardCtrl/_txt: +5", screen);

			int diamond = KwGameManager.Instance.PlayerInfo.Diamond;
			GameHarness.Tap<LevelUpPopupController>("OnCompleteExpand");   // the popup clip's event
			GameHarness.Tap<LevelUpPopupController>("OnClickOK");
			Player.RunFrames(60);
			foreach (var pickup in Player.FindComponents("ExampleRewardObject"))
				Player.Call(pickup, "Trigger");
			Player.RunFrames(200);
			Assert.Equal(diamond + 5, KwGameManager.Instance.PlayerInfo.Diamond);
			Assert.Null(GameHarness.Find<LevelUpPopupController>());
			Assert.DoesNotContain("上がりました", GameHarness.Screen());
		}

		[Fact]
		public void FansPastTheRankThresholdShowTheRankUpAndItsShareOpensTheTweet()
		{
			Arrive(u => u.Fans = 90);
			Assert.Contains("rankingController/txtCurrentFan: 90", GameHarness.Screen());

			FansBecome(120);
			StarClipEnds();
			Assert.Equal(2, KwGameManager.Instance.PlayerInfo.Rank);
			string popup = Shown(GameHarness.Find<RankUpPopupController>());
			Assert.Contains("おめでとう！ファンが100人を越えたよ☆", popup);
			Assert.Contains("+10", popup);   // rank 2's reward: 10 diamonds

			GameHarness.Tap<RankUpPopupController>("OnClickOK");
			Player.RunFrames(30);
			Assert.Null(GameHarness.Find<RankUpPopupController>());
			GameHarness.Tap<RankUpSNSPopupController>("OnClickOK");
			Player.RunFrames(30);
			Assert.Null(GameHarness.Find<RankUpSNSPopupController>());
			var tweet = GameHarness.Find<TwitterUIController>();
			Assert.NotNull(tweet);
			Assert.StartsWith("【MIRAMIRA】でファンが100人を越えたよ☆", ((InputField)typeof(TwitterUIController).GetField("inputField",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(tweet)).text);
		}

		[Fact]
		public void TheHighestRankStaysAcrossStartsAndRegainingItShowsNoRankUpAndClosingTheShareTweetsNothing()
		{
			Arrive(u => u.Fans = 90);
			FansBecome(600);   // rank 3 (500 to 1499)
			StarClipEnds();
			Assert.Contains("ファンが500人を越えたよ☆", Shown(GameHarness.Find<RankUpPopupController>()));
			GameHarness.Tap<RankUpPopupController>("OnClickOK");
			Player.RunFrames(30);
			GameHarness.Tap<RankUpSNSPopupController>("OnClickClose");
			Player.RunFrames(30);
			Assert.Null(GameHarness.Find<RankUpSNSPopupController>());
			Assert.Null(GameHarness.Find<TwitterUIController>());
			Assert.Equal(3, PlayerPrefs.GetInt(RankingController.CURRENT_HIGHEST_RANK));

			// The player quits; fans lost on the server show on the next start, and winning them back is no new rank.
			string device = Path();
			Player.Quit();
			Arrive(u => u.Fans = 50, device);
			Assert.Contains("rankingController/txtCurrentFan: 50", GameHarness.Screen());
			FansBecome(700);
			StarClipEnds();
			Assert.Null(GameHarness.Find<RankUpPopupController>());
			Assert.Equal(3, PlayerPrefs.GetInt(RankingController.CURRENT_HIGHEST_RANK));
		}

		static string Path()
		{
			return System.IO.Path.GetDirectoryName(Application.persistentDataPath);
		}

		static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

		/// <summary>Registers another player (another device) with that name, and gives them that fan count; their uid.</summary>
		static int OtherPlayer(string name, int fans)
		{
			string device = Guid.NewGuid().ToString("N");
			foreach (var call in new[] { "PUT register", "PUT account/user_name?name=" + name })
			{
				var req = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(call.Split(' ')[0]), GameHarness.Server.BaseUrl + "/v1_5_1/" + call.Split(' ')[1]);
				req.Headers.Add("x-enishapp-deviceid", device);
				http.Send(req).EnsureSuccessStatusCode();
			}
			var other = GameHarness.Server.Users.Values.Single(u => u.Device == device);
			other.Fans = fans;
			return other.Uid;
		}

		static LeaderboardItemController Row(string name)
		{
			return Player.FindComponents("LeaderboardItemController").OfType<LeaderboardItemController>()
				.First(r => r.GetComponentsInChildren<Text>().Any(t => t.text == name));
		}

		static Button RowButton(string name, string button)
		{
			return (Button)typeof(LeaderboardItemController).GetField(button, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Row(name));
		}

		static void TapRow(string name, string button)
		{
			RowButton(name, button).onClick.Invoke();
			Player.RunFrames(30);
		}

		static GameServer.User Me()
		{
			return GameHarness.Server.Users[pellaNo.Utilities.gtDevice.DeviceGUID];
		}

		[Fact]
		public void PlayerFollowsAndUnfollowsARankedPlayerFromTheLeaderboard()
		{
			Assert.True(GameHarness.Start());
			int dee = OtherPlayer("Dee", 800);
			GameHarness.Tap<HudController>("ShowLeaderboardUI");
			Player.RunFrames(30);
			Assert.True(RowButton("Dee", "_btnFollow").gameObject.activeSelf);

			TapRow("Dee", "_btnFollow");
			Assert.Contains(dee, Me().Followings);
			Assert.True(RowButton("Dee", "_btnUnfollow").gameObject.activeSelf);
			Assert.False(RowButton("Dee", "_btnFollow").gameObject.activeSelf);

			// Unfollowing asks first: cancel keeps the follow, OK removes it.
			TapRow("Dee", "_btnUnfollow");
			Assert.Contains("Dee", Shown(GameHarness.Find<ContactPopupController>()));
			GameHarness.Tap<ContactPopupController>("OnClickCancel");
			Player.RunFrames(30);
			Assert.Contains(dee, Me().Followings);
			TapRow("Dee", "_btnUnfollow");
			GameHarness.Tap<ContactPopupController>("OnClickOK");
			Player.RunFrames(30);
			Assert.DoesNotContain(dee, Me().Followings);
			Assert.True(RowButton("Dee", "_btnFollow").gameObject.activeSelf);
		}

		[Fact]
		public void FollowRefusedByTheServerShowsTheErrorAndKeepsTheFollowButton()
		{
			Assert.True(GameHarness.Start());
			int eve = OtherPlayer("Eve", 700);
			GameHarness.Tap<HudController>("ShowLeaderboardUI");
			Player.RunFrames(30);
			GameHarness.Server.ErrorCodeForAll = 500;
			try
			{
				TapRow("Eve", "_btnFollow");
			}
			finally
			{
				GameHarness.Server.ErrorCodeForAll = 0;
			}
			Assert.Contains("server error", GameHarness.Screen());
			Assert.DoesNotContain(eve, Me().Followings);
			Assert.True(RowButton("Eve", "_btnFollow").gameObject.activeSelf);
		}
	}
}
