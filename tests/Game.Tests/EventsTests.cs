using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Played by typed commands: timed events, tutorials, local notifications, the save, the
	/// action log and resync.
	/// </summary>
	public class EventsTests
	{
		const string Phone = "HudController/phone_chat_window/phoneBubble";

		static GameServer.User Me()
		{
			return GameHarness.PlayerOnServer();
		}

		// Ken's phone call (the phone rings one of the calls due: Yui's is answered until Ken's comes)
		// accepts the improve event and takes the player to its shop; Ken's event project there, three regulars served,
		// gives the event's EP on the server and ends with the event's clear popup; the shop's back button returns.
		[Fact]
		public void KensCallTakesThePlayerToTheEventShopWhoseProjectEndsWithTheEventClearPopup()
		{
			KensCallAccepted();
			Assert.Equal(2, GameEventImproveManager.GetImproveValue());
			Assert.Contains("[screen] Shibuya_Cafe_1_event", GameHarness.Screen());

			GameHarness.Play("tap npc01/chat_window_canvas/chatPrefab(Clone) KwChatUIObject.OnClick", "frames 30",
				"tap npc01/chat_window_canvas/chatPrefab(Clone)/optionsButtonContainer/chatOptionBtnPrefab(Clone) KwChatOptionUIObject.OnClick", "frames 60");
			for (int i = 0; i < 4; i++)
				GameHarness.Play("tap task_event_serve/UICanvas/task_object KwTaskUIObject.OnClick", "frames 30");
			GameHarness.PickUp();

			Assert.Equal("event_improve_cafe", (string)Me().Actions.Last(a => (string)a["type"] == "pf")["related_id"]);
			Assert.Equal(10, Me().FeaturePoints["improve_cafe"]);
			Assert.Equal("improve_cafe", GameHarness.Find<EventClearPopupController>().GetEventKey());
			Assert.Contains("eventClearPopupPrefab(Clone)/baseObject/_EPPoint: 10", GameHarness.Screen());
			Assert.Contains("eventClearPopupPrefab(Clone)/baseObject/_NowPointValue: 10/50", GameHarness.Screen());
			GameHarness.Play("tap TransitionButtonController.LoadPreviousLocation", "frames 400");
			Assert.Contains("[screen] Shibuya_Cafe_1", GameHarness.Screen());
		}

		/// <summary>A new player at the cafe answers the phone until Ken's call comes, and accepts it.</summary>
		static void KensCallAccepted()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play(GameHarness.ToTheCafe);
			for (int i = 0; i < 20 && !GameHarness.Screen().Contains("I'm in!"); i++)
			{
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickPhoneButton", "frames 30");
				if (!GameHarness.Screen().Contains(Phone)) continue;
				GameHarness.Play("tap " + Phone + " KwChatUIObject.OnClick", "frames 30");
				if (GameHarness.Screen().Contains("Not yet!"))
					GameHarness.Play("tap " + Phone + "/optionsButtonContainer/chatOptionBtnPrefab(Clone) KwChatOptionUIObject.OnClick", "frames 60");
			}
			// The phone's chat drops a pick within a whole second of its last (Yui's answer).
			GameHarness.Play("frames 60", "tap " + Phone + "/optionsButtonContainer/chatOptionBtnPrefab(Clone)[1] KwChatOptionUIObject.OnClick", "frames 400");
		}

		// The event page's links, followed by their text. After Ken's call is accepted, its LIKE sets the
		// shop's invite status to 10; its gift-box link opens the gift box and closes the page.
		[Fact]
		public void TheEventPagesLikeLinkSetsTheShopsInviteStatusAndItsGiftBoxLinkOpensTheGiftBox()
		{
			KensCallAccepted();
			GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickEventButton", "frames 60",
				"tap HudController/popupParent/eventViewPrefab(Clone)/baseObject/contentTop/prefab(Clone)[1] EventItemController.OnClickDetail", "frames 60");
			Assert.Contains("    link LIKE: uniwebview://PostFeatureLike?event_key=improve_cafe&shop_id=1", GameHarness.Screen());
			// After a refresh of the page, each link is taken once.
			GameHarness.Play("tap EventDetailPopupController.OnClickRefresh", "frames 30", "link LIKE", "frames 30");
			Assert.Single(Regex.Matches(GameHarness.Log.ToString(), "SetShopInviteCallStatus id: 1 , status: 10"));
			GameHarness.Play("link Gift box", "frames 60");
			Assert.NotNull(GameHarness.Find<GiftBoxDialogController>());
			SocialTests.NoException();
			Assert.DoesNotContain("[web view]", GameHarness.Screen());
		}

		// The tutorial's quests (a top bought, the tutorial draw) end with the photo studio's directive
		// tutorial and the tutorial's end, after which the running events' list opens on the next place, its card
		// opening the event's page.
		[Fact]
		public void TutorialQuestsEndWithTheirDirectiveTutorialAndTheEventListOpensAfterwards()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play("tap HudController.OnClickShopButton", "frames 120", "tap ShopScreenController.OnClickCategoryTab tops", "frames 30",
				"tap ShopContentButtonController.OnClickAction", "frames 30", "tap ShopContentButtonController.OnClickBuy", "frames 30",
				"tap ShopConfirmMessage.OnClickYes", "frames 60", "tap HudController/yesNoModalDialog ModalDialogController.OnClickCancelButton", "frames 30",
				"tap ShopScreenController.OnClickDoneButton", "frames 400");
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickGachaButton", "frames 30",
				"tap GachaContentsController.OnClickGachaButton", "frames 360", "tap HudController.HideCurrentShownHud", "frames 60");
			Assert.Contains("\"Try the gacha\" をクリアしました", GameHarness.Screen());
			Assert.Null(GameHarness.Find<EventViewController>());
			GameHarness.Play(GameHarness.ClearPopupOK);

			Assert.Equal(1, pellaNo.gtVariableTable.GetValue("complete_tutorial_gacha"));
			Assert.Contains("HudController/directiveTutorialDialog/title: フォトスタジオの使い方", GameHarness.Screen());
			Assert.Contains("GET /assets/s/directivetutorial/photobooth.jpg", GameHarness.Server.Log);
			GameHarness.Play("tap DirectiveTutorialDialogController.OnClickCloseButton", "frames 30");
			GameHarness.Play(GameHarness.ToTheCafe);
			Assert.Contains("_txtEventType: イベント", GameHarness.Screen());
			GameHarness.Play("tap HudController/popupParent/eventViewPrefab(Clone)/baseObject/contentTop/prefab(Clone)[1] EventItemController.OnClickDetail", "frames 60");
			Assert.EndsWith("/s/feature/improve_cafe/play.html", GameHarness.Find<UniWebView>().url);
		}

		// To the background and back, the energy-full and fan reminders are scheduled on the phone, then
		// cancelled.
		[Fact]
		public void PauseSchedulesTheRemindersAndResumeCancelsThem()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play("tap task_watering/UICanvas/task_object KwTaskUIObject.OnClick", "frames 30", "tap task_watering/UICanvas/task_object KwTaskUIObject.OnClick", "frames 30");

			GameHarness.Play("pause");
			string paused = GameHarness.Log.ToString();
			Assert.Contains("[Android] jp.sollevik.localnotifyplugin.LocalNotify.schedule(\"体力が全回復したよ！さあ、お仕事お仕事♪\", 29", paused);
			Assert.Contains("\", 86399, 3)", paused);
			GameHarness.Play("resume");
			Assert.Contains("LocalNotify.cancel(3)", GameHarness.Log.ToString().Substring(paused.Length));
		}

		// The local save deleted, as a player clearing the app's save does, the next start's resync
		// brings back the welcome chat's outcome; a server error on the action log offers a restart that syncs and quits.
		[Fact]
		public void ResyncBringsBackTheWelcomeChatAfterTheSaveIsLostAndAnActionLogErrorSyncsAndQuits()
		{
			string device = GameHarness.NewPlayer();
			File.Delete(Path.Combine(device, "persistent", "gtsave.bin"));
			Assert.True(GameHarness.Start(device), GameHarness.Log.ToString());
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");

			Assert.Contains("global/sync", GameHarness.Log.ToString());
			Assert.Contains("questUI/goalPanel(Clone)/titleText: Visit your room", GameHarness.Screen());
			Assert.Contains("cashText: 1100", GameHarness.Screen());
			Assert.DoesNotContain("Welcome to your new room!", GameHarness.Screen());

			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Server.ErrorCodeForAll = 500;
			GameHarness.Play(GameHarness.ToTheCafe);
			GameHarness.Server.ErrorCodeForAll = 0;
			Assert.Contains("HudController/modalDialog/parentObject/titleText: 通信障害", GameHarness.Screen());
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 300");
			Assert.Equal("POST /v1_5_1/global/sync", GameHarness.Server.Log.Last(l => l.Contains("/v1_5_1/")));
			Assert.True(Player.QuitRequested);
		}
	}
}
