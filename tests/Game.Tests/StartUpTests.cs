using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class StartUpTests
	{
		// A new device registers; the next start on it is a returning player's, whom the title tap takes to the last place.
		[Fact]
		public void NewDeviceRegistersAndTheNextStartTakesThePlayerBackToTheLastPlace()
		{
			int users = GameHarness.Server.Users.Count;
			string device = GameHarness.NewPlayer();
			Assert.Equal(users + 1, GameHarness.Server.Users.Count);

			Assert.True(GameHarness.Start(device));
			Assert.DoesNotContain("register", GameHarness.Log.ToString());
			Assert.Contains("Loading completed", GameHarness.Screen());
			// (What the last run's objects throw as the launch clears them is not this run's.)
			int logged = GameHarness.Log.ToString().Length;
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");
			Assert.Contains("[screen] TutMyRoom", GameHarness.Screen());
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString().Substring(logged));
			Assert.Equal(users + 1, GameHarness.Server.Users.Count);
		}

		[Fact]
		public void ServerErrorStopsTheStartUpWithItsReason()
		{
			GameHarness.Server.ErrorCodeForAll = 500;
			Assert.False(GameHarness.Start(maxFrames: 300, keepServerState: true));
			Assert.Contains("server error", GameHarness.Log.ToString() + GameHarness.Screen());
			// It stops at the error: the error's answer is not read as the player.
			SocialTests.NoException();
		}

		[Fact]
		public void UpdateNeededShowsTheNewVersionDialog()
		{
			GameHarness.Server.ErrorCodeForAll = 9999;
			Assert.False(GameHarness.Start(maxFrames: 300, keepServerState: true));
			Assert.Contains("新しいバージョンがあります", GameHarness.Screen());
		}

		[Fact]
		public void PastStopServiceDateShowsOnlyTheRefundDialog()
		{
			var server = GameHarness.Server;
			long stop = server.StopService;
			server.StopService = 1000;
			try
			{
				Assert.False(GameHarness.Start(maxFrames: 600));
			}
			finally
			{
				server.StopService = stop;
			}
			Assert.Contains("返金の受付に関して", GameHarness.Screen());
			Assert.Contains("サービス終了致しました。", GameHarness.Screen());
			Assert.DoesNotContain("Load AvatarCloset", GameHarness.Log.ToString());
		}

		[Fact]
		public void ServerNotRunningGivesTheErrorMessageNotACrash()
		{
			Assert.False(GameHarness.Start(serverUrl: "http://127.0.0.1:" + GameServer.Server.FreePort(), maxFrames: 300));
			// Before the HUD is loaded the code's error dialog only logs its message.
			Assert.Contains("端末の認証ができませんでした", GameHarness.Log.ToString());
		}
	}
}
