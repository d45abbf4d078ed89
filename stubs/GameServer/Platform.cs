// Stands in for the platform SDK's REST API (under /sollevik, the Url of Resources/sollevik-web), beside the game's
// server: device sign-in gives a session per device, and the wallet holds the player's diamonds, none of them paid,
// and spends them. It is billing: a deposit needs a paid purchase, and no purchase is ever paid here, so a deposit
// is refused.
// The refund service (refund/...) gives a player with paid currency the token of the refund page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		public class Account
		{
			public string Guid;
			public string Credential;
			public int Paid;
		}

		public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();   // credential -> account
		readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();  // session id -> account
		public Dictionary<string, Account> RefundTokens = new Dictionary<string, Account>(); // refund page token -> account

		Reply PlatformError(int status, int code, string message)
		{
			return new Reply { Status = status, Body = new JsonObject { ["Code"] = code, ["Message"] = message, ["Payload"] = new JsonObject() } };
		}

		Reply PlatformOk(JsonObject body)
		{
			return new Reply { Status = 200, Body = body };
		}

		/// <summary>The game's player signed in with the account (the game's requests carry the session); null if none yet.</summary>
		User PlayerOf(Account a)
		{
			return Users.Values.FirstOrDefault(u => u.Guid == a.Guid);
		}

		void LinkAccount(User user, Request r)
		{
			Account account;
			if (r.PlatformSession != null && sessions.TryGetValue(r.PlatformSession, out account)) user.Guid = account.Guid;
		}

		/// <summary>The free currency is the player's diamonds; paid currency only a test's own purchase sets.</summary>
		JsonObject BalanceOf(Account a)
		{
			int free = PlayerOf(a)?.Diamond ?? 0;
			return new JsonObject { ["Guid"] = a.Guid, ["AppId"] = "", ["Currency"] = free + a.Paid, ["PaidCurrency"] = a.Paid, ["FreeCurrency"] = free };
		}

		Reply PlatformApi(Request r, string sessionId)
		{
			string route = r.Method + " " + string.Join("/", r.Path);
			if (route == "POST authorize/device")
			{
				string credential = r.Field("credential");
				if (string.IsNullOrEmpty(credential)) return PlatformError(401, 10001, "no credential");
				Account account;
				if (!Accounts.TryGetValue(credential, out account))
				{
					account = new Account { Guid = System.Guid.NewGuid().ToString("N"), Credential = credential };
					Accounts[credential] = account;
				}
				string session = System.Guid.NewGuid().ToString("N");
				sessions[session] = account;
				return PlatformOk(new JsonObject { ["SessionId"] = session, ["Guid"] = account.Guid, ["ExpDate"] = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds() });
			}
			if (route == "POST authorize/code" || route == "POST authorize/reset")
			{
				return PlatformError(401, 10001, "unknown code");
			}
			Account me;
			if (sessionId == null || !sessions.TryGetValue(sessionId, out me)) return PlatformError(401, sessionId == null ? 10201 : 10002, "invalid session");
			switch (route)
			{
				case "GET wallet/balance":
					return PlatformOk(BalanceOf(me));
				case "POST wallet/deposit":
					return PlatformError(402, 10401, "not paid");
				case "POST wallet/withdraw":
				{
					int amount = r.IntField("amount");
					var player = PlayerOf(me);
					int have = player?.Diamond ?? 0;
					if (amount <= 0 || have + me.Paid < amount) return PlatformError(400, 10000, "not enough currency");
					int free = Math.Min(have, amount), paid = amount - free;
					if (player != null) player.Diamond -= free;
					me.Paid -= paid;
					return PlatformOk(new JsonObject
					{
						["Operation"] = "withdraw",
						["Currency"] = new JsonObject { ["FreeQuantity"] = free, ["PaidQuantity"] = paid },
						["Payment"] = new JsonObject { ["FreeQuantity"] = free, ["PaidQuantity"] = paid },
						["Balance"] = BalanceOf(me),
					});
				}
				case "GET refund/v1/transition/token/payback":
					// The refund page's token, for a player with paid currency to refund.
					if (me.Paid <= 0) return PlatformError(400, 10000, "no paid currency");
					string token = System.Guid.NewGuid().ToString("N");
					RefundTokens[token] = me;
					return PlatformOk(new JsonObject { ["token"] = token });
				case "DELETE user":
					Accounts.Remove(me.Credential);
					foreach (var s in sessions.Where(s => s.Value == me).Select(s => s.Key).ToList()) sessions.Remove(s);
					return PlatformOk(new JsonObject());
			}
			return PlatformError(404, 10000, "unknown route " + route);
		}
	}
}
