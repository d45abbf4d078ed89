// Stands in for the game's API server (see Server.cs): the routes, each answering from the master data and the
// device's state, which the fields the client sends change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
		JsonObject master = new JsonObject();
		int nextUid = 100001;

		/// <summary>Where the devices' state is kept between runs (none: in memory only).</summary>
		public string StateFile;
		static readonly JsonSerializerOptions stateOptions = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>What is kept between runs: the devices, the feed's posts and the platform accounts.</summary>
		public class State
		{
			public List<User> Users = new List<User>();
			public List<JsonObject> Feed = new List<JsonObject>();
			public List<Account> Accounts = new List<Account>();
		}

		void LoadState()
		{
			if (StateFile == null || !File.Exists(StateFile)) return;
			var state = JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile), stateOptions);
			foreach (var user in state.Users)
			{
				Users[user.Device] = user;
				nextUid = Math.Max(nextUid, user.Uid + 1);
			}
			feed.AddRange(state.Feed);
			foreach (var account in state.Accounts) Accounts[account.Credential] = account;
		}

		void SaveState()
		{
			if (StateFile == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
			var state = new State { Users = Users.Values.ToList(), Feed = feed, Accounts = Accounts.Values.ToList() };
			File.WriteAllText(StateFile, JsonSerializer.Serialize(state, stateOptions));
		}

		/// <summary>
		/// The operator's settings, beside the state file (server-settings.json), read at each request: "error_code"
		/// (every API route answers it; 9999 is the update-needed answer), "stop_service" and "stop_refund" (Unix
		/// seconds), and global/initialize's flags "enable_refund", "stop_payment", "warn_payment",
		/// "warn_payment_message", "stop_spending", "boot_message".
		/// </summary>
		public string SettingsFile { get { return StateFile == null ? null : Path.Combine(Path.GetDirectoryName(StateFile), "server-settings.json"); } }

		void ReadSettings()
		{
			settings = SettingsFile != null && File.Exists(SettingsFile) ? JsonNode.Parse(File.ReadAllText(SettingsFile)).AsObject() : new JsonObject();
		}

		/// <summary>A player's thumbnail: beside the state file, or in a folder of this server's port when it keeps no state.</summary>
		string ThumbFile(int uid)
		{
			string dir = StateFile != null ? Path.GetDirectoryName(StateFile) : Path.Combine(Path.GetTempPath(), "game-server-" + Port);
			return Path.Combine(dir, "thumbs", uid.ToString());
		}

		void LoadMaster()
		{
			LoadState();
			string file = Path.Combine(DataDirectory, "master.json");
			if (File.Exists(file))
			{
				master = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			}
		}

		JsonArray Table(string name)
		{
			return master[name] as JsonArray ?? new JsonArray();
		}

		User UserById(int uid)
		{
			return Users.Values.FirstOrDefault(u => u.Uid == uid);
		}

		/// <summary>
		/// Adds fans to the player (if any), whose rank then follows them as the client reads the master's rank table
		/// (KwMasterData.GetRankDataByFan: the lowest rank whose "fans" the player has not reached; past them all, the
		/// highest); each rank newly reached gives its reward, as the rank-up popup shows it.
		/// </summary>
		void AddFans(User user, int fans)
		{
			if (user == null) return;
			user.Add("fans", fans);
			var ranks = Table("rank").OfType<JsonObject>().OrderBy(r => (int)r["rank"]).ToList();
			var reached = ranks.FirstOrDefault(r => user.Fans < (int)r["fans"]) ?? ranks.LastOrDefault();
			int rank = reached == null ? user.Rank : (int)reached["rank"];
			foreach (JsonObject row in ranks.Where(r => (int)r["rank"] > user.Rank && (int)r["rank"] <= rank))
				user.Give((string)row["reward_type"], (int)row["reward_id"], (int)row["reward_amount"]);
			user.Rank = Math.Max(user.Rank, rank);
		}

		/// <summary>The service's close status (the settings' flags of global/initialize) added to that content.</summary>
		JsonObject CloseStatus(JsonObject info)
		{
			string boot = (string)settings["boot_message"] ?? "";
			info["has_boot_message"] = boot != "";
			info["boot_message"] = boot;
			info["warn_payment"] = (bool?)settings["warn_payment"] ?? false;
			info["warn_payment_message"] = (string)settings["warn_payment_message"] ?? "";
			info["stop_payment"] = (bool?)settings["stop_payment"] ?? false;
			info["stop_spending"] = (bool?)settings["stop_spending"] ?? false;
			info["enable_refund"] = (bool?)settings["enable_refund"] ?? false;
			info["stop_service"] = (long?)settings["stop_service"] ?? StopService;
			info["stop_refund"] = (long?)settings["stop_refund"] ?? StopRefund;
			return info;
		}

		Reply Api(Request r)
		{
			int errorCode = (int?)settings["error_code"] ?? ErrorCodeForAll;
			if (errorCode == 9999)
			{
				// The client reads the service's close status from this answer too.
				var update = Error(403, 9999, "update required");
				update.Body["content"] = CloseStatus(new JsonObject());
				return update;
			}
			if (errorCode != 0) return Error(500, errorCode, "server error");

			User user;
			Users.TryGetValue(r.Device, out user);
			string route = r.Method + " " + r.Category;

			if (route == "PUT register")
			{
				if (user == null)
				{
					user = NewUser(r.Device);
				}
				LinkAccount(user, r);
				return Ok(user.Info(), Guid.NewGuid().ToString("N"));
			}
			if (user == null)
			{
				return Error(403, 3000, "not registered");
			}
			LinkAccount(user, r);

			switch (route + "/" + r.Action)
			{
				case "POST global/initialize":
					return Ok(CloseStatus(user.Info()), Guid.NewGuid().ToString("N"));
				case "GET master/all":
				{
					// The serial codes stay on the server.
					var all = master.DeepClone().AsObject();
					all.Remove("serial");
					return Ok(all);
				}
				case "POST global/sync":
					return Ok(new JsonObject { ["variable"] = user.Variables.DeepClone(), ["quest"] = user.Quests.DeepClone(), ["project"] = user.Projects.DeepClone() });
				case "POST scenario/action":
					return ScenarioAction(user, r);
				case "GET feature/status":
					return FeatureStatus(user, r.Param(0));
				case "GET avatar/closet":
					return Ok(User.Quantities(user.Closet, ItemsOf("avatar", r.Param(0))));
				case "GET avatar/wearing":
				{
					int id = ParseInt(r.Param(0));
					return Ok((UserById(id)?.Info() ?? NpcInfo(id) ?? user.Info())["avatar"].DeepClone());
				}
				case "PUT avatar/wearing":
					foreach (var f in r.Fields.Where(f => f.Key != "first" && f.Key != "uid"))
					{
						int id;
						if (!int.TryParse(f.Value, out id)) continue;
						user.Wearing[f.Key] = id;
						// The first avatar, made at registration, gives the player the items it wears.
						if (r.Field("first") == "1" && id > 0 && !user.Closet.ContainsKey(id)) user.Closet[id] = 1;
					}
					// and the default items 1-7, as the character maker gives them (TopSceneCharacterMakerController.SetDefaultAvatar).
					if (r.Field("first") == "1") for (int id = 1; id <= 7; id++) if (!user.Closet.ContainsKey(id)) user.Closet[id] = 1;
					return Ok(user.Info()["avatar"].DeepClone());
				case "POST avatar/thumbnail":
					user.ThumbLast = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					if (r.Photo != null)
					{
						string thumb = ThumbFile(user.Uid);
						Directory.CreateDirectory(Path.GetDirectoryName(thumb));
						File.WriteAllBytes(thumb, r.Photo);
					}
					return Ok(new JsonObject { ["thumb_last"] = user.ThumbLast });
				case "GET account/user":
					// Several ids come as one path parameter, "3/7" (FeedDetailController) or "3,7".
					return Ok(new JsonArray(r.Param(0) == null ? new JsonNode[] { user.Info() }
						: string.Join(",", r.Path.Skip(2)).Split(',').Select(ParseInt).Select(id => UserById(id)?.Info() ?? NpcInfo(id)).Where(u => u != null).Select(u => (JsonNode)u).ToArray()));
				case "GET account/user_name":
				{
					var other = UserById(ParseInt(r.Param(0))) ?? user;
					return Ok(new JsonObject { ["name"] = other.Name });
				}
				case "PUT account/user_name":
					user.Name = r.Field("name", user.Name);
					return Ok(new JsonObject { ["name"] = user.Name });
				case "GET account/greeting":
					return Ok(new JsonObject { ["greeting"] = user.Greeting });
				case "PUT account/greeting":
					user.Greeting = r.Field("greeting", user.Greeting);
					return Ok(new JsonObject { ["greeting"] = user.Greeting });
				case "GET account/random":
				{
					var others = Users.Values.Where(u => u != user).OrderBy(u => Guid.NewGuid()).Take(1);
					return Ok(new JsonArray(others.Select(u => { var o = u.Info(); o["greeting"] = u.Greeting; return (JsonNode)o; }).ToArray()));
				}
				case "GET room/interiors":
				{
					var list = User.Quantities(user.Interiors);
					foreach (JsonObject item in list)
					{
						int id = (int)item["id"];
						item["put_quantity"] = user.Rooms.Values.Sum(room => room.Values.Count(v => v == id.ToString()));
					}
					return Ok(list);
				}
				case "GET room/index":
				{
					// An NPC's id (a chat's visit_friend_home) answers the room of its master row.
					var npcRoom = NpcInfo(r.IntField("uid"))?["room"];
					if (npcRoom != null) return Ok(npcRoom.DeepClone());
					var owner = UserById(r.IntField("uid")) ?? user;
					Dictionary<string, string> room;
					owner.Rooms.TryGetValue(r.Param(0) ?? "1", out room);
					var o = new JsonObject();
					if (room != null) foreach (var slot in room) o[slot.Key] = ParseInt(slot.Value);
					return Ok(o);
				}
				case "PUT room/index":
				{
					var room = new Dictionary<string, string>();
					foreach (var f in r.Fields.Where(f => f.Key != "uid")) room[f.Key] = f.Value;
					user.Rooms[r.Param(0) ?? "1"] = room;
					return Ok(new JsonObject());
				}
				case "POST shop/purchase":
					return ShopPurchase(user, r);
				case "POST shop/exchange":
				{
					int cash = r.IntField("cash_amount");
					int rate = (int?)master["constant"]?["diamond_to_cash"] ?? 100;
					int diamonds = (cash + rate - 1) / rate;
					if (cash <= 0 || !user.Add("diamond", -diamonds)) return Error(400, 1001, "not enough diamonds");
					user.Add("cash", cash);
					return Ok(new JsonObject { ["cash"] = cash, ["diamond"] = diamonds, ["now_cash"] = user.Cash, ["now_diamond"] = user.Diamond });
				}
				case "POST shop/recharge":
				case "POST shop/cash":
				{
					var item = Table("shop").OfType<JsonObject>().FirstOrDefault(s => (int?)s["id"] == ParseInt(r.Param(0)));
					if (item == null) return Error(404, 1002, "no such item");
					// A currency pack (type "energy" or "cash") costs "diamond" and gives "amount" of its type.
					if ((string)item["type"] != (r.Action == "recharge" ? "energy" : "cash")) return Error(404, 1002, "no such item");
					int price = (int?)item["diamond"] ?? 0;
					if (!user.Add("diamond", -price)) return Error(400, 1001, "not enough diamonds");
					int amount = (int?)item["amount"] ?? 0;
					int energy = r.Action == "recharge" ? amount : 0, cash = r.Action == "cash" ? amount : 0;
					user.Add("energy", energy);
					user.Add("cash", cash);
					return Ok(new JsonObject { ["diamond"] = price, ["energy"] = energy, ["cash"] = cash, ["now_diamond"] = user.Diamond, ["now_energy"] = user.Energy, ["now_cash"] = user.Cash });
				}
				case "GET gacha/can_free":
					return Ok(JsonValue.Create(CanDrawFree(user, r.Param(0))));
				case "POST gacha/purchase":
					return Gacha(user, r.Param(0));
				case "GET gift/index":
				case "GET gift/":
				{
					// Received gifts ("finished") come too, shown as received; the count is of those still to receive.
					// Without gifts the data key is left out, as the client's gift handler expects.
					var o = new JsonObject { ["total_items"] = user.Gifts.Count(g => (string)g["status"] != "finished") };
					if (user.Gifts.Count > 0) o["data"] = new JsonArray(user.Gifts.Select(g => (JsonNode)g.DeepClone()).ToArray());
					return Ok(o);
				}
				case "GET gift/num":
					// The client reads the count itself as the content (KwSystemManager.GetTotalGift).
					return Ok(JsonValue.Create(user.Gifts.Count(g => (string)g["status"] != "finished")));
				case "PUT gift/":
				case "PUT gift/index":
					// Receive-all sends the ids space-separated (GiftBoxDialogController.OnClickReceiveAllGift).
					foreach (var id in (r.Field("gift_ids") ?? "").Split(' ', ',').Select(ParseInt))
					{
						var gift = user.Gifts.FirstOrDefault(g => (int)g["id"] == id && (string)g["status"] != "finished");
						if (gift == null) continue;
						// "finished" marks a received gift for the client (GiftBoxDialogController).
						gift["status"] = "finished";
						var items = (string)gift["type"] == "interior" ? user.Interiors : user.Closet;
						int itemId = (int)gift["item_id"];
						items[itemId] = items.GetValueOrDefault(itemId) + (int)gift["quantity"];
					}
					return Ok(new JsonObject { ["total_items"] = user.Gifts.Count(g => (string)g["status"] != "finished") });
				case "POST gift/":
				case "POST gift/index":
					return SendGift(user, r);
				case "GET bleeper/followings":
				{
					var owner = r.Param(0) == null ? user : UserById(ParseInt(r.Param(0))) ?? user;
					return Ok(Relations(user, owner.Followings.Select(UserById).Where(u => u != null)));
				}
				case "GET bleeper/followers":
				{
					var owner = UserById(ParseInt(r.Param(0))) ?? user;
					return Ok(Relations(user, Users.Values.Where(u => u.Followings.Contains(owner.Uid))));
				}
				case "GET bleeper/contacts":
				{
					var list = Relations(user, Users.Values.Where(u => u != user && (user.Followings.Contains(u.Uid) || u.Followings.Contains(user.Uid))));
					// with_npc=1 lists the master's NPCs too, by their npc id.
					if (r.Field("with_npc") == "1")
					{
						foreach (var npc in Table("npc").OfType<JsonObject>().Select(n => NpcInfo((int)n["id"])).Where(n => n != null))
						{
							npc.Remove("room");
							npc["mutual"] = true;
							npc["is_npc"] = true;
							list.Add(npc);
						}
					}
					return Ok(list);
				}
				case "POST bleeper/followings":
					user.Followings.Add(ParseInt(r.Param(0)));
					return Ok(new JsonObject { ["uid"] = ParseInt(r.Param(0)) });
				case "DELETE bleeper/followings":
					user.Followings.Remove(ParseInt(r.Param(0)));
					return Ok(new JsonObject { ["uid"] = ParseInt(r.Param(0)) });
				case "GET leaderboard/fans":
					return Ok(new JsonArray(Users.Values.OrderByDescending(u => u.Fans).Select(u => (JsonNode)new JsonObject { ["user"] = u.Info(), ["is_followed"] = user.Followings.Contains(u.Uid) }).ToArray()));
				case "GET info/index":
				{
					// Newest first, nine to a page (the news dialog's page size).
					var news = Table("info").OrderByDescending(n => (int)n["id"]).ToList();
					int page = Math.Max(1, r.IntField("page", 1));
					return Ok(new JsonObject
					{
						["total_pages"] = Math.Max(1, (news.Count + 8) / 9),
						["data"] = new JsonArray(news.Skip((page - 1) * 9).Take(9).Select(n => n.DeepClone()).ToArray()),
					});
				}
				case "GET info/num":
					return Ok(JsonValue.Create(Table("info").Count(n => (int?)n["id"] > ParseInt(r.Param(0)))));
				case "POST promotion/serial":
					return Serial(user, r.Param(0));
				case "GET photobooth/usable":
					return Ok(User.Quantities(user.PhotoBooth));
			}
			if (r.Category == "bleeper")
			{
				return Feed(user, r);
			}
			return Error(404, 404, "unknown route " + route + "/" + r.Action);
		}

		static int ParseInt(string s)
		{
			int v;
			return int.TryParse(s, out v) ? v : 0;
		}

		User NewUser(string device)
		{
			var user = new User { Uid = nextUid++, Device = device };
			var start = master["constant"] as JsonObject;
			user.Cash = (int?)start?["initial_cash"] ?? 1000;
			user.Diamond = (int?)start?["initial_diamond"] ?? 0;
			user.Energy = (int?)start?["initial_energy"] ?? 30;
			// The first room: one of each plain ("normal") interior (the client reads an empty interior list as no room and waits).
			foreach (JsonObject item in Table("interior").OfType<JsonObject>().Where(i => (string)i["type"] == "normal")) user.Interiors[(int)item["id"]] = 1;
			Users[device] = user;
			return user;
		}

		/// <summary>An NPC's id where no player has it (the chats' become_friend, visit_friend_home): the player info of its master row, with its room.</summary>
		JsonObject NpcInfo(int id)
		{
			var npc = UserById(id) == null ? Table("npc").OfType<JsonObject>().FirstOrDefault(n => (int)n["id"] == id) : null;
			if (npc == null) return null;
			return new JsonObject
			{
				["uid"] = id, ["name"] = (string)npc["name"], ["rank"] = (int?)npc["rank"] ?? 1, ["level"] = 1, ["fans"] = 0, ["thumb_last"] = 0,
				["avatar"] = npc["avatar"]?.DeepClone(), ["room"] = npc["room"]?.DeepClone(),
			};
		}

		IEnumerable<int> ItemsOf(string table, string category)
		{
			if (string.IsNullOrEmpty(category)) return null;
			return Table(table).OfType<JsonObject>().Where(i => string.Equals((string)i["category"], category, StringComparison.OrdinalIgnoreCase)).Select(i => (int)i["id"]).ToList();
		}

		JsonArray Relations(User me, IEnumerable<User> users)
		{
			return new JsonArray(users.Select(u =>
			{
				var o = u.Info();
				o["mutual"] = me.Followings.Contains(u.Uid) && u.Followings.Contains(me.Uid);
				o["is_npc"] = false;
				return (JsonNode)o;
			}).ToArray());
		}

		/// <summary>The player's progress in an event: its EP and each shop's regular points, the level following from the shop's regularness steps.</summary>
		Reply FeatureStatus(User user, string key)
		{
			var feature = Table("feature").OfType<JsonObject>().FirstOrDefault(f => (string)f["key"] == key);
			if (feature == null) return Error(404, 1004, "no such feature");
			var shops = new JsonArray();
			foreach (JsonObject shop in (feature["params"]?["shops"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				int id = (int)shop["id"];
				int point = user.FeaturePoints.GetValueOrDefault(key + "/" + id);
				int lv = (shop["regularness_step"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Where(s => point >= (int)s["value"]).Select(s => (int)s["regularness"]).DefaultIfEmpty(0).Max();
				shops.Add(new JsonObject { ["shop_id"] = id, ["regularness_lv"] = lv, ["regularness_point"] = point });
			}
			return Ok(new JsonObject { ["current_ep"] = user.FeaturePoints.GetValueOrDefault(key), ["shops"] = shops });
		}

		/// <summary>
		/// An event project ("event_..improve..") finished at a shop of the running improve event (the scene of the
		/// last project start) gives the event its params' add_ep_base in EP and in the shop's regular points.
		/// </summary>
		JsonObject FeatureProjectResult(User user, JsonObject finish)
		{
			string project = (string)finish["related_id"] ?? "";
			if (!project.Contains("event_") || !project.Contains("improve")) return null;
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var start = user.Actions.LastOrDefault(a => (string)a["type"] == "ps");
			foreach (JsonObject feature in Table("feature").OfType<JsonObject>().Where(f => (string)f["type"] == "improve" && (long)f["session_from"] <= now && now < (long)f["session_to"]))
			{
				var shop = (feature["params"]?["shops"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(s => (string)s["scene_name"] == (string)start?["scene_name"]);
				if (shop == null) continue;
				string key = (string)feature["key"];
				int ep = (int?)feature["params"]["add_ep_base"] ?? 0;
				user.FeaturePoints[key] = user.FeaturePoints.GetValueOrDefault(key) + ep;
				user.FeaturePoints[key + "/" + shop["id"]] = user.FeaturePoints.GetValueOrDefault(key + "/" + shop["id"]) + ep;
				var steps = (shop["regularness_step"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(s => (int)s["value"]).ToList();
				return new JsonObject
				{
					["key"] = key, ["add_ep_base"] = ep, ["regularness_bonus"] = 0, ["boost_bonus"] = 0,
					["shop_regularness"] = user.FeaturePoints[key + "/" + shop["id"]], ["shop_regularness_max"] = steps.DefaultIfEmpty(0).Max(),
				};
			}
			return null;
		}

		Reply ScenarioAction(User user, Request r)
		{
			var chunk = JsonNode.Parse(r.Field("chunk") ?? "[]") as JsonArray ?? new JsonArray();
			JsonObject featureResult = null;
			int level = user.Level;
			foreach (JsonObject act in chunk.OfType<JsonObject>())
			{
				if ((string)act["type"] == "pf") featureResult = FeatureProjectResult(user, act) ?? featureResult;
				user.Actions.Add((JsonObject)act.DeepClone());
				Record(user, act);
				foreach (JsonObject cost in (act["costs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				{
					user.Add((string)cost["name"], -(int)(double)cost["amount"]);
				}
				foreach (JsonObject reward in (act["rewards"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				{
					if (reward["amount"] != null) user.Add((string)reward["name"], (int)(double)reward["amount"]);
				}
				if ((string)act["type"] == "co")
				{
					// A chat option comes as its chat, the path of the options picked before it and its index: its
					// costs and rewards are the master's.
					var node = (Table("chat").OfType<JsonObject>().FirstOrDefault(c => (string)c["id"] == (string)act["related_id"])?["chat_tree"] as JsonArray)?[0] as JsonObject;
					foreach (JsonNode step in act["path"] as JsonArray ?? new JsonArray())
						node = (node?["options"] as JsonArray)?[(int)(double)step]?["next_chat"] as JsonObject;
					var option = (node?["options"] as JsonArray)?.ElementAtOrDefault((int)(double)act["idx"]) as JsonObject;
					foreach (JsonObject cost in (option?["costs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
						if (!user.Add((string)cost["name"], -(int)(double)cost["amount"])) return Error(400, 1001, "not enough " + (string)cost["name"]);
					foreach (JsonObject reward in (option?["rewards"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
						user.Add((string)reward["name"], (int)(double)reward["amount"]);
					Outcome(user, option);
				}
				if ((string)act["type"] == "mv")
				{
					string to = act["related_id"]?.ToString();
					var map = Table("map").OfType<JsonObject>().FirstOrDefault(m => (string)m["scene_name"] == to || m["id"]?.ToString() == to);
					// The client sends a move without its cost (gtGameManager.StartSceneTransition) and takes the
					// balances from this answer: the fare is the coin of the connection from the player's place.
					int fare = map == null || act["costs"] != null ? 0
						: (int?)Table("map").OfType<JsonObject>().FirstOrDefault(m => (int?)m["id"] == user.Location)?["connection"]?[map["id"].ToString()] ?? 0;
					if (!user.Add("cash", -fare)) return Error(400, 1001, "not enough cash");
					if (map != null) user.Location = (int)map["id"];
				}
			}
			// The player's level follows the xp (the master level table), as the client raises it (TopHudController).
			user.Level = Table("level").OfType<JsonObject>().Where(l => (int)l["xp"] <= user.Xp).Select(l => (int)l["level"]).Append(user.Level).Max();
			// Each level reached gives its row's energy and diamond, as the level-up popup shows them.
			foreach (JsonObject row in Table("level").OfType<JsonObject>().Where(l => (int)l["level"] > level && (int)l["level"] <= user.Level))
			{
				user.Add("energy", (int?)row["energy"] ?? 0);
				user.Add("diamond", (int?)row["diamond"] ?? 0);
			}
			var status = new JsonObject { ["cash"] = user.Cash, ["energy"] = user.Energy, ["xp"] = user.Xp, ["location"] = user.Location };
			if (featureResult != null) status["feature_project_result"] = featureResult;
			return Ok(status);
		}

		/// <summary>
		/// What global/sync gives back, kept as the posted actions change it by the master data: a finished quest's
		/// outcome ("success" or the fail one), projects as they start, progress (a task's "project" reward) and
		/// finish. A chat option's outcome is kept where its option is found.
		/// </summary>
		void Record(User user, JsonObject act)
		{
			string id = (string)act["related_id"] ?? "";
			switch ((string)act["type"])
			{
				case "qf":
					user.Quests.Remove(id);
					var quest = Table("quest").OfType<JsonObject>().FirstOrDefault(q => (string)q["id"] == id);
					Outcome(user, quest?[(string)act["status"] == "success" ? "success" : "fail"] as JsonObject);
					break;
				case "ps":
				case "if":
				{
					var partner = new JsonArray();
					if (act["partner"] != null)
						partner.Add(new JsonObject { ["type"] = (string)act["partner_type"] ?? "n", ["id"] = (int)(double)act["partner"], ["scene_name"] = (string)act["scene_name"] ?? "" });
					user.Projects[id] = new JsonObject { ["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["progress"] = 0, ["partner"] = partner };
					break;
				}
				case "tp":
				{
					var rewards = (act["rewards"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
					var project = user.Projects[(string)act["project_id"] ?? ""] as JsonObject;
					if (project != null)
						project["progress"] = (int)project["progress"] + rewards.Where(w => (string)w["name"] == "project").Sum(w => (int)(double)w["amount"]);
					break;
				}
				case "pf":
					user.Projects.Remove(id);
					break;
			}
		}

		/// <summary>An outcome's var_changes ("set" or "change"), by the variable's hashed name as the client keys them, and the quests its "TODO" events start.</summary>
		void Outcome(User user, JsonObject outcome)
		{
			if (outcome == null) return;
			foreach (JsonObject change in (outcome["var_changes"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				string key = VariableKey((string)change["name"]);
				user.Variables[key] = change["set"] != null ? (int)change["set"] : ((int?)user.Variables[key] ?? 0) + ((int?)change["change"] ?? 0);
			}
			foreach (JsonObject ev in (outcome["events"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				string name = (string)ev["name"], param = (string)(ev["params"] as JsonArray)?.FirstOrDefault();
				var quest = Table("quest").OfType<JsonObject>().FirstOrDefault(q => (string)q["id"] == param);
				if (name == "TODO" && quest != null)
					user.Quests[param] = new JsonObject { ["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["goals"] = new JsonArray((quest["goals"] as JsonArray ?? new JsonArray()).Select(g => (JsonNode)false).ToArray()) };
				// The client's own variable of this event (KwQuestEventHandler).
				if (name == "show_main_ui") user.Variables[VariableKey(name)] = 1;
			}
		}

		/// <summary>A variable's key in the client's table: the FNV-1a hash of its name (gtHelpers.Hash).</summary>
		static string VariableKey(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) hash = (hash ^ b) * 16777619;
			return unchecked((int)hash).ToString();
		}

		Reply ShopPurchase(User user, Request r)
		{
			int cashCost = 0, diamondCost = 0;
			var bought = new List<(JsonObject item, int count)>();
			foreach (var f in r.Fields)
			{
				var item = Table("shop").OfType<JsonObject>().FirstOrDefault(s => s["id"]?.ToString() == f.Key);
				int count = ParseInt(f.Value);
				if (item == null || count <= 0) continue;
				if ((string)item["type"] != "avatar" && (string)item["type"] != "interior") continue;
				int diamond = (int?)item["diamond"] ?? 0;
				if (diamond > 0) diamondCost += diamond * count;
				else cashCost += ((int?)item["cash"] ?? 0) * count;
				bought.Add((item, count));
			}
			if (bought.Count == 0) return Error(400, 1005, "nothing to buy");
			if (user.Cash < cashCost || user.Diamond < diamondCost) return Error(400, 1001, "not enough money");
			user.Add("cash", -cashCost);
			user.Add("diamond", -diamondCost);
			var list = new JsonArray();
			foreach (var (item, count) in bought)
			{
				int id = (int?)item["item_id"] ?? (int)item["id"];
				var items = (string)item["type"] == "interior" ? user.Interiors : user.Closet;
				items[id] = items.GetValueOrDefault(id) + count;
				list.Add(new JsonObject { ["id"] = id, ["quantity"] = items[id] });
			}
			return Ok(new JsonObject { ["now_cash"] = user.Cash, ["now_diamond"] = user.Diamond, ["bought_items"] = list });
		}

		/// <summary>A gacha whose params say "free" gives each player one draw a day (UTC) without diamonds.</summary>
		bool CanDrawFree(User user, string key)
		{
			var feature = Table("feature").OfType<JsonObject>().FirstOrDefault(f => (string)f["key"] == key);
			bool free = feature?["params"]?["free"] is JsonValue v && v.TryGetValue(out bool b) && b;
			return free && !user.Actions.Any(a => (string)a["type"] == "gacha_free" && (string)a["key"] == key && (long?)a["day"] == Today());
		}

		static long Today()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
		}

		Reply Gacha(User user, string key)
		{
			// "first" is the tutorial draw, free, from the "gacha" table; any other key is a gacha feature,
			// priced in its params' "diamond".
			var feature = Table("feature").OfType<JsonObject>().FirstOrDefault(f => (string)f["key"] == key && (string)f["type"] == "gacha");
			if (key != "first" && feature == null) return Error(404, 1004, "no such gacha");
			var pool = (key == "first" ? Table("gacha") : feature["params"]?["items"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
			if (pool.Count == 0) return Error(404, 1004, "no such gacha");
			if (key != "first")
			{
				if (CanDrawFree(user, key))
				{
					user.Actions.Add(new JsonObject { ["type"] = "gacha_free", ["key"] = key, ["day"] = Today() });
				}
				else
				{
					int price = (int?)feature["params"]?["diamond"] ?? 0;
					if (!user.Add("diamond", -price)) return Error(400, 1001, "not enough diamonds");
				}
			}
			var pick = pool[new Random().Next(pool.Count)];
			int id = (int)pick["id"];
			string type = (string)pick["type"] ?? "avatar";
			// A package gives what its "package" row lists.
			var package = Table("package").OfType<JsonObject>().FirstOrDefault(p => (int?)p["id"] == id);
			var contents = type == "package" && package != null
				? (package["params"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(c => ((string)c["type"], (int?)c["id"] ?? 0, (int?)c["amount"] ?? 1)).ToList()
				: new List<(string, int, int)> { (type, id, 1) };
			foreach (var (itemType, itemId, amount) in contents)
				user.Give(itemType, itemId, amount);
			return Ok(new JsonObject { ["type"] = type, ["id"] = id, ["rarity"] = pick["rarity"]?.ToString() ?? "normal", ["now_diamond"] = user.Diamond });
		}

		/// <summary>A code of the "serial" table puts its reward into the player's gift box, once per player.</summary>
		Reply Serial(User user, string code)
		{
			var serial = Table("serial").OfType<JsonObject>().FirstOrDefault(s => (string)s["code"] == code);
			if (serial == null) return Error(404, 1003, "unknown serial code");
			if (user.Actions.Any(a => (string)a["type"] == "serial" && (string)a["code"] == code)) return Error(400, 1009, "serial code already used");
			user.Actions.Add(new JsonObject { ["type"] = "serial", ["code"] = code });
			int id = Users.Values.Sum(u => u.Gifts.Count) + 1;
			user.Gifts.Add(new JsonObject
			{
				["id"] = id, ["from"] = 0, ["to"] = user.Uid, ["sender_name"] = "", ["type"] = (string)serial["type"] ?? "avatar", ["item_id"] = (int?)serial["item_id"] ?? 0,
				["name"] = (string)serial["name"] ?? "", ["quantity"] = (int?)serial["quantity"] ?? 1, ["route"] = "cs", ["npc_id"] = 0, ["comment"] = (string)serial["comment"] ?? "", ["status"] = "unread",
				["return_id"] = 0, ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["deleted_at"] = 0, ["thumb_last"] = 0,
			});
			return Ok(new JsonObject { ["id"] = id });
		}

		Reply SendGift(User user, Request r)
		{
			var to = UserById(r.IntField("to"));
			if (to == null) return Error(404, 1006, "no such user");
			string type = r.Field("type", "avatar");
			int itemId = r.IntField("item_id"), quantity = r.IntField("quantity", 1);
			var items = type == "interior" ? user.Interiors : user.Closet;
			if (!items.TryGetValue(itemId, out int have) || have < quantity) return Error(400, 1007, "not enough items");
			items[itemId] = have - quantity;
			int id = Users.Values.Sum(u => u.Gifts.Count) + 1;
			// The gift answered (in_return_for, one the sender received) keeps the id of the one sent back: a nonzero return_id shows it returned (GiftBoxItemController).
			var answered = user.Gifts.FirstOrDefault(g => (int)g["id"] == r.IntField("in_return_for"));
			if (answered != null) answered["return_id"] = id;
			to.Gifts.Add(new JsonObject
			{
				["id"] = id, ["from"] = user.Uid, ["to"] = to.Uid, ["sender_name"] = user.Name, ["type"] = type, ["item_id"] = itemId,
				["name"] = (string)Table(type).OfType<JsonObject>().FirstOrDefault(i => (int?)i["id"] == itemId)?["name"] ?? "",
				["quantity"] = quantity, ["route"] = "user_gift", ["comment"] = r.Field("comment", ""), ["status"] = "unread",
				["return_id"] = 0, ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["deleted_at"] = 0, ["thumb_last"] = user.ThumbLast,
			});
			return Ok(new JsonObject { ["id"] = id });
		}

		readonly List<JsonObject> feed = new List<JsonObject>();

		Reply Feed(User user, Request r)
		{
			switch (r.Method + " " + r.Action)
			{
				case "GET timeline":
				{
					IEnumerable<JsonObject> posts = feed;
					string which = r.Param(0);
					if (which == "private") posts = posts.Where(p => (int)p["uid"] == user.Uid);
					else if (which == "user") posts = posts.Where(p => (int)p["uid"] == ParseInt(r.Param(1)));
					else if (which == "home") posts = posts.Where(p => (int)p["uid"] == user.Uid || user.Followings.Contains((int)p["uid"]));
					// The client reads an array of entries, each with the post under "data" (KwFeedDataHandler).
					return Ok(new JsonArray(posts.Reverse().Select(p => (JsonNode)Post(p, user)).ToArray()));
				}
				case "POST status":
				{
					var post = new JsonObject
					{
						["id"] = feed.Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1, ["uid"] = user.Uid, ["text"] = r.Field("text", ""),
						["mentions"] = r.Field("mentions", ""), ["spot_id"] = r.Field("spot") == "on" ? user.Location : 0,
						["in_reply_to"] = r.Field("re") == "1" ? r.Field("mentions", "") : "",
						["posted_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["thumb_last"] = user.ThumbLast, ["likes"] = new JsonArray(),
					};
					feed.Add(post);
					return Ok(Post(post, user));
				}
				case "DELETE status":
					feed.RemoveAll(p => (int)p["id"] == ParseInt(r.Param(0)) && (int)p["uid"] == user.Uid);
					return Ok(new JsonObject());
				case "POST favorites":
				{
					var post = feed.FirstOrDefault(p => (int)p["id"] == ParseInt(r.Param(0)));
					if (post == null) return Error(404, 1008, "no such post");
					if ((int)post["uid"] == user.Uid) return Error(400, 1000, "cannot favorite own status");
					var likes = (JsonArray)post["likes"];
					// A first like of a post gives the one who likes and the post's author the master's "like_fans" each.
					int fans = 0;
					if (!likes.Any(l => (int)l == user.Uid))
					{
						likes.Add(user.Uid);
						fans = (int?)master["constant"]?["like_fans"] ?? 0;
						AddFans(user, fans);
						AddFans(UserById((int)post["uid"]), fans);
					}
					return Ok(new JsonObject { ["liked_num"] = likes.Count, ["num_you_got_fans"] = fans, ["num_she_got_fans"] = fans, ["num_your_fans"] = user.Fans });
				}
			}
			return Error(404, 404, "unknown route bleeper/" + r.Action);
		}

		// The tweet API (twitter/1.1/...): the tweets of each Twitter account, known by the OAuth token the
		// client signs with; errors in Twitter's shape {errors:[{code,message}]}.
		public readonly Dictionary<string, List<JsonObject>> Tweets = new Dictionary<string, List<JsonObject>>();
		public int ShortUrlLengthHttps = 23;

		Reply TwitterApi(Request r, string authorization)
		{
			Func<int, int, string, Reply> fail = (status, code, message) => new Reply { Status = status, Body = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["message"] = message }) } };
			var token = System.Text.RegularExpressions.Regex.Match(authorization ?? "", "oauth_token=\"([^\"]+)\"");
			switch (r.Method + " " + string.Join("/", r.Path))
			{
				case "GET help/configuration.json":
					return new Reply { Status = 200, Body = new JsonObject { ["short_url_length_https"] = ShortUrlLengthHttps } };
				case "POST statuses/update.json":
				case "POST statuses/update_with_media.json":
				{
					if (!token.Success) return fail(400, 215, "Bad Authentication data.");
					string account = Uri.UnescapeDataString(token.Groups[1].Value);
					bool media = r.Path[1] == "update_with_media.json";
					string status = r.Field("status", "");
					if (status.EnumerateRunes().Count() + (media ? ShortUrlLengthHttps : 0) > 140) return fail(403, 186, "Status is over 140 characters.");
					if (!Tweets.TryGetValue(account, out var tweets)) Tweets[account] = tweets = new List<JsonObject>();
					if (tweets.Any(t => (string)t["text"] == status)) return fail(403, 187, "Status is a duplicate.");
					long id = Tweets.Values.Sum(t => t.Count) + 1;
					var tweet = new JsonObject { ["id"] = id, ["text"] = status, ["created_at"] = DateTimeOffset.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy", System.Globalization.CultureInfo.InvariantCulture) };
					tweets.Add(tweet);
					return new Reply { Status = 200, Body = tweet };
				}
			}
			return fail(404, 34, "Sorry, that page does not exist.");
		}

		JsonObject Post(JsonObject p, User viewer)
		{
			var data = (JsonObject)p.DeepClone();
			var likes = (JsonArray)data["likes"];
			data.Remove("likes");
			data.Remove("thumb_last");
			data["category"] = "status";
			data["params"] = null;
			data["created_at"] = DateTimeOffset.FromUnixTimeSeconds((long)data["posted_at"]).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
			data["deleted_at"] = null;
			var author = UserById((int)p["uid"]);
			return new JsonObject
			{
				["data"] = data, ["posted_at"] = (long)p["posted_at"], ["num_favorited"] = likes.Count,
				["is_favorited_by_you"] = likes.Any(l => (int)l == viewer.Uid), ["user_name"] = author?.Name ?? "",
				["thumb_last"] = author?.ThumbLast ?? 0,
			};
		}
	}
}
