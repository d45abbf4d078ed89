using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The town, played by typed commands: travel, NPC chats, quests, scene tasks and mini-game projects.</summary>
	public class WorldTests
	{
		const string Bubble = "npc01/chat_window_canvas/chatPrefab(Clone)";


		/// <summary>The chat's option (the n-th of several, 0 when it is the only one).</summary>
		static string[] Option(int n)
		{
			return new[] { "tap " + Bubble + "/optionsButtonContainer/chatOptionBtnPrefab(Clone)" + (n > 0 ? "[" + n + "]" : "") + " KwChatOptionUIObject.OnClick", "frames 60" };
		}

		/// <summary>The task bubble at that anchor opened, then tapped once per step.</summary>
		static string[] Task(string anchor, int steps)
		{
			return Enumerable.Repeat(new[] { "tap " + anchor + "/UICanvas/task_object KwTaskUIObject.OnClick", "frames 30" }, steps + 1).SelectMany(l => l).ToArray();
		}

		/// <summary>The cafe's serve task to its end: the rewards picked up, "cafe_serve" cleared, that project finished on the server.</summary>
		static void ServeTheShift(string project)
		{
			GameHarness.Play(Task("task_serve", 3));
			GameHarness.PickUp();
			Assert.Contains("\"cafe_serve\" をクリアしました", GameHarness.Screen());
			GameHarness.Play(GameHarness.ClearPopupOK);
			Assert.Equal(project, (string)Me().Actions.Last(a => (string)a["type"] == "pf")["related_id"]);
		}

		static GameServer.User Me()
		{
			return GameHarness.PlayerOnServer();
		}

		/// <summary>A new player walks to My Room and closes the room quest's clear popup.</summary>
		static void NewPlayerInMyRoom()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
		}

		// The quest list, its row opening the goal panel; My Room clears the room quest, whose popup pays, gives the
		// next quest and shows its hint.
		[Fact]
		public void GoalListOpensTheQuestAndTheRoomQuestPaysGivesTheNextQuestAndAHint()
		{
			GameHarness.NewPlayer();
			GameHarness.Play("tap HudController.ShowListQuestUI", "frames 60");
			Assert.Contains("_txtQuestName: Visit your room", GameHarness.Screen());
			Assert.Contains("_txtProgess: 0/1", GameHarness.Screen());
			GameHarness.Play("tap QuestUIItemController.OnClickQuestItem", "frames 60", "tap HudController.HideCurrentShownHud", "frames 30");
			Assert.Contains("questUI/goalPanel(Clone)/background/goalText(Clone): Go to My Room", GameHarness.Screen());
			int cash = Me().Cash, xp = Me().Xp;

			GameHarness.Play(GameHarness.ToMyRoom);
			Assert.Contains("\"Visit your room\" をクリアしました", GameHarness.Screen());
			GameHarness.Play(GameHarness.ClearPopupOK);

			Assert.Equal("q_tut_room", (string)Me().Actions.Single(a => (string)a["type"] == "qf")["related_id"]);
			Assert.Equal(cash + 100, Me().Cash);
			Assert.Equal(xp + 10, Me().Xp);
			Assert.Contains("questUI/goalPanel(Clone)/titleText: Buy a new top", GameHarness.Screen());
			Assert.Contains("hintUI/hintPanel(Clone)/background/hintText(Clone): Buy a Striped Shirt in the shop", GameHarness.Screen());
		}

		// Watering the plant takes an energy a tap and pays on the last; the server is told each step.
		[Fact]
		public void WateringThePlantTakesEnergyPerTapAndPaysOnTheLast()
		{
			NewPlayerInMyRoom();
			int xp = Me().Xp;

			GameHarness.Play(Task("task_watering", 3));
			Assert.Contains("energyText: 27 / 30", GameHarness.Screen());
			GameHarness.PickUp();
			GameHarness.Play(GameHarness.ToTheCafe);

			Assert.Equal(3, Me().Actions.Count(a => (string)a["type"] == "tp" && (string)a["related_id"] == "task_watering"));
			Assert.Equal(27, Me().Energy);
			Assert.Equal(xp + 5, Me().Xp);
			Assert.Equal(KwGameManager.Instance.PlayerInfo.Coin, Me().Cash);
		}

		// The welcome chat pays and starts the room quest (its walkway can't be pressed before); Ken's
		// "Maybe later." costs nothing and goes to its own answer, sent as his second option; his first option costs
		// 20 coins and starts his shift.
		[Fact]
		public void WelcomeChatPaysAndKensFreeOptionCostsNothingWhileHisFirstCosts20()
		{
			Assert.True(GameHarness.Start());
			GameHarness.Play(GameHarness.ToTheFirstRoom);
			var said = new System.IO.StringWriter();
			Start.Runner.Command(GameHarness.ToMyRoom[0], said);
			Assert.Contains("can't be pressed: its Button is switched off", said.ToString());
			GameHarness.Play(GameHarness.WelcomeChat);
			Assert.Equal(1100, Me().Cash);
			Assert.Equal(new[] { "op", "cs", "co" }, Me().Actions.Select(a => (string)a["type"]));
			Assert.DoesNotContain("Welcome to your new room!", GameHarness.Screen());
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play(GameHarness.ToTheCafe);
			int cash = Me().Cash;

			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			GameHarness.Play(Option(2));
			Assert.Contains("No problem. Come back anytime!", GameHarness.Screen());
			// The chat drops a pick within a whole second of the last: the frames after it are two seconds.
			GameHarness.Play(Option(0));
			GameHarness.Play(GameHarness.ToMyRoom);
			var picks = Me().Actions.Where(a => (string)a["type"] == "co" && (string)a["related_id"] == "chat_cafe_ken").ToList();
			Assert.Equal(new[] { 1, 0 }, picks.Select(a => (int)a["idx"]));
			Assert.Equal(new[] { 1 }, picks[1]["path"].AsArray().Select(p => (int)p));
			Assert.Equal(cash, Me().Cash);

			GameHarness.Play(GameHarness.ToTheCafe);
			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			GameHarness.Play(Option(1));
			Assert.Equal(cash - 20, Me().Cash);
			Assert.Equal("date_cafe", (string)Me().Actions.Single(a => (string)a["type"] == "ps")["related_id"]);
			Assert.Contains("miniGameHudController/title: cafe_serve", GameHarness.Screen());
		}

		// Seaside Station is locked below level 2; Ken's shift brings a new player there, the travel menu
		// takes them for its fare, and the station's walkway leads back to the cafe for free.
		[Fact]
		public void TravelTakesThePlayerToSeasideStationFromLevel2ForItsFareAndTheWalkwayLeadsBack()
		{
			NewPlayerInMyRoom();
			GameHarness.Play(Task("task_watering", 3));
			GameHarness.Play(GameHarness.ToTheCafe);
			const string Seaside = "travel/MoveUI/contentParent/moveUIContentPrefab(Clone)";
			GameHarness.Play("tap travel MoveUIController.OnClickShowButton", "frames 60");
			Assert.Contains(Seaside + "/cost: Lv2", GameHarness.Screen());
			GameHarness.Play("tap " + Seaside + " MoveUIContentController.OnClick", "frames 200", "tap travel MoveUIController.OnClickCloseButton", "frames 60");
			Assert.Equal(3, Me().Location);

			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ToTheCafe);
			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			GameHarness.Play(Option(1));
			GameHarness.Play(Task("task_serve", 3));
			GameHarness.PickUp();
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play("frames 200", "tap LevelUpPopupController.OnClickOK", "frames 60");
			Assert.Equal(2, Me().Level);
			int cash = Me().Cash;

			GameHarness.Play("tap travel MoveUIController.OnClickShowButton", "frames 60");
			Assert.Contains(Seaside + "/cost: 50", GameHarness.Screen());
			GameHarness.Play("tap " + Seaside + " MoveUIContentController.OnClick", "frames 400");
			Assert.Contains("[screen] Seaside_Station_1", GameHarness.Screen());
			Assert.Contains("locationText: Seaside Station", GameHarness.Screen());
			Assert.Equal(4, Me().Location);
			Assert.Equal(cash - 50, Me().Cash);

			GameHarness.Play(GameHarness.ToTheCafe);
			Assert.Contains("[screen] Shibuya_Cafe_1", GameHarness.Screen());
			Assert.Equal(3, Me().Location);
			Assert.Equal(cash - 50, Me().Cash);
		}

		// Ken's shift alone, then the cafe's date button with an NPC partner from the picker, then the
		// room's party with a mutual friend (another phone) from the invite picker: each ends with its clear popup.
		[Fact]
		public void ProjectsAloneWithAnNpcAndWithAFriendEndWithTheirClearPopups()
		{
			var friend = GameHarness.OtherPlayer("Bea");
			GameHarness.NewPlayer();
			GameHarness.Api(friend.Device, "POST", "bleeper/followings/" + Me().Uid);
			GameHarness.Play("tap HudController.ShowContactsUI", "frames 60", "tap ContactsHudController.OnClickFollowerTabButton", "frames 60",
				"tap HudController/contactsHudController/contactListCtrl/_parent/ContactItem 0 ContactsContentController.OnClickFollow", "frames 60",
				"tap HudController.HideCurrentShownHud", "frames 30");
			Assert.Contains(friend.Uid, Me().Followings);
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ClearPopupOK);
			GameHarness.Play(Task("task_watering", 3));
			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30", "tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			GameHarness.Play(Option(0));
			GameHarness.Play(GameHarness.ToTheCafe);

			// Alone: Ken's shift.
			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			GameHarness.Play(Option(1));
			ServeTheShift("date_cafe");

			// With an NPC: the date button, Mina from the picker.
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play(GameHarness.ToTheCafe);
			GameHarness.Play("tap EventButtonController.OnClick 0", "frames 60",
				"tap HudController/contactsSelectorHudController/contactListCtrl/_parent/ContactItem 0 ContactsContentController.OnClickInvite", "frames 400");
			var date = Me().Actions.Last(a => (string)a["type"] == "ps");
			Assert.Equal("date_cafe_id0", (string)date["related_id"]);
			Assert.Equal(1, (int)date["partner"]);
			ServeTheShift("date_cafe_id0");

			// With a friend: the room's party button, the friend from the invite picker.
			GameHarness.Play(GameHarness.ToMyRoom);
			GameHarness.Play("tap EventButtonController.OnClick 0", "frames 30", "tap EventButtonController.OnClickSelectTimeContent 0", "frames 60",
				"tap HudController/contactsSelectorHudController/contactListCtrl/_parent/ContactItem 0 ContactsContentController.OnClickInvite", "frames 400");
			Assert.Contains("miniGameHudController/title: room_party", GameHarness.Screen());
			Assert.Equal(friend.Uid, (int)Me().Actions.Single(a => (string)a["type"] == "if")["partner"]);
			GameHarness.Play(Task("task_host", 3));
			GameHarness.PickUp(700);
			Assert.Contains("\"room_party\" をクリアしました", GameHarness.Screen());
			GameHarness.Play(GameHarness.ClearPopupOK);
			Assert.Equal("party_room", (string)Me().Actions.Last(a => (string)a["type"] == "pf")["related_id"]);
			Assert.DoesNotContain("room_party", GameHarness.Screen());
		}
	}
}
