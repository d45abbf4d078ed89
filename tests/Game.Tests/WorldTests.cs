using System;
using System.Linq;
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The town: travel, NPC chats, quests, scene tasks and mini-game projects (jobs J3-J7).</summary>
	public class WorldTests
	{
		GameServer.User user;

		/// <summary>
		/// A player who registered and made an avatar before (IsNotRegister cleared) starts the game again: it goes
		/// to the last place, the tutorial room. setup changes the player's server state before that start.
		/// </summary>
		void Arrive(Action<GameServer.User> setup = null)
		{
			user = GameHarness.ReturningPlayer(setup);
		}

		/// <summary>Taps the NPC's bubble page by page until the option shows, then taps the option.</summary>
		static void Say(string option)
		{
			GameHarness.Say(GameObject.Find("npc01").GetComponentInChildren<KwChatUIObject>(), option);
		}

		/// <summary>Opens the scene's travel menu and taps the entry of that place.</summary>
		static MoveUIContentController Travel(string place)
		{
			Player.Call(GameObject.Find("travel").GetComponentInChildren<MoveUIController>(true), "OnClickShowButton");
			Player.RunFrames(30);
			var entry = Player.FindComponents("MoveUIContentController").Cast<MoveUIContentController>()
				.First(e => e.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == place));
			Player.Call(entry, "OnClick");
			Player.RunFrames(10);
			return entry;
		}

		[Fact]
		public void WelcomeChatOpensByItselfAndItsAnswerPaysAndStartsTheRoomQuest()
		{
			Arrive();
			Assert.Contains("npc01/chat_window_canvas/chatPrefab(Clone)/mainChatContent: Welcome to your new room!", GameHarness.Screen());
			Assert.Contains("speakerName: Mina", GameHarness.Screen());

			Say("Nice to meet you!");

			Assert.Equal(1100, user.Cash);
			Assert.Equal(new[] { "op", "cs", "co" }, user.Actions.Select(a => (string)a["type"]));
			Assert.All(user.Actions.Skip(1), a => Assert.Equal("chat_tut_welcome", (string)a["related_id"]));
			Assert.Contains(gtSingleton<QuestDataManager>.Instance.GetActiveQuests(), q => q.idHash == pellaNo.gtHelpers.Hash("q_tut_room"));
			Assert.DoesNotContain("Welcome to your new room!", GameHarness.Screen());
		}

		[Fact]
		public void AfterTheLocalSaveIsLostTheResyncBringsBackTheWelcomeChatsOutcome()
		{
			string device = GameHarness.RegisterOnNewDevice();
			GameHarness.StartInTheTutorialRoom(device);
			Say("Nice to meet you!");
			System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "gtsave.bin"));

			GameHarness.StartInTheTutorialRoom(device);

			Assert.Contains("global/sync", GameHarness.Log.ToString());
			Assert.Equal(1, pellaNo.gtVariableTable.GetValue("tut_welcome_done"));
			Assert.Contains(gtSingleton<QuestDataManager>.Instance.GetActiveQuests(), q => q.idHash == pellaNo.gtHelpers.Hash("q_tut_room"));
			Assert.DoesNotContain("Welcome to your new room!", GameHarness.Screen());
		}

		[Fact]
		public void WalkwaysAndThePaidTravelMenuTakeThePlayerAcrossTownAndChargeTheFare()
		{
			Arrive(u => { u.Level = 3; u.Xp = 150; });
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			Assert.Equal(2, user.Location);
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
			Assert.Equal(3, user.Location);
			int cash = user.Cash;

			var entry = Travel("Seaside Station");
			Assert.Contains(entry.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => t.text == "50");
			GameHarness.Arrived("Seaside_Station_1");

			Assert.Equal(4, user.Location);
			Assert.Equal(cash - 50, user.Cash);
			Assert.Equal(user.Cash, KwGameManager.Instance.PlayerInfo.Coin);
			Assert.Contains("locationText: Seaside Station", GameHarness.Screen());

			// The station is no dead end: its walkway leads back to the cafe.
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
			Assert.Equal(3, user.Location);
		}

		[Fact]
		public void TravelMenuLocksAPlaceAboveThePlayersLevel()
		{
			Arrive();
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
			int cash = user.Cash;

			var entry = Travel("Seaside Station");
			Player.RunFrames(200);

			Assert.Contains(entry.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => t.text == "Lv3");
			Assert.Equal("Shibuya_Cafe_1", Application.loadedLevelName);
			Assert.Equal(3, user.Location);
			Assert.Equal(cash, user.Cash);
		}

		[Fact]
		public void TravelMenuRefusesAFareBeyondThePlayersCoins()
		{
			Arrive(u => { u.Level = 3; u.Xp = 150; });
			Say("Nice to meet you!");
			user.Cash = 30;
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
			Assert.Equal(30, KwGameManager.Instance.PlayerInfo.Coin);

			Travel("Seaside Station");
			Player.RunFrames(200);

			Assert.Contains("コインが不足しています", GameHarness.Screen());
			Assert.Equal("Shibuya_Cafe_1", Application.loadedLevelName);
			Assert.Equal(3, user.Location);
			Assert.Equal(30, user.Cash);
		}

		[Fact]
		public void RoomQuestIsListedMetByGoingToMyRoomAndItsClearPopupPaysAndGivesTheNextQuest()
		{
			Arrive();
			Say("Nice to meet you!");
			GameHarness.Tap<HudController>("ShowListQuestUI");
			Assert.Contains("_txtQuestName: Visit your room", GameHarness.Screen());
			Assert.Contains("_txtGoalDescription: Go to My Room", GameHarness.Screen());
			Assert.Contains("_txtProgess: 0/1", GameHarness.Screen());
			int cash = user.Cash, xp = user.Xp;

			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			Assert.Contains("\"Visit your room\" をクリアしました", GameHarness.Screen());
			GameHarness.CloseQuestClearPopup();

			var finish = user.Actions.Single(a => (string)a["type"] == "qf");
			Assert.Equal("q_tut_room", (string)finish["related_id"]);
			Assert.Equal(cash + 100, user.Cash);
			Assert.Equal(xp + 10, user.Xp);
			GameHarness.Tap<HudController>("ShowListQuestUI");
			Assert.Contains("_txtQuestName: Buy a new top", GameHarness.Screen());
			Assert.DoesNotContain("Visit your room", GameHarness.Screen());
		}

		[Fact]
		public void WateringThePlantTakesEnergyPerTapAndPaysOnTheLast()
		{
			Arrive();
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			var task = (KwTaskUIObject)Player.FindComponent("KwTaskUIObject");
			int coin = KwGameManager.Instance.PlayerInfo.Coin;

			Player.Call(task, "OnClick");
			Player.RunFrames(30);
			Assert.Contains("task_watering/UICanvas/task_object/ProgressBarText: Water the plant", GameHarness.Screen());
			for (int i = 0; i < 3; i++)
			{
				Player.Call(task, "OnClick");
				Player.RunFrames(30);
			}
			Assert.Equal(27, KwGameManager.Instance.PlayerInfo.Vitality);
			GameHarness.PickUpRewards();
			Assert.Equal(5, KwGameManager.Instance.PlayerInfo.XP);
			Assert.InRange(KwGameManager.Instance.PlayerInfo.Coin - coin, 23, 26);
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");

			Assert.Equal(3, user.Actions.Count(a => (string)a["type"] == "tp" && (string)a["related_id"] == "task_watering"));
			Assert.Equal(27, user.Energy);
			Assert.Equal(5, user.Xp);
			Assert.Equal(KwGameManager.Instance.PlayerInfo.Coin, user.Cash);
		}

		[Fact]
		public void WateringStopsWhenTheEnergyRunsOutAndOffersMore()
		{
			Arrive(u => u.Energy = 2);
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			GameHarness.CloseQuestClearPopup();

			DoTask("task_watering", 3);

			Assert.Contains("体力が不足しています。追加しますか？", GameHarness.Screen());
			Assert.Equal(0, KwGameManager.Instance.PlayerInfo.Vitality);
			var task = GameObject.Find("task_watering").GetComponent<Task>();
			Assert.Equal(2, task.SaveData.totalClicks);
			Assert.Equal(0u, task.SaveData.cooldownLeft);
		}

		/// <summary>Taps a task bubble open, then once per progress step, and taps the reward pickups it drops.</summary>
		static void DoTask(string anchor, int taps)
		{
			var task = GameObject.Find(anchor).GetComponentsInChildren<KwTaskUIObject>().Single(t => t.gameObject.activeInHierarchy);
			Player.Call(task, "OnClick");
			Player.RunFrames(30);
			for (int i = 0; i < taps; i++)
			{
				Player.Call(task, "OnClick");
				Player.RunFrames(30);
			}
		}

		/// <summary>
		/// After the welcome chat and the room quest the player walks into the cafe, where Ken is; setup changes the
		/// player's server state before that walk.
		/// </summary>
		void WalkIntoTheCafe(Action<GameServer.User> setup = null)
		{
			Arrive();
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			GameHarness.CloseQuestClearPopup();
			if (setup != null) setup(user);
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
		}

		[Fact]
		public void HelpingKenStartsTheCafeShiftAndServingThreeCustomersEndsItWithItsRewards()
		{
			WalkIntoTheCafe();
			int cash = user.Cash;

			Say("I can help!");
			Assert.Equal(cash - 20, user.Cash);
			Assert.Equal("date_cafe", (string)user.Actions.Single(a => (string)a["type"] == "ps")["related_id"]);
			Assert.Contains("miniGameHudController/title: cafe_serve", GameHarness.Screen());

			DoTask("task_serve", 3);
			GameHarness.PickUpRewards();

			Assert.Null(gtProjectManager.Instance.CurrentActiveProject);
			Assert.Contains("\"cafe_serve\" をクリアしました", GameHarness.Screen());
			var finish = user.Actions.Single(a => (string)a["type"] == "pf");
			Assert.Equal("date_cafe", (string)finish["related_id"]);
			int pay = finish["rewards"].AsArray().Where(r => (string)r["name"] == "cash").Sum(r => (int)r["amount"]);
			Assert.True(pay > 0);
			Assert.Equal(3, user.Actions.Count(a => (string)a["type"] == "tp" && (string)a["project_id"] == "date_cafe"));
			Assert.Equal(cash - 20 + 3 * 10 + pay, user.Cash);
			// Three serves' energy spent, and level 2's energy given with the level the shift's xp reaches.
			Assert.Equal(2, user.Level);
			Assert.Equal(27 + 32, user.Energy);
			GameHarness.CloseQuestClearPopup();
			Assert.DoesNotContain("cafe_serve", GameHarness.Screen());
		}

		[Fact]
		public void KensFreeOptionCostsNothingAndGoesOnToItsOwnAnswer()
		{
			WalkIntoTheCafe();
			int cash = user.Cash;

			Say("Maybe later.");
			Assert.Contains("No problem. Come back anytime!", GameHarness.Screen());
			// The chat drops a pick within a whole second of the last.
			System.Threading.Thread.Sleep(2100);
			Say("Bye!");
			// Leaving sends the picks.
			GameHarness.Walk("toRoom", "Shibuya_Building_3");

			// The server is told the option picked and the path to it: "Maybe later." is Ken's second option.
			var picks = user.Actions.Where(a => (string)a["type"] == "co" && (string)a["related_id"] == "chat_cafe_ken").ToList();
			Assert.Equal(new[] { 1, 0 }, picks.Select(a => (int)a["idx"]));
			Assert.Equal(new[] { 1 }, picks[1]["path"].AsArray().Select(p => (int)p));
			Assert.Equal(cash, user.Cash);
			Assert.Null(gtProjectManager.Instance.CurrentActiveProject);
		}

		[Fact]
		public void KensOfferIsRefusedWithoutTheCoinsItCostsAndNoShiftStarts()
		{
			WalkIntoTheCafe(u => u.Cash = 10);

			Say("I can help!");
			Player.RunFrames(60);

			Assert.Contains("coinExchangeModalDialog/mainText: コインが不足しています / ダイヤをコインに交換しますか？", GameHarness.Screen());
			Assert.Contains("coinExchangeModalDialog/cashNumberText: 10", GameHarness.Screen());
			Assert.Null(gtProjectManager.Instance.CurrentActiveProject);
			Assert.DoesNotContain(user.Actions, a => (string)a["type"] == "ps");
			Assert.Equal(10, user.Cash);
		}

		// J7 with a friend, J19: once the plant is watered Mina opens parties; the room's party button invites a mutual
		// friend from the picker, the party ends with its clear popup, and the room HUD's move button takes the player to
		// the friend's room, where the friend's help game starts.
		[Fact]
		public void APartyWithAFriendEndsWithItsClearPopupAndLeadsToTheFriendsRoom()
		{
			var friend = GameHarness.OtherPlayer("Bea");
			Arrive(u => { u.Followings.Add(friend.Uid); friend.Followings.Add(u.Uid); });
			Say("Nice to meet you!");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");
			GameHarness.CloseQuestClearPopup();
			DoTask("task_watering", 3);
			Say("Great idea!");
			GameHarness.Walk("toCafe", "Shibuya_Cafe_1");
			GameHarness.Walk("toRoom", "Shibuya_Building_3");

			GameHarness.Tap<EventButtonController>("OnClick", 0);
			GameHarness.Tap<EventButtonController>("OnClickSelectTimeContent", 0);
			Player.RunFrames(30);
			Player.Call(GameHarness.Find<ContactsContentController>(), "OnClickInvite");
			GameHarness.Arrived("Shibuya_Building_3");
			Assert.Contains("miniGameHudController/title: room_party", GameHarness.Screen());
			Assert.Equal(friend.Uid, (int)user.Actions.Single(a => (string)a["type"] == "if")["partner"]);

			DoTask("task_host", 3);
			GameHarness.PickUpRewards(300);
			Assert.Contains("\"room_party\" をクリアしました", GameHarness.Screen());
			GameHarness.CloseQuestClearPopup();
			GameHarness.Tap<MyRoomHudController>("OnClickMoveButton");
			Assert.True(Player.RunUntil(() => RoomInitializer.friendID == friend.Uid, 600));
			Player.RunFrames(60);
			Assert.Contains("miniGameHudController/title: room_help", GameHarness.Screen());
		}
	}
}
