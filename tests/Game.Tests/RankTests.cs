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
		/// <remarks>Given the device of a player who quit, that player starts again (their record found by the device).</remarks>
		void Arrive(Action<GameServer.User> setup = null, string device = null)
		{
			if (device == null)
			{
				user = GameHarness.ReturningPlayer(setup);
				return;
			}
			user = Me();
			if (setup != null) setup(user);
			GameHarness.StartInTheTutorialRoom(device);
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

		/// <summary>The fan and star clips play to their ends (their end events).</summary>
		static void StarClipEnds()
		{
			Player.RunFrames(90);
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
			GameHarness.CloseQuestClearPopup();
			GameHarness.PickUpRewards(200);

			Assert.Equal(55, user.Xp);
			Assert.Equal(2, user.Level);
			Assert.Equal(2, KwGameManager.Instance.PlayerInfo.Level);
			string screen = GameHarness.Screen();
			Assert.Contains("xpText: Level2", screen);
			Assert.Contains("_txtContent: レベルが 1 から 2 に上がりました！", screen);
			Assert.Contains("体力：30 → 32", screen);
			Assert.Contains("_diamondRewardCtrl/_txt: +5", screen);

			int diamond = KwGameManager.Instance.PlayerInfo.Diamond;
			GameHarness.Tap<LevelUpPopupController>("OnClickOK");
			Player.RunFrames(60);
			GameHarness.PickUpRewards(200);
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
			string share = string.Format(GameHarness.Field<string>(RankingController.Instance, "twitterSNSShareMsg"), 100);
			Assert.StartsWith(share, GameHarness.Field<InputField>(tweet, "inputField").text);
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

		/// <summary>Registers another player (another device) with that name, and gives them that fan count; their uid.</summary>
		static int OtherPlayer(string name, int fans)
		{
			var other = GameHarness.OtherPlayer(name);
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
			return GameHarness.Field<Button>(Row(name), button);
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
			GameHarness.WhileServerFails(() => TapRow("Eve", "_btnFollow"));
			Assert.Contains("server error", GameHarness.Screen());
			Assert.DoesNotContain(eve, Me().Followings);
			Assert.True(RowButton("Eve", "_btnFollow").gameObject.activeSelf);
		}
	}
}
