using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>Timed events (J31), tutorials (J32), the action log and resync (J34), debug tools (J35).</summary>
	public class EventsTests
	{
		const string Shop = "Shibuya_Cafe_1_event";

		/// <summary>A player past the tutorial goes into their room: the HUD and the scene-change checks run.</summary>
		static string EnterGame(string device = null)
		{
			device = device ?? GameHarness.NewDevice();
			NewProcess();
			Assert.True(GameHarness.Start(device));
			pellaNo.gtVariableTable.SetValue("tutorial_end", 1);
			pellaNo.Manager.gtGameManager.StartSceneTransition("Shibuya_Building_3");
			Player.RunFrames(100);
			Assert.Equal("Shibuya_Building_3", Application.loadedLevelName);
			return device;
		}

		/// <summary>The event manager is a static made once a process, its polling on the game of that time: a new game here is a new process.</summary>
		static void NewProcess()
		{
			foreach (string field in new[] { "instance", "nowEventImproveManager" })
				GameHarness.SetStatic(typeof(GameEventManager), field, null);
		}

		static bool DebugMenuShown()
		{
			return Player.FindComponents("DebugMenu").OfType<DebugMenu>().Any(m => m.gameObject.activeInHierarchy);
		}

		static ModalDialogController Dialog(string title)
		{
			return Player.FindComponents("ModalDialogController").OfType<ModalDialogController>()
				.FirstOrDefault(m => m.parentObject.activeInHierarchy && m.titleText.text == title);
		}

		// J31: the running improve event opens its list on the scene change, its card opens the event's page, and
		// the page's like reaches the event once the player has accepted its start.
		[Fact]
		public void RunningEventShowsOnSceneChangeAndItsPageTakesALike()
		{
			EnterGame();
			Assert.Contains("_txtEventType: イベント", GameHarness.Screen());
			Assert.Equal(1, GameEventImproveManager.GetImproveValue());

			GameHarness.Tap<EventItemController>("OnClickDetail");
			Player.RunFrames(60);
			var page = GameHarness.Find<UniWebView>();
			Assert.EndsWith("/s/feature/improve_cafe/play.html", page.url);
			Assert.Contains("GET /assets/s/feature/improve_cafe/play.html", GameHarness.Server.Log);

			pellaNo.gtVariableTable.SetValue("event_improve", 2);   // the start accepted, as the event's opening chat sets it
			page.ReceivedMessage("uniwebview://PostFeatureLike?event_key=improve_cafe&shop_id=1");
			Assert.Equal(10, GameEventManager.ImproveInstance.GetShopInviteCallStatus(1));
		}

		[Fact]
		public void LikeBeforeTheEventStartIsAcceptedIsIgnored()
		{
			EnterGame();
			GameHarness.Tap<EventItemController>("OnClickDetail");
			Player.RunFrames(60);
			GameHarness.Find<UniWebView>().ReceivedMessage("uniwebview://PostFeatureLike?event_key=improve_cafe&shop_id=1");
			Assert.Equal(0, GameEventManager.ImproveInstance.GetShopInviteCallStatus(1));
		}

		[Fact]
		public void EventListOpensByItselfOncePerEvent()
		{
			EnterGame();
			// The improve event's list, then the vacation event's at the next place.
			for (int i = 0; i < 2; i++)
			{
				GameHarness.Tap<EventViewController>("OnClickClose");
				Player.RunFrames(30);
				Assert.Null(GameHarness.Find<EventViewController>());
				pellaNo.Manager.gtGameManager.StartSceneTransition("TutMyRoom");
				Player.RunFrames(100);
				Assert.Equal("TutMyRoom", Application.loadedLevelName);
			}
			Assert.Null(GameHarness.Find<EventViewController>());
		}

		// J31: at regular level 2 the walkway to the cafe also leads to the event's shop; there Ken's event project,
		// its three customers served, gives the event's EP on the server, whose result the clear popup shows and whose
		// status then has the shop's points; the shop's back button returns to the place before.
		[Fact]
		public void EventProjectAtItsShopGivesEPAndShowsTheClearResult()
		{
			EnterGame();
			pellaNo.gtVariableTable.SetValue("event_improve", 2);
			GameHarness.PlayerOnServer().FeaturePoints["improve_cafe/1"] = 20;
			GameEventManager.ImproveInstance.UpdateStatus();
			Player.RunFrames(20);
			pellaNo.Manager.gtGameManager.StartSceneTransition("Shibuya_Building_3");
			GameHarness.Arrived("Shibuya_Building_3");
			Player.Call(GameObject.Find("toCafe").GetComponentInChildren<pellaNo.UI.gtButton>(), "OnClick");
			Player.RunFrames(30);
			var entry = Player.FindComponents("MoveUIContentController").Cast<MoveUIContentController>()
				.Single(e => e.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == "Corner Cafe (Regulars Week)"));
			Player.Call(entry, "OnClick");
			GameHarness.Arrived(Shop);

			GameHarness.Say(GameObject.Find("npc01").GetComponentInChildren<KwChatUIObject>(), "Let's serve!");
			var task = GameObject.Find("task_event_serve").GetComponentsInChildren<KwTaskUIObject>().Single(t => t.gameObject.activeInHierarchy);
			for (int i = 0; i < 4; i++)
			{
				Player.Call(task, "OnClick");
				Player.RunFrames(30);
			}
			GameHarness.PickUpRewards(300);

			Assert.Equal(10, GameHarness.PlayerOnServer().FeaturePoints["improve_cafe"]);
			var popup = GameHarness.Find<EventClearPopupController>();
			Assert.Equal("improve_cafe", popup.GetEventKey());
			Assert.Contains("30/50", GameHarness.Screen());

			GameEventManager.ImproveInstance.UpdateStatus();
			Player.RunFrames(20);
			Assert.Equal(30, GameEventManager.ImproveInstance.GetShopPoint(1));
			GameHarness.Tap<TransitionButtonController>("LoadPreviousLocation");
			GameHarness.Arrived("Shibuya_Building_3");
		}

		// J31: the event's status comes from the player's state on the server; an event shop scene opens from
		// regular level 2 (20 points in the master's steps).
		[Fact]
		public void EventShopOpensOnlyFromRegularLevelTwoOfTheServerStatus()
		{
			EnterGame();
			pellaNo.gtVariableTable.SetValue("event_improve", 2);
			GameHarness.PlayerOnServer().FeaturePoints["improve_cafe/1"] = 10;
			GameEventManager.ImproveInstance.UpdateStatus();
			Player.RunFrames(20);
			Assert.Equal(10, GameEventManager.ImproveInstance.GetShopPoint(1));
			Assert.False(GameEventManager.Instance.CheckEventSceneEnterable(Shop));

			GameHarness.PlayerOnServer().FeaturePoints["improve_cafe/1"] = 25;
			GameEventManager.ImproveInstance.UpdateStatus();
			Player.RunFrames(20);
			Assert.Equal(25, GameEventManager.ImproveInstance.GetShopPoint(1));
			Assert.True(GameEventManager.Instance.CheckEventSceneEnterable(Shop));
			Assert.False(HudController.GetInstance().LoadingObj.gameObject.activeSelf);
		}

		[Fact]
		public void EventStatusServerErrorShowsTheErrorDialog()
		{
			EnterGame();
			GameHarness.WhileServerFails(() =>
			{
				GameEventManager.ImproveInstance.UpdateStatus();
				Player.RunFrames(20);
			});
			Assert.NotNull(Dialog("エラー"));
			Assert.Contains("500-500", GameHarness.Screen());
			Assert.False(HudController.GetInstance().LoadingObj.gameObject.activeSelf);
		}

		// J32: a directive tutorial shows its title and fetches its picture, once for its type; one given by its URL every time.
		[Fact]
		public void DirectiveTutorialShowsItsPageOnceByTypeButByUrlAlways()
		{
			EnterGame();
			HudController.GetInstance().ShowDirectiveTutorialByType(DirectiveTutorialType.Follow);
			Player.RunFrames(30);
			var dialog = GameHarness.Find<DirectiveTutorialDialogController>();
			Assert.True(dialog.gameObject.activeSelf);
			Assert.Contains("フォロー", GameHarness.Screen());
			Assert.Contains("GET /assets/s/directivetutorial/follow.jpg", GameHarness.Server.Log);
			Player.Call(dialog, "OnClickCloseButton");
			Player.RunFrames(30);
			Assert.False(dialog.gameObject.activeSelf);

			HudController.GetInstance().ShowDirectiveTutorialByType(DirectiveTutorialType.Follow);
			Player.RunFrames(30);
			Assert.False(dialog.gameObject.activeSelf);

			HudController.GetInstance().ShowDirectiveTutorialByURL("/s/directivetutorial/photobooth.jpg", "");
			Player.RunFrames(30);
			Assert.True(dialog.gameObject.activeSelf);
			Assert.Equal("物語の進め方", dialog.title.text);
			Assert.Contains("GET /assets/s/directivetutorial/photobooth.jpg", GameHarness.Server.Log);
		}

		// J34: a server error on the action log restarts the game: sync, wipe the queue, quit.
		[Fact]
		public void ActionLogServerErrorSyncsAndQuits()
		{
			EnterGame();
			GameHarness.Server.ErrorCodeForAll = 500;
			KwActionService.GetInstance().AddOpenAction("shop_counter");
			KwActionService.GetInstance().PostAction();
			Player.RunFrames(30);
			GameHarness.Server.ErrorCodeForAll = 0;
			var dialog = Dialog("通信障害");
			Assert.NotNull(dialog);
			Assert.Contains("shop_counter", PlayerPrefs.GetString("actionQueue"));
			Assert.DoesNotContain(GameHarness.PlayerOnServer().Actions, a => (string)a["related_id"] == "shop_counter");

			Player.Call(dialog, "OnClickOKButton");
			Player.RunFrames(300);
			Assert.Equal("POST /v1_5_1/global/sync", GameHarness.Server.Log.Last(l => l.Contains("/v1_5_1/")));
			Assert.True(Player.QuitRequested);
			Assert.Equal("", PlayerPrefs.GetString("actionQueue"));
		}

		// J35: in a debug build D+B switches the debug menu; a release build has none.
		[Fact]
		public void DebugMenuSwitchesOnlyInDebugBuilds()
		{
			Player.IsDebugBuild = true;
			try
			{
				EnterGame();
				Assert.False(DebugMenuShown());
				SwitchWithDB();
				Assert.True(DebugMenuShown());
			}
			finally
			{
				Player.IsDebugBuild = false;
			}

			EnterGame();
			SwitchWithDB();
			Assert.False(DebugMenuShown());
		}

		// D and B held for a frame (the game manager checks them each frame).
		static void SwitchWithDB()
		{
			DeviceInput.HoldKeysForFrame(KeyCode.D, KeyCode.B);
			Player.RunFrames(2);
		}
	}
}
