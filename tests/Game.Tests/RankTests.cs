using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Level-up, the ranking, fan rank and rank-up, played by typed commands.</summary>
	public class RankTests
	{
		/// <summary>The screen shows that text (the screen printed when not).</summary>
		static void Shows(string text)
		{
			string screen = GameHarness.Screen();
			Assert.True(screen.Contains(text), text + " not on\n" + screen);
		}

		[Fact]
		public void TheTutorialsXpShowsTheLevelUpWhoseRewardsStayAfterARestart()
		{
			string device = GameHarness.NewPlayer();
			// The tutorial's quests: the own room (10 xp), a top bought in the shop (20 xp) and the gacha draw (20 xp).
			GameHarness.Play(GameHarness.TheTutorial);
			GameHarness.Play("frames 900");
			Shows("xpText: Level2");
			Shows("levelPopupPrefab(Clone)/baseObject/_txtContent: レベルが 1 から 2 に上がりました！");
			Shows("_energyStatusCtrl/_txt: 体力：30 → 32");
			Shows("_diamondRewardCtrl/_txt: +5");
			GameHarness.Play("tap LevelUpPopupController.OnClickOK", "frames 900");
			Shows("starsText: 55");
			Shows("energyText: 72 / 32");   // 30, the gacha quest's 10 and the level's 32

			Assert.True(GameHarness.Start(device), GameHarness.Log.ToString());
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");
			Shows("xpText: Level2");
			Shows("starsText: 55");
			Shows("energyText: 72 / 32");
		}

		const string Ranking = "HudController/leaderboardController/_baseObject/leaderboardListCtrl/_parent/LeaderboardItem 1";

		[Fact]
		public void FollowFromTheRankingLikesEarnFansAndTheRankUpSharesATweet()
		{
			string device = GameHarness.NewDevice();
			using (var server = OwnServer.Start(device))
			{
				OwnServer.NewPlayer(device, server);
				int ann = OwnServer.OtherPlayerPosts(server, "Ann", "Ann says hi", "Ann again");
				var me = server.Users.Values.Single(u => u.Uid != ann);
				GameHarness.Play("tap HudController.ShowLeaderboardUI", "frames 60");
				Shows(Ranking + "/baseObject/_txtName: Ann");
				// A follow the server refuses shows the error and follows no one.
				server.ErrorCodeForAll = 500;
				GameHarness.Play("tap " + Ranking + " LeaderboardItemController.OnClickFollow", "frames 60");
				server.ErrorCodeForAll = 0;
				Shows("(エラーコード：500-500)");
				Assert.Empty(me.Followings);
				GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
					"tap HudController.HideCurrentShownHud", "frames 30");
				GameHarness.Play(OwnServer.FollowTheSecondOnTheRanking);
				Assert.Equal(new[] { ann }, me.Followings);

				// Two likes on Ann's posts give 50 fans each: 100 is rank 2 on the server, with its 10 diamonds, for both;
				// its popup shows, its reward received matches the server's, and its share opens a tweet.
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickFeedButton", "frames 60",
					"tap HudController/feedHudController/_feedListCtrl/_parent/FeedItem0 FeedContentController.OnClickLikeButton", "frames 60",
					"tap HudController/feedHudController/_feedListCtrl/_parent/FeedItem1 FeedContentController.OnClickLikeButton", "frames 200");
				Assert.Equal(100, me.Fans);
				Shows("rankingController/baseObject/txtCurrentFan: 100");
				Shows("rankUpPopupPrefab(Clone)/baseObject/_txtContent: おめでとう！ファンが100人を越えたよ☆");
				Shows("_currentRankUpItem/_txtRewardValue: +10");
				Assert.All(new[] { me, server.Users.Values.Single(u => u.Uid == ann) }, u => Assert.Equal((2, 60), (u.Rank, u.Diamond)));
				GameHarness.Play("tap HudController/popupHudBase/rankUpPopupPrefab(Clone)/baseObject/_currentRankUpItem RankUpItemPopupController.OnClickRecieve", "frames 30",
					"tap RankUpSNSPopupController.OnClickOK", "frames 30");
				var tweet = GameHarness.Find<TwitterUIController>();
				Assert.NotNull(tweet);
				string share = string.Format(GameHarness.Field<string>(RankingController.Instance, "twitterSNSShareMsg"), 100);
				Assert.StartsWith(share, GameHarness.Field<InputField>(tweet, "inputField").text);

				GameHarness.Play("tap TwitterUIController.OnClickCancelButton", "frames 30", "tap HudController.HideCurrentShownHud", "frames 30");
				GameHarness.PickUp();
				Shows("starsText: 60");

				// Unfollowing from the ranking asks first.
				GameHarness.Play("tap HudController.ShowLeaderboardUI", "frames 60",
					"tap " + Ranking + " LeaderboardItemController.OnClickUnFollow", "frames 30");
				Shows("Ann");
				GameHarness.Play("tap ContactPopupController.OnClickOK", "frames 60");
				Assert.Empty(me.Followings);
			}
		}
	}
}
