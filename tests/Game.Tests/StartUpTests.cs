using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class StartUpTests
	{
		[Fact]
		public void NewDeviceRegistersAndASecondStartFindsItRegistered()
		{
			string device = GameHarness.NewDevice();
			int users = GameHarness.Server.Users.Count;
			Assert.True(GameHarness.Start(device));
			Assert.Contains("register", GameHarness.Log.ToString());
			Assert.Equal(users + 1, GameHarness.Server.Users.Count);
			Assert.Contains("Loading completed", GameHarness.Screen());

			Assert.True(GameHarness.Start(device));
			Assert.DoesNotContain("register", GameHarness.Log.ToString());
			Assert.Equal(users + 1, GameHarness.Server.Users.Count);
		}

		// A returning player is taken on to the last place by the start-up: a tap on the title meanwhile starts nothing.
		[Fact]
		public void ReturningPlayersTitleTapLeavesThemOnTheirWayToTheLastPlace()
		{
			string device = GameHarness.RegisterOnNewDevice();
			Assert.True(GameHarness.Start(device));
			GameHarness.Tap<KwProjectLoadScene>("OnTapScreen");
			GameHarness.Arrived("TutMyRoom");
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

		[Fact]
		public void ServerErrorStopsTheStartUpWithItsReason()
		{
			GameHarness.Server.ErrorCodeForAll = 500;
			Assert.False(GameHarness.Start(maxFrames: 300, keepServerState: true));
			Assert.Contains("server error", GameHarness.Log.ToString() + GameHarness.Screen());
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
