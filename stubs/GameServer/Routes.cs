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

		void LoadState()
		{
			if (StateFile == null || !File.Exists(StateFile)) return;
			foreach (var user in JsonSerializer.Deserialize<List<User>>(File.ReadAllText(StateFile), stateOptions))
			{
				Users[user.Device] = user;
				nextUid = Math.Max(nextUid, user.Uid + 1);
			}
		}

		void SaveState()
		{
			if (StateFile == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
			File.WriteAllText(StateFile, JsonSerializer.Serialize(Users.Values.ToList(), stateOptions));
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

		Reply Api(Request r)
		{
			if (ErrorCodeForAll == 9999) return Error(403, 9999, "update required");
			if (ErrorCodeForAll != 0) return Error(500, ErrorCodeForAll, "server error");

			User user;
			Users.TryGetValue(r.Device, out user);
			string route = r.Method + " " + r.Category;

			if (route == "PUT register")
			{
				if (user == null)
				{
					user = NewUser(r.Device);
				}
				return Ok(user.Info(), Guid.NewGuid().ToString("N"));
			}
			if (user == null)
			{
				return Error(403, 3000, "not registered");
			}

			switch (route + "/" + r.Action)
			{
				case "POST global/initialize":
					var info = user.Info();
					info["has_boot_message"] = false;
					info["boot_message"] = "";
					info["warn_payment"] = false;
					info["warn_payment_message"] = "";
					info["stop_payment"] = false;
					info["stop_spending"] = false;
					info["enable_refund"] = false;
					info["stop_service"] = StopService;
					info["stop_refund"] = StopRefund;
					return Ok(info, Guid.NewGuid().ToString("N"));
				case "GET master/all":
					return Ok(master.DeepClone());
				case "POST global/sync":
					return Ok(new JsonObject { ["variable"] = user.Variables.DeepClone(), ["quest"] = user.Quests.DeepClone(), ["project"] = user.Projects.DeepClone() });
				case "POST scenario/action":
					return ScenarioAction(user, r);
				case "GET feature/status":
					return FeatureStatus(r.Param(0));
				case "GET avatar/closet":
					return Ok(User.Quantities(user.Closet, ItemsOf("avatar", r.Param(0))));
				case "GET avatar/wearing":
				{
					var other = UserById(ParseInt(r.Param(0))) ?? user;
					return Ok(other.Info()["avatar"].DeepClone());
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
					return Ok(user.Info()["avatar"].DeepClone());
				case "POST avatar/thumbnail":
					user.ThumbLast = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					if (r.Photo != null)
					{
						string thumb = Path.Combine(DataDirectory, "assets", "a", "user", user.Uid.ToString());
						Directory.CreateDirectory(Path.GetDirectoryName(thumb));
						File.WriteAllBytes(thumb, r.Photo);
					}
					return Ok(new JsonObject { ["thumb_last"] = user.ThumbLast });
				case "GET account/user":
					return Ok(new JsonArray(r.Param(0) == null ? new JsonNode[] { user.Info() }
						: r.Param(0).Split(',').Select(ParseInt).Select(UserById).Where(u => u != null).Select(u => (JsonNode)u.Info()).ToArray()));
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
					// Without gifts the data key is left out, as the client's gift handler expects.
					var open = user.Gifts.Where(g => (string)g["status"] != "received").ToList();
					var o = new JsonObject { ["total_items"] = open.Count };
					if (open.Count > 0) o["data"] = new JsonArray(open.Select(g => (JsonNode)g.DeepClone()).ToArray());
					return Ok(o);
				}
				case "GET gift/num":
					return Ok(new JsonObject { ["num"] = user.Gifts.Count(g => (string)g["status"] != "received") });
				case "PUT gift/":
				case "PUT gift/index":
					foreach (var id in (r.Field("gift_ids") ?? "").Split(',').Select(ParseInt))
					{
						var gift = user.Gifts.FirstOrDefault(g => (int)g["id"] == id && (string)g["status"] != "received");
						if (gift == null) continue;
						gift["status"] = "received";
						var items = (string)gift["type"] == "interior" ? user.Interiors : user.Closet;
						int itemId = (int)gift["item_id"];
						items[itemId] = (items.TryGetValue(itemId, out int q) ? q : 0) + (int)gift["quantity"];
					}
					return Ok(new JsonObject { ["total_items"] = user.Gifts.Count(g => (string)g["status"] != "received") });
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
					return Ok(Relations(user, Users.Values.Where(u => u != user && (user.Followings.Contains(u.Uid) || u.Followings.Contains(user.Uid)))));
				case "POST bleeper/followings":
					user.Followings.Add(ParseInt(r.Param(0)));
					return Ok(new JsonObject { ["uid"] = ParseInt(r.Param(0)) });
				case "DELETE bleeper/followings":
					user.Followings.Remove(ParseInt(r.Param(0)));
					return Ok(new JsonObject { ["uid"] = ParseInt(r.Param(0)) });
				case "GET leaderboard/fans":
					return Ok(new JsonArray(Users.Values.OrderByDescending(u => u.Fans).Select(u => (JsonNode)new JsonObject { ["user"] = u.Info(), ["is_followed"] = user.Followings.Contains(u.Uid) }).ToArray()));
				case "GET info/index":
					return Ok(new JsonObject { ["total_pages"] = 1, ["data"] = new JsonArray(Table("info").Select(n => n.DeepClone()).ToArray()) });
				case "GET info/num":
					return Ok(JsonValue.Create(Table("info").Count(n => (int?)n["id"] > ParseInt(r.Param(0)))));
				case "POST promotion/serial":
					return Error(404, 1003, "unknown serial code");
				case "GET photobooth/usable":
					return Ok(new JsonArray(Table("photobooth").Select(p => (JsonNode)new JsonObject { ["id"] = (int?)p["id"], ["quantity"] = 1, ["giftable_quantity"] = 0 }).ToArray()));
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
			Users[device] = user;
			return user;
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

		Reply FeatureStatus(string key)
		{
			var feature = Table("feature").OfType<JsonObject>().FirstOrDefault(f => (string)f["key"] == key);
			if (feature == null) return Error(404, 1004, "no such feature");
			return Ok(new JsonObject { ["current_ep"] = 0, ["shops"] = new JsonArray() });
		}

		Reply ScenarioAction(User user, Request r)
		{
			var chunk = JsonNode.Parse(r.Field("chunk") ?? "[]") as JsonArray ?? new JsonArray();
			foreach (JsonObject act in chunk.OfType<JsonObject>())
			{
				user.Actions.Add((JsonObject)act.DeepClone());
				foreach (JsonObject cost in (act["costs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				{
					user.Add((string)cost["name"], -(int)(double)cost["amount"]);
				}
				foreach (JsonObject reward in (act["rewards"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				{
					if (reward["amount"] != null) user.Add((string)reward["name"], (int)(double)reward["amount"]);
				}
				if ((string)act["type"] == "mv")
				{
					string to = act["related_id"]?.ToString();
					var map = Table("map").OfType<JsonObject>().FirstOrDefault(m => (string)m["scene_name"] == to || m["id"]?.ToString() == to);
					if (map != null) user.Location = (int)map["id"];
				}
			}
			return Ok(new JsonObject { ["cash"] = user.Cash, ["energy"] = user.Energy, ["xp"] = user.Xp, ["location"] = user.Location });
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
				items[id] = (items.TryGetValue(id, out int q) ? q : 0) + count;
				list.Add(new JsonObject { ["id"] = id, ["quantity"] = items[id] });
			}
			return Ok(new JsonObject { ["now_cash"] = user.Cash, ["now_diamond"] = user.Diamond, ["bought_items"] = list });
		}

		/// <summary>A gacha whose params say "free" gives each player one draw without diamonds.</summary>
		bool CanDrawFree(User user, string key)
		{
			var feature = Table("feature").OfType<JsonObject>().FirstOrDefault(f => (string)f["key"] == key);
			bool free = feature?["params"]?["free"] is JsonValue v && v.TryGetValue(out bool b) && b;
			return free && !user.Actions.Any(a => (string)a["type"] == "gacha_free" && (string)a["key"] == key);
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
					user.Actions.Add(new JsonObject { ["type"] = "gacha_free", ["key"] = key });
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
			{
				if (itemType != "avatar" && itemType != "interior")
				{
					user.Add(itemType, amount);
					continue;
				}
				var items = itemType == "interior" ? user.Interiors : user.Closet;
				items[itemId] = (items.TryGetValue(itemId, out int q) ? q : 0) + amount;
			}
			return Ok(new JsonObject { ["type"] = type, ["id"] = id, ["rarity"] = pick["rarity"]?.ToString() ?? "normal", ["now_diamond"] = user.Diamond });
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
			to.Gifts.Add(new JsonObject
			{
				["id"] = id, ["from"] = user.Uid, ["to"] = to.Uid, ["sender_name"] = user.Name, ["type"] = type, ["item_id"] = itemId,
				["name"] = "", ["quantity"] = quantity, ["route"] = "user", ["comment"] = r.Field("comment", ""), ["status"] = "unread",
				["return_id"] = r.IntField("in_return_for"), ["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["deleted_at"] = 0, ["thumb_last"] = user.ThumbLast,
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
					return Ok(new JsonObject { ["data"] = new JsonArray(posts.Reverse().Select(p => (JsonNode)Post(p, user)).ToArray()) });
				}
				case "POST status":
				{
					var post = new JsonObject
					{
						["id"] = feed.Count + 1, ["uid"] = user.Uid, ["user_name"] = user.Name, ["text"] = r.Field("text", ""),
						["mentions"] = r.Field("mentions", ""), ["spot_id"] = r.Field("spot") == "on" ? user.Location : 0,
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
					var likes = (JsonArray)post["likes"];
					if (!likes.Any(l => (int)l == user.Uid)) likes.Add(user.Uid);
					return Ok(new JsonObject { ["liked_num"] = likes.Count, ["num_you_got_fans"] = 0, ["num_she_got_fans"] = 0, ["num_your_fans"] = user.Fans });
				}
			}
			return Error(404, 404, "unknown route bleeper/" + r.Action);
		}

		static JsonObject Post(JsonObject p, User viewer)
		{
			var o = (JsonObject)p.DeepClone();
			var likes = (JsonArray)o["likes"];
			o.Remove("likes");
			o["num_favorited"] = likes.Count;
			o["is_favorited_by_you"] = likes.Any(l => (int)l == viewer.Uid);
			o["npc_id"] = 0;
			o["params"] = new JsonObject();
			return o;
		}
	}
}
