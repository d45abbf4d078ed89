// Stands in for the game's API server (see Server.cs): the small state of each registered device.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class User
	{
		public int Uid;
		public string Device;
		public string Guid = "";                                              // the platform account's, from the session the client sends
		public string Name = "";
		public string Greeting = "";
		public int Cash, Diamond, Energy, Level = 1, Xp, Rank = 1, Fans, Location = 1;
		public long ThumbLast;
		public Dictionary<string, int> Wearing = new Dictionary<string, int>();
		public Dictionary<int, int> Closet = new Dictionary<int, int>();      // avatar item id -> quantity
		public Dictionary<int, int> Interiors = new Dictionary<int, int>();   // interior id -> quantity
		public Dictionary<int, int> PhotoBooth = new Dictionary<int, int>();  // photo booth item id -> quantity (buying in the booth is the client's own)
		public Dictionary<string, Dictionary<string, string>> Rooms = new Dictionary<string, Dictionary<string, string>>();
		public HashSet<int> Followings = new HashSet<int>();
		public List<JsonObject> Gifts = new List<JsonObject>();
		public List<JsonObject> Actions = new List<JsonObject>();
		public JsonObject Variables = new JsonObject();
		public JsonObject Quests = new JsonObject();
		public JsonObject Projects = new JsonObject();
		public Dictionary<string, int> FeaturePoints = new Dictionary<string, int>();   // "<feature key>" -> its EP, "<key>/<shop id>" -> the shop's regular points

		/// <summary>The player info the client reads (KwPlayerDataHandler.ParseUserInfo).</summary>
		public JsonObject Info()
		{
			var avatar = new JsonObject();
			foreach (var slot in Wearing) avatar[slot.Key] = slot.Value;
			return new JsonObject
			{
				["uid"] = Uid, ["guid"] = Guid, ["name"] = Name, ["cash"] = Cash, ["diamond"] = Diamond, ["energy"] = Energy,
				["level"] = Level, ["xp"] = Xp, ["rank"] = Rank, ["fans"] = Fans, ["location"] = Location,
				["avatar"] = avatar, ["thumb_last"] = ThumbLast,
			};
		}

		/// <summary>Adds (or with a negative amount spends) the named currency; false when it would go below zero.</summary>
		public bool Add(string name, int amount)
		{
			switch ((name ?? "").ToLowerInvariant())
			{
				case "cash": case "coin": case "coins": if (Cash + amount < 0) return false; Cash += amount; return true;
				case "diamond": case "diamonds": if (Diamond + amount < 0) return false; Diamond += amount; return true;
				case "energy": case "stamina": case "vitality": if (Energy + amount < 0) return false; Energy += amount; return true;
				case "xp": Xp += amount; return true;
				case "fan": case "fans": Fans += amount; return true;
				default: return true;
			}
		}

		/// <summary>A reward: an avatar item into the closet, an interior into the interiors, anything else through Add.</summary>
		public void Give(string type, int id, int amount)
		{
			if (type != "avatar" && type != "interior")
			{
				Add(type, amount);
				return;
			}
			var items = type == "interior" ? Interiors : Closet;
			items[id] = items.GetValueOrDefault(id) + amount;
		}

		public static JsonArray Quantities(Dictionary<int, int> items, IEnumerable<int> only = null)
		{
			var list = new JsonArray();
			foreach (var item in items.Where(i => only == null || only.Contains(i.Key)).OrderBy(i => i.Key))
			{
				list.Add(new JsonObject { ["id"] = item.Key, ["quantity"] = item.Value, ["giftable_quantity"] = item.Value });
			}
			return list;
		}
	}
}
