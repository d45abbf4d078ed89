using System.Linq;
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>Phone calls (J4) and the dressing room's and photo booth's refusals (J8, J9).</summary>
	public class PhoneTests
	{
		GameServer.User user;

		/// <summary>A returning player starts in the tutorial room and answers Mina's welcome.</summary>
		void Arrive()
		{
			string device = GameHarness.NewDevice();
			Assert.True(GameHarness.Start(device));
			PlayerPrefs.SetInt("IsNotRegister", 0);
			PlayerPrefs.Save();
			user = GameHarness.Server.Users.Values.Single(u => u.Uid == KwGameManager.Instance.PlayerInfo.UId);
			Assert.True(GameHarness.Start(device));
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "TutMyRoom" && gtGameManager.currentLocation != null, 600));
			Player.RunFrames(60);
		}

		static KwChatOptionUIObject[] Options(string anchor)
		{
			return GameObject.Find(anchor).GetComponentsInChildren<KwChatOptionUIObject>();
		}

		/// <summary>Taps the bubble page by page until the option shows, then taps the option.</summary>
		static void Say(string anchor, string option)
		{
			var bubble = GameObject.Find(anchor).GetComponentInChildren<KwChatUIObject>();
			for (int i = 0; i < 5 && !Options(anchor).Any(o => o.optionText.text.text == option); i++)
			{
				Player.Call(bubble, "OnClick");
				Player.RunFrames(30);
			}
			Player.Call(Options(anchor).First(o => o.optionText.text.text == option), "OnClick");
			Player.RunFrames(60);
		}

		[Fact]
		public void PhoneButtonRingsYuiAndHerAnswerIsKept()
		{
			Arrive();
			Say("npc01", "Nice to meet you!");
			var bottom = GameHarness.Find<HudController>().bottomHudController;
			System.Console.WriteLine("bottom active " + bottom.gameObject.activeInHierarchy + " " + bottom.gameObject.activeSelf);
			System.Console.WriteLine(GameHarness.Screen());
			Player.Call(bottom, "OnClickPhoneButton");
			Player.RunFrames(60);
			System.Console.WriteLine(GameHarness.Screen());
			System.Console.WriteLine(GameHarness.Log.ToString());
		}
	}
}
