using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using BestHTTP;
using pellaNo;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Utilities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules, branches and error paths the jobs rest on: the server request and its answers, the master and
	/// player data read from them, the framework's own logic and the action queue.
	/// </summary>
	public class RulesTests
	{
		const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic;

		// ---------------------------------------------------------------- KwServerRequest / KwServerResponse

		[Fact]
		public void RefusedRequestsSendNothingAndKeepTheirState()
		{
			Assert.True(GameHarness.Start());
			int logged = ServerLog().Count;

			// Without a platform session: refused, still before authorizing.
			FieldInfo session = typeof(KwServerRequest).GetField("_sollevikSession", Statics);
			object signedIn = session.GetValue(null);
			Outcome noSession;
			KwServerRequest unsigned;
			session.SetValue(null, null);
			try
			{
				unsigned = new KwServerRequest { Category = "gift", Action = "num" };
				noSession = Send(unsigned);
			}
			finally
			{
				session.SetValue(null, signedIn);
			}
			Assert.IsType<InvalidOperationException>(noSession.Exception);
			Assert.Equal(KwServerRequest.Status.BeforeAuthorizing, unsigned.State);

			// A query with a surrogate pair (an emoji): refused before sending, the state stays Ready.
			var rename = new KwServerRequest { Category = "account", Action = "user_name", Method = HTTPMethods.Put };
			rename.Query["name"] = "Mina \U0001F600";
			Outcome emoji = Send(rename);
			Assert.Equal(KwServerException.Types.RequestContainsSurrogatePairs, Assert.IsType<KwServerException>(emoji.Exception).Type);
			Assert.Equal(KwServerRequest.Status.Ready, rename.State);

			Assert.DoesNotContain(ServerLog().Skip(logged), line => line.Contains("/gift/num") || line.Contains("/account/user_name"));
			Assert.DoesNotContain("\U0001F600", OnServer(me => me.Name));
		}

		[Fact]
		public void RequestAddressCarriesCategoryIndexParametersAndTheGetQuery()
		{
			Assert.True(GameHarness.Start());
			using (var other = new Answering(200, "{\"content\":{}}"))
			{
				// No action but parameters: the index action; parameters and query escaped; null values left out.
				var get = new KwServerRequest { Category = "gift" };
				get.Parameters.Add("5");
				get.Parameters.Add("a b");
				get.Query["q"] = "x y";
				get.Query["none"] = null;
				get.Query["empty"] = "";
				Assert.NotNull(other.Send(get).Success);
				Assert.Equal("GET", other.Method);
				Assert.EndsWith("/v1_5_1/gift/index/5/a+b?q=x+y&empty=", other.RawUrl);
				Assert.Contains(other.Headers.AllKeys, k => k.EndsWith("app-deviceid") && other.Headers[k] == gtDevice.DeviceGUID);

				// An action and a POST: no index, no query in the address, the pairs go in the form.
				var post = new KwServerRequest { Category = "account", Action = "user", Method = HTTPMethods.Post };
				post.Parameters.Add("7");
				post.Query["k"] = "v";
				Assert.NotNull(other.Send(post).Success);
				Assert.Equal("POST", other.Method);
				Assert.EndsWith("/v1_5_1/account/user/7", other.RawUrl);
				Assert.Equal("k=v", other.Body);
			}
		}

		[Fact]
		public void ErrorAnswersGoToOnErrorWithTheirCodesAndLeaveTheAppSession()
		{
			Assert.True(GameHarness.Start());
			string appSession = KwServerRequest.AppSessionId;
			Assert.False(string.IsNullOrEmpty(appSession));

			// The stand-in server's answer to an unknown serial code.
			var serial = new KwServerRequest { Category = "promotion", Action = "serial", Method = HTTPMethods.Post };
			serial.Query["code"] = "NOPE";
			Outcome refused = Send(serial);
			Assert.Null(refused.Success);
			Assert.True(refused.Error.IsError);
			Assert.Equal(404, refused.Error.HttpCode);
			Assert.Equal(1003, refused.Error.ErrorCode);
			Assert.Equal("unknown serial code", refused.Error.Reason);
			Assert.Equal(KwServerRequest.Status.Responsed, serial.State);

			// An error that names another session does not replace the app's.
			using (var other = new Answering(403, "{\"session_id\":\"other\",\"error_code\":3000,\"reason\":\"not registered\"}"))
			{
				Outcome notRegistered = other.Send(new KwServerRequest { Category = "gift", Action = "num" });
				Assert.Equal(3000, notRegistered.Error.ErrorCode);
				Assert.Equal(appSession, KwServerRequest.AppSessionId);
			}

			// A success without a session id keeps it too, and reads the master version.
			Outcome ok = Send(new KwServerRequest { Category = "gift", Action = "num" });
			Assert.False(ok.Success.IsError);
			Assert.Equal(GameHarness.Server.MasterVersion, ok.Success.MasterVersion);
			Assert.Equal(appSession, KwServerRequest.AppSessionId);
		}

		[Fact]
		public void A408InsideAnErrorAnswerIsATimeoutNotAnError()
		{
			Assert.True(GameHarness.Start());
			using (var other = new Answering(408, "{\"error_code\":408,\"reason\":\"timeout\"}"))
			{
				var req = new KwServerRequest { Category = "gift", Action = "num" };
				Outcome timedOut = other.Send(req);
				Assert.Null(timedOut.Error);
				Assert.Equal(KwServerException.Types.RequestTimedOut, Assert.IsType<KwServerException>(timedOut.Exception).Type);
			}
		}

		[Fact]
		public void ARefusedConnectionIsServerNotFoundAndTheRequestCanBeSentAgain()
		{
			Assert.True(GameHarness.Start());
			var req = new KwServerRequest { Category = "gift", Action = "num" };
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Outcome refused;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + GameServer.Server.FreePort() + "/");
			try
			{
				refused = Send(req);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
			}
			Assert.Equal(KwServerException.Types.ServerNotFound, Assert.IsType<KwServerException>(refused.Exception).Type);
			Assert.Equal(KwServerRequest.Status.Ready, req.State);
			Assert.NotNull(Send(req).Success);
		}

		[Fact]
		public void ServerTimeIsTheLastStampPlusWholeRealSecondsOrTheDeviceClockBeforeAny()
		{
			Assert.True(GameHarness.Start());
			try
			{
				KwServerRequest._lastServerTimeStamp = 0;
				Assert.InRange(KwServerRequest.GetServerTimeStamp(), gtHelpers.SecondsSince1970() - 1, gtHelpers.SecondsSince1970());

				KwServerRequest._lastServerTimeStamp = 1000;
				KwServerRequest._lastServerTimeStampUpdatedRealStartupTime = Time.realtimeSinceStartup - 3.7f;
				Assert.Equal(1003u, KwServerRequest.GetServerTimeStamp());

				// Each answer sets the stamp.
				using (var other = new Answering(200, "{\"content\":{},\"timestamp\":5000}"))
				{
					other.Send(new KwServerRequest { Category = "gift", Action = "num" });
				}
				Assert.InRange(KwServerRequest.GetServerTimeStamp(), 5000u, 5001u);
			}
			finally
			{
				KwServerRequest.SetNewServerTimeStamp(gtHelpers.SecondsSince1970());
			}
		}

		// ---------------------------------------------------------------- master data

		[Fact]
		public void MasterAnswerFillsTheTables()
		{
			Assert.True(GameHarness.Start());
			JsonObject master = Master();

			Assert.Equal(master["rank"].AsArray().Count, KwMasterData.LstRankData.Count);
			Assert.Equal(master["level"].AsArray().Count, KwMasterData.LstLevelData.Count);
			// Shop rows go to the table of their type.
			foreach (string type in new[] { "avatar", "interior", "energy", "cash" })
				Assert.Equal(master["shop"].AsArray().Count(s => (string)s["type"] == type), KwMasterData.GetLstShopData(type).Count);
			Assert.NotNull(KwMasterData.GetShopDataById("energy", 41));
			Assert.Null(KwMasterData.GetShopDataById("avatar", 41));

			KwNPCData mina = KwMasterData.GetNPCDataById(1), ken = KwMasterData.GetNPCDataById(2);
			Assert.True(mina.IsFemale);
			Assert.Equal(new[] { 1, 2 }, mina.motion);
			Assert.False(ken.IsFemale);

			// Help: the topics with their answers, then the two fixed entries.
			KwHelpData first = KwMasterData.LstHelpData[0];
			Assert.Equal("Getting started", first.Title);
			Assert.Equal(new[] { 2, 3 }, first.LstSubHelpData.Select(s => s.Id));
			Assert.Equal(new[] { -2, -1 }, KwMasterData.LstHelpData.Skip(KwMasterData.LstHelpData.Count - 2).Select(h => h.Id));
			Assert.Equal(3, KwMasterData.LstHelpData.Last().LstSubHelpData.Count);

			KwMapData room = KwMasterData.GetMapDataBySceneName("Shibuya_Building_3");
			Assert.Equal(2, room.id);
			Assert.Equal(2, KwMasterData.GetMapDataBySpotId(1).ListConnection.Single().MapId);
			Assert.Equal("tops", KwMasterData.GetItemDataById("avatar", 8).Category);
			Assert.Null(KwMasterData.GetItemDataById("energy", 8));
		}

		[Fact]
		public void RankAndFavourAreLookedUpByTheirBounds()
		{
			Assert.True(GameHarness.Start());
			// A rank holds the fans below its MaxFan (rank 1: 100); past the last, the highest.
			Assert.Equal(1, KwMasterData.GetRankDataByFan(99).RankId);
			Assert.Equal(2, KwMasterData.GetRankDataByFan(100).RankId);
			Assert.Equal(5, KwMasterData.GetRankDataByFan(1000000).RankId);

			// Rank 1 favour levels: 1..3 with MaxPoint 10, 30, 60.
			KwNPCData npc = KwMasterData.GetNPCDataById(1);
			int top, levelMax;
			Assert.Equal(2, KwMasterData.GetFavoriteDataByLevelAndCurrentPoint(npc, 0, 2, out top, out levelMax).FavoriteshipLevel);
			Assert.Equal(3, top);
			Assert.Equal(30, levelMax);
			// A level the master lacks is found by the points, and past every level it is the top one.
			Assert.Equal(2, KwMasterData.GetFavoriteDataByLevelAndCurrentPoint(npc, 25, 9, out top, out levelMax).FavoriteshipLevel);
			Assert.Equal(3, KwMasterData.GetFavoriteDataByLevelAndCurrentPoint(npc, 999, 9, out top, out levelMax).FavoriteshipLevel);
		}

		[Fact]
		public void ASecondStartReadsTheMasterFromItsCache()
		{
			string device = GameHarness.NewDevice();
			Assert.True(GameHarness.Start(device));
			KwMasterData.LstRankData = new List<KwRankingData>();
			KwMasterData.LstNPCData = new Dictionary<int, KwNPCData>();
			int logged = ServerLog().Count;

			Assert.True(GameHarness.Start(device));
			Assert.DoesNotContain(ServerLog().Skip(logged), line => line.Contains("/master/all"));
			Assert.Equal(Master()["rank"].AsArray().Count, KwMasterData.LstRankData.Count);
			Assert.Equal("Mina", KwMasterData.GetNPCDataById(1).Name);
		}

		// ---------------------------------------------------------------- player, closet and gift data

		[Fact]
		public void PlayersAndMutualRelationsAreReadFromTheServersUsers()
		{
			Assert.True(GameHarness.Start());
			KwPlayerDataModel info = KwGameManager.Instance.PlayerInfo;
			Assert.Equal(OnServer(me => me.Uid), info.UId);
			Assert.Equal(OnServer(me => me.Energy), info.Vitality);

			int myUid = info.UId;
			GameServer.User friend = AddUser("RulesFriend", 7, u => u.Followings.Add(myUid));
			GameServer.User followed = AddUser("RulesFollowed", 3, u => { });
			OnServer(me => { me.Followings.Add(friend.Uid); me.Followings.Add(followed.Uid); return 0; });

			List<KwPlayerDataModel> players = null;
			KwSystemManager.Instance.GetMultiUserInfo(friend.Uid + "," + followed.Uid, l => players = l, null, null);
			Assert.True(Player.RunUntil(() => players != null, 300));
			Assert.Equal(new[] { "RulesFriend", "RulesFollowed" }, players.Select(p => p.Name));
			Assert.Equal(7, players[0].Level);
			Assert.Contains("\"tops\":8", players[0].avatarJson);

			List<KwPlayerRelationDataModel> mutual = null;
			KwSystemManager.Instance.GetAllMutualUserID(myUid, l => mutual = l, null, null);
			Assert.True(Player.RunUntil(() => mutual != null, 300));
			KwPlayerRelationDataModel only = Assert.Single(mutual);
			Assert.Equal(friend.Uid, only.UId);
			Assert.True(only.IsMutual);
			Assert.Equal("RulesFriend", only.Name);
		}

		[Fact]
		public void ClosetListsTheItemsOfTheCategoryWithTheirQuantities()
		{
			Assert.True(GameHarness.Start());
			OnServer(me => { me.Closet[7] = 2; me.Closet[8] = 1; me.Closet[9] = 4; me.Closet.Remove(12); return 0; });

			List<KwMyAvatarClosetData> tops = null, hats = null;
			KwSystemManager.Instance.GetAvatarCloset("tops", l => tops = l, null, null);
			Assert.True(Player.RunUntil(() => tops != null, 300));
			Assert.Equal(new[] { 7, 8 }, tops.Select(i => i.Id));
			Assert.Equal(new[] { 2, 1 }, tops.Select(i => i.Quantity));
			Assert.Equal(new[] { 2, 1 }, tops.Select(i => i.GiftAbleQuatity));

			KwSystemManager.Instance.GetAvatarCloset("hat1", l => hats = l, null, null);
			Assert.True(Player.RunUntil(() => hats != null, 300));
			Assert.Empty(hats);
		}

		[Fact]
		public void GiftListReadsEachOpenGiftAndTheTotalAndIsEmptyWithoutGifts()
		{
			Assert.True(GameHarness.Start());
			int total = -1;
			List<KwGiftData> gifts = null;
			KwSystemManager.Instance.GetListGiftData((n, l) => { total = n; gifts = l; }, null, null);
			Assert.True(Player.RunUntil(() => gifts != null, 300));
			Assert.Equal(0, total);
			Assert.Empty(gifts);

			OnServer(me =>
			{
				me.Gifts.Add(Gift(1, "\"from\":777,\"sender_name\":\"Ken\",\"status\":\"unread\",\"thumb_last\":55"));
				me.Gifts.Add(Gift(2, "\"from\":0,\"npc_id\":3,\"status\":\"read\""));
				me.Gifts.Add(Gift(3, "\"from\":778,\"sender_name\":\"Old\",\"status\":\"finished\""));
				return 0;
			});
			gifts = null;
			KwSystemManager.Instance.GetListGiftData((n, l) => { total = n; gifts = l; }, null, null);
			Assert.True(Player.RunUntil(() => gifts != null, 300));
			Assert.Equal(2, total);
			// The received gift is listed too (shown as received); the total counts those still to receive.
			Assert.Equal(new[] { 1, 2, 3 }, gifts.Select(g => g.Id));
			Assert.Equal("Ken", gifts[0].SenderName);
			Assert.Equal(777, gifts[0].From);
			Assert.Equal(8, gifts[0].ItemId);
			Assert.Equal(2, gifts[0].Quantity);
			Assert.Equal(1700000000u, gifts[0].CreatedAt);
			Assert.Equal(55u, gifts[0].ThumbLast);
			Assert.Null(gifts[1].SenderName);
			Assert.Equal(3, gifts[1].NPCId);
		}

		// ---------------------------------------------------------------- the framework's own logic

		[Fact]
		public void VariablesAreKeptByTheHashOfTheirNameAndFilledIntoTexts()
		{
			Assert.Equal(0, gtVariableTable.GetValue("rules_never_set"));
			gtVariableTable.SetValue("rules_coins", 12);
			Assert.Equal(12, gtVariableTable.GetValue(gtHelpers.Hash("rules_coins")));
			gtVariableTable.SetString("rules_name", "Mina");
			gtVariableTable.SetValue("rules_both", 3);
			gtVariableTable.SetString("rules_both", "three");

			// A string first, then a set value; a name that is neither (or a brace left open) stays as it is.
			Assert.Equal("Hi Mina, 12 coins, three, {rules_never_set} {rules_name",
				gtVariableTable.FillInString("Hi {rules_name}, {rules_coins} coins, {rules_both}, {rules_never_set} {rules_name"));
		}

		[Fact]
		public void SaveIsReadBackOnLoadAndIsGoneAfterAWipe()
		{
			Assert.True(GameHarness.Start());
			gtSerializationManager manager = gtStaticComponent<gtSerializationManager>.Instance;
			string file = Path.Combine(Application.persistentDataPath, "gtsave.bin");
			gtVariableTable.SetValue("rules_saved", 42);
			Assert.Equal(SerializationManagerResult.OPERATION_COMPLETE, manager.Save());
			Assert.True(File.Exists(file));

			gtVariableTable.SetValue("rules_saved", 1);
			Assert.Equal(SerializationManagerResult.OPERATION_COMPLETE, manager.Load());
			gtVariableTable.Create(null);
			Assert.Equal(42, gtVariableTable.GetValue("rules_saved"));

			// The resync (KwSystemManager) wipes the save before it takes the server's state.
			gtSerializationManager.WipeSave();
			Assert.False(File.Exists(file));
			gtVariableTable.Create(null);
			Assert.Equal(0, gtVariableTable.GetValue("rules_saved"));
		}

		[Fact]
		public void FrameworkFileIsUnpackedFromZlibAfterItsHeaderIsChecked()
		{
			byte[] payload = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("{\"hello\":\"world\"}", 50)));
			byte[] packed;
			using (var ms = new MemoryStream())
			{
				using (var zlib = new ZLibStream(ms, CompressionLevel.Optimal))
					zlib.Write(payload, 0, payload.Length);
				packed = ms.ToArray();
			}
			const int code = 0x54534554, version = 3;
			var file = new MemoryStream();
			file.Write(Encoding.ASCII.GetBytes("BLFF"));
			foreach (int value in new[] { code, version, gtFileManager.kBlFileHeaderFlags_Compressed, packed.Length })
				file.Write(BitConverter.GetBytes(value));
			file.Write(packed);
			byte[] bytes = file.ToArray();

			var unpacked = new gtBuffer();
			Assert.Equal(BlErrorCode.kSuccess, gtFileManager.LoadFile(bytes, code, version, unpacked));
			Assert.Equal(payload, unpacked.Data.Take(unpacked.Size));

			Assert.Equal(BlErrorCode.kBadDataCode, gtFileManager.LoadFile(bytes, code + 1, version, new gtBuffer()));
			Assert.Equal(BlErrorCode.kBadVersion, gtFileManager.LoadFile(bytes, code, version + 1, new gtBuffer()));

			// Data without the header is taken as it is.
			var plain = new gtBuffer();
			Assert.Equal(BlErrorCode.kSuccess, gtFileManager.LoadFile(payload, code, version, plain));
			Assert.Equal(payload, plain.Data.Take(plain.Size));
		}

		[Fact]
		public void PermDataOutlivesARelaunch()
		{
			// The start-up writes the A/B group only when PermData has none (gtGameManager), so it is kept from then on.
			string device = GameHarness.NewDevice();
			Assert.True(GameHarness.Start(device));
			Assert.False(PermData.VarExists("rules_perm"));
			Assert.Equal(0, PermData.GetInt("rules_perm"));
			PermData.SetInt("rules_perm", 7);

			Assert.True(GameHarness.Start(device));
			Assert.Equal(7, PermData.GetInt("rules_perm"));
		}

		[Fact]
		public void TweenEndsAtItsValueAfterItsGameTimeAndCallsBack()
		{
			Assert.True(GameHarness.Start());
			var fade = new GameObject("rules_fade").AddComponent<gtTransitionObject>();
			fade.Alpha = 0f;
			gtTweenEvent done = null;
			float start = Time.time;
			gtTweener.AddTween(fade, 500f, gtTweener.EProgressStyle.Linear).TweenAlpha(1f).WithCallback(e => done = e);

			Player.RunFrames(6);
			Assert.Null(done);
			Assert.InRange(fade.Alpha, 0.3f, 0.5f);
			Assert.True(Player.RunUntil(() => done != null, 60));
			Assert.InRange(Time.time - start, 0.49f, 0.54f);
			Assert.Equal(1f, fade.Alpha, 4);
			Assert.Same(fade.gameObject, done.Target);
		}

		[Fact]
		public void AQuestPastItsTimeFailsAndIsReportedWhileOneInTimeStays()
		{
			Assert.True(GameHarness.Start());
			var quests = gtSingleton<QuestDataManager>.Instance;
			int cafe = gtHelpers.Hash("q_cafe_help");   // fail_time 86400 s from its start, two goals
			uint now = gtHelpers.SecondsSince1970();
			quests.GetActiveQuests().Clear();

			quests.RestartQuest("q_cafe_help", now - 600, new[] { false, false });
			Player.RunFrames(5);
			ActiveQuest inTime = quests.GetActiveQuestById(cafe);
			Assert.NotNull(inTime);
			Assert.InRange(quests.GetQuestTimeRemaining(inTime), 86400u - 610u, 86400u - 600u);

			quests.GetActiveQuests().Clear();
			quests.RestartQuest("q_cafe_help", now - 86401, new[] { false, false });
			Assert.True(Player.RunUntil(() => OnServer(me => me.Actions.Any(a =>
				(string)a["type"] == "qf" && (string)a["related_id"] == "q_cafe_help" && (string)a["status"] == "failure")), 300));
			Assert.Null(quests.GetActiveQuestById(cafe));
		}

		// ---------------------------------------------------------------- KwActionService

		[Fact]
		public void AnOrdinaryActionWaitsAndATerminatingOneSendsTheWholeQueue()
		{
			Assert.True(GameHarness.Start());
			KwActionService actions = KwActionService.GetInstance();
			actions.AddChatStartAction("rules_chat");
			Player.RunFrames(10);
			Assert.Contains("rules_chat", PlayerPrefs.GetString("actionQueue"));
			Assert.False(OnServer(me => me.Actions.Any(a => (string)a["related_id"] == "rules_chat")));

			actions.AddQuestFinishAction("rules_quest", "success", new List<Dictionary<object, object>>());
			Assert.True(Player.RunUntil(() => PlayerPrefs.GetString("actionQueue") == "", 300));
			Assert.Equal(new[] { "cs", "qf" }, OnServer(me => me.Actions.Where(a => ((string)a["related_id"]).StartsWith("rules_")).Select(a => (string)a["type"]).ToArray()));
		}

		[Fact]
		public void QueuedActionsAndCallbacksAreKeptInPlayerPrefsAndSentOnTheNextLaunch()
		{
			string device = GameHarness.NewDevice();
			Assert.True(GameHarness.Start(device));
			KwActionService actions = KwActionService.GetInstance();
			actions.AddProjectEndCheckToCallbackQueue(new Dictionary<string, object> { { "project_name", "rules_project" } });
			actions.AddChatStartAction("rules_saved_chat");
			Assert.False(OnServer(me => me.Actions.Any(a => (string)a["related_id"] == "rules_saved_chat")));
			Assert.Contains("ProjectEndCheck", PlayerPrefs.GetString("actionCallbackQueue"));
			Assert.Contains("rules_project", PlayerPrefs.GetString("actionCallbackQueue"));

			// A relaunch: the service is made anew and reads its queues from PlayerPrefs.
			Assert.True(GameHarness.Start(device));
			Assert.True(Player.RunUntil(() => OnServer(me => me.Actions.Any(a => (string)a["related_id"] == "rules_saved_chat")), 300));
			Assert.True(Player.RunUntil(() => PlayerPrefs.GetString("actionQueue") == "" && PlayerPrefs.GetString("actionCallbackQueue") == "", 300));
			Assert.Empty(KwActionService.GetInstance().GetActionCallbackQueue());
			Assert.Contains("ActionRunCallback:ProjectEndCheck", GameHarness.Log.ToString());
		}

		// ---------------------------------------------------------------- helpers

		class Outcome
		{
			public KwServerResponse Success, Error;
			public Exception Exception;
			public bool Done;
		}

		/// <summary>Sends the request as the game does (a coroutine of the game manager) and runs frames until it answers.</summary>
		static Outcome Send(KwServerRequest req)
		{
			var o = new Outcome();
			KwGameManager.BeginCoroutine(req.SendRequest(
				r => { o.Success = r; o.Done = true; },
				r => { o.Error = r; o.Done = true; },
				e => { o.Exception = e; o.Done = true; }));
			Assert.True(Player.RunUntil(() => o.Done, 600), "no answer to " + req.Category + "/" + req.Action);
			return o;
		}

		/// <summary>A server of the test's own on the loopback that answers every request with one status and body, and keeps the last request.</summary>
		sealed class Answering : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly string url;
			public string Method, RawUrl, Body;
			public WebHeaderCollection Headers;

			public Answering(int status, string body)
			{
				url = "http://127.0.0.1:" + GameServer.Server.FreePort() + "/";
				listener.Prefixes.Add(url);
				listener.Start();
				new Thread(() =>
				{
					while (true)
					{
						HttpListenerContext ctx;
						try { ctx = listener.GetContext(); }
						catch (Exception) { return; }
						Method = ctx.Request.HttpMethod;
						RawUrl = ctx.Request.RawUrl;
						Headers = (WebHeaderCollection)ctx.Request.Headers;
						using (var reader = new StreamReader(ctx.Request.InputStream)) Body = reader.ReadToEnd();
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						ctx.Response.StatusCode = status;
						ctx.Response.ContentType = "application/json";
						ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
						ctx.Response.Close();
					}
				}) { IsBackground = true }.Start();
			}

			/// <summary>Sends the request to this server (the game reads its server's address from the setting each time).</summary>
			public Outcome Send(KwServerRequest req)
			{
				string before = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				try
				{
					return RulesTests.Send(req);
				}
				finally
				{
					Environment.SetEnvironmentVariable("GAME_SERVER_URL", before);
				}
			}

			public void Dispose()
			{
				listener.Close();
			}
		}

		/// <summary>Reads or changes this device's user on the stand-in server, under the server's own lock.</summary>
		static T OnServer<T>(Func<GameServer.User, T> use)
		{
			var server = GameHarness.Server;
			lock (typeof(GameServer.Server).GetField("gate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server))
			{
				return use(server.Users[gtDevice.DeviceGUID]);
			}
		}

		static List<string> ServerLog()
		{
			return OnServer(me => GameHarness.Server.Log.ToList());
		}

		static GameServer.User AddUser(string name, int level, Action<GameServer.User> setUp)
		{
			return OnServer(me =>
			{
				var server = GameHarness.Server;
				var user = new GameServer.User { Uid = server.Users.Values.Max(u => u.Uid) + 1, Device = Guid.NewGuid().ToString(), Name = name, Level = level };
				user.Wearing["tops"] = 8;
				setUp(user);
				server.Users[user.Device] = user;
				return user;
			});
		}

		static JsonObject Gift(int id, string fields)
		{
			return JsonNode.Parse("{\"id\":" + id + ",\"to\":1,\"type\":\"avatar\",\"item_id\":8,\"name\":\"\",\"quantity\":2,\"route\":\"user\",\"comment\":\"\","
				+ "\"return_id\":0,\"created_at\":1700000000,\"deleted_at\":0," + fields + "}").AsObject();
		}

		static JsonObject Master()
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(GameHarness.Server.DataDirectory, "master.json"))).AsObject();
		}
	}
}
