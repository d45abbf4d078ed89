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
		// ---------------------------------------------------------------- KwServerRequest / KwServerResponse

		[Fact]
		public void RefusedRequestsSendNothingAndKeepTheirState()
		{
			Assert.True(GameHarness.Start());
			int logged = ServerLog().Count;

			// A query with a surrogate pair (an emoji): refused before sending, the state stays Ready.
			var rename = new KwServerRequest { Category = "account", Action = "user_name", Method = HTTPMethods.Put };
			rename.Query["name"] = "Mina \U0001F600";
			Outcome emoji = Send(rename);
			Assert.Equal(KwServerException.Types.RequestContainsSurrogatePairs, Assert.IsType<KwServerException>(emoji.Exception).Type);
			Assert.Equal(KwServerRequest.Status.Ready, rename.State);
			Assert.DoesNotContain(ServerLog().Skip(logged), line => line.Contains("/account/user_name"));
			Assert.DoesNotContain("\U0001F600", OnServer(me => me.Name));

			// Before the device has authorized (the platform unreachable at the start-up: its error dialog stays),
			// the game's request is refused, still before authorizing.
			Assert.False(GameHarness.Start(serverUrl: "http://127.0.0.1:" + GameServer.Server.FreePort(), maxFrames: 300));
			Exception refused = null;
			KwSystemManager.Instance.GetTotalGift(null, null, e => refused = e);
			Assert.True(Player.RunUntil(() => refused != null, 60));
			Assert.IsType<InvalidOperationException>(refused);
			Assert.Equal(KwServerRequest.Status.BeforeAuthorizing, GameHarness.Field<KwServerRequest>(KwSystemManager.Instance, "request").State);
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
		public void ServerTimeIsTheLastAnswersStampPlusWholeRealSeconds()
		{
			Assert.True(GameHarness.Start());
			using (var other = new Answering(200, "{\"content\":{},\"timestamp\":5000}"))
			{
				other.Send(new KwServerRequest { Category = "gift", Action = "num" });
			}
			Assert.Equal(5000u, KwServerRequest.GetServerTimeStamp());
			Thread.Sleep(1600);
			Assert.Equal(5001u, KwServerRequest.GetServerTimeStamp());

			// The stand-in server's next answer sets it to its clock (the wall clock, which the game's frames run ahead of).
			Send(new KwServerRequest { Category = "gift", Action = "num" });
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Assert.InRange(KwServerRequest.GetServerTimeStamp(), now - 1, now);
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
			List<KwRankingData> ranks = KwMasterData.LstRankData;
			Dictionary<int, KwNPCData> npcs = KwMasterData.LstNPCData;
			int logged = ServerLog().Count;

			Assert.True(GameHarness.Start(device));
			Assert.DoesNotContain(ServerLog().Skip(logged), line => line.Contains("/master/all"));
			// The tables are made anew, from the cache.
			Assert.NotSame(ranks, KwMasterData.LstRankData);
			Assert.NotSame(npcs, KwMasterData.LstNPCData);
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

			// The friend follows the player back; the other is only followed.
			GameServer.User friend = Other("RulesFriend"), followed = Other("RulesFollowed");
			GameHarness.Api(friend.Device, "POST", "bleeper/followings/" + info.UId);
			foreach (var user in new[] { friend, followed })
				Answer<bool>(done => KwSystemManager.Instance.SetFollowingUser(user.Uid, () => done(true), null, null));

			var players = Answer<List<KwPlayerDataModel>>(done => KwSystemManager.Instance.GetMultiUserInfo(friend.Uid + "," + followed.Uid, done, null, null));
			Assert.Equal(new[] { "RulesFriend", "RulesFollowed" }, players.Select(p => p.Name));
			Assert.Contains("\"tops\":8", players[0].avatarJson);

			var mutual = Answer<List<KwPlayerRelationDataModel>>(done => KwSystemManager.Instance.GetAllMutualUserID(info.UId, done, null, null));
			KwPlayerRelationDataModel only = Assert.Single(mutual);
			Assert.Equal(friend.Uid, only.UId);
			Assert.True(only.IsMutual);
			Assert.Equal("RulesFriend", only.Name);
		}

		[Fact]
		public void ClosetListsTheItemsOfTheCategoryWithTheirQuantities()
		{
			Assert.True(GameHarness.Start());
			GameServer.User bea = Other("Bea");
			string ids = string.Join(" ", new[] { Gift(bea, 8, 2), Gift(bea, 7, 1), Gift(bea, 2, 1) });
			Answer<bool>(done => KwSystemManager.Instance.ReceiveGift(ids, () => done(true), null, null));

			var tops = Answer<List<KwMyAvatarClosetData>>(done => KwSystemManager.Instance.GetAvatarCloset("tops", done, null, null));
			Assert.Equal(new[] { 7, 8 }, tops.Select(i => i.Id));
			Assert.Equal(new[] { 1, 2 }, tops.Select(i => i.Quantity));
			Assert.Equal(new[] { 1, 2 }, tops.Select(i => i.GiftAbleQuatity));
			Assert.Empty(Answer<List<KwMyAvatarClosetData>>(done => KwSystemManager.Instance.GetAvatarCloset("hat1", done, null, null)));
		}

		[Fact]
		public void GiftListReadsEachOpenGiftAndTheTotalAndIsEmptyWithoutGifts()
		{
			Assert.True(GameHarness.Start());
			Func<(int total, List<KwGiftData> gifts)> list = () => Answer<(int, List<KwGiftData>)>(done =>
				KwSystemManager.Instance.GetListGiftData((n, l) => done((n, l)), null, null));
			var none = list();
			Assert.Equal(0, none.total);
			Assert.Empty(none.gifts);

			GameServer.User bea = Other("Bea");
			GameHarness.Api(bea.Device, "POST", "avatar/thumbnail");
			int shirts = Gift(bea, 8, 2), received = Gift(bea, 7, 1);
			Answer<bool>(done => KwSystemManager.Instance.ReceiveGift(received.ToString(), () => done(true), null, null));
			var (total, gifts) = list();
			// The received gift is listed too (shown as received); the total counts those still to receive.
			Assert.Equal(1, total);
			Assert.Equal(new[] { shirts, received }, gifts.Select(g => g.Id));
			Assert.Equal("Bea", gifts[0].SenderName);
			Assert.Equal(bea.Uid, gifts[0].From);
			Assert.Equal(8, gifts[0].ItemId);
			Assert.Equal(2, gifts[0].Quantity);
			Assert.InRange(gifts[0].CreatedAt, gtHelpers.SecondsSince1970() - 60, gtHelpers.SecondsSince1970());
			Assert.Equal((uint)bea.ThumbLast, gifts[0].ThumbLast);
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
			var fade = GameHarness.Field<gtTransitionObject>(KwGameManager.Instance, "transitionObject");
			gtTweenEvent done = null;
			float start = Time.time;
			KwGameManager.Instance.FadeOutScreen(0.5f, e => done = e);

			Player.RunFrames(6);
			Assert.Null(done);
			Assert.InRange(fade.Alpha, 0.05f, 0.95f);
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

			quests.RestartQuest("q_cafe_help", now - 86401, new[] { false, false });
			Assert.True(Player.RunUntil(() => OnServer(me => me.Actions.Any(a =>
				(string)a["type"] == "qf" && (string)a["related_id"] == "q_cafe_help" && (string)a["status"] == "failure")), 300));
			Assert.Null(quests.GetActiveQuestById(cafe));

			quests.RestartQuest("q_cafe_help", now - 600, new[] { false, false });
			Player.RunFrames(5);
			ActiveQuest inTime = quests.GetActiveQuestById(cafe);
			Assert.NotNull(inTime);
			Assert.InRange(quests.GetQuestTimeRemaining(inTime), 86400u - 610u, 86400u - 600u);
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

		/// <summary>Reads this device's user on the stand-in server, under the server's own lock.</summary>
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

		/// <summary>Another player (a second phone) who made a first avatar in a Striped Shirt (8; the maker's items 1-7) and bought a second; their record.</summary>
		static GameServer.User Other(string name)
		{
			GameServer.User other = GameHarness.OtherPlayer(name);
			GameHarness.Api(other.Device, "PUT", "avatar/wearing?first=1&tops=8");
			GameHarness.Api(other.Device, "POST", "shop/purchase?1=1");
			return other;
		}

		/// <summary>That player's gift of an avatar item to the game's player, by the gift route; its id.</summary>
		static int Gift(GameServer.User from, int item, int quantity)
		{
			return (int)GameHarness.Api(from.Device, "POST", "gift?type=avatar&item_id=" + item + "&quantity=" + quantity + "&to=" + KwGameManager.Instance.PlayerInfo.UId)["id"];
		}

		/// <summary>Makes the game's call, handing it the callback, and runs frames until it answers; the answer.</summary>
		static T Answer<T>(Action<Action<T>> call)
		{
			T answer = default(T);
			bool done = false;
			call(a => { answer = a; done = true; });
			Assert.True(Player.RunUntil(() => done, 300), "no answer");
			return answer;
		}

		static JsonObject Master()
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(GameHarness.Server.DataDirectory, "master.json"))).AsObject();
		}
	}
}
