using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using veldeRex.DebugTool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The debug tools in a debug build, played by typed commands: the debug menu, the console, the HUD's debug
	/// button to the avatar tool and, there, the auth button's raw calls.
	/// </summary>
	public class DebugTests
	{
		// A debug build, as the start's --debug makes it (Program sets the player's flag before the launch).
		static void InDebugBuild(Action test)
		{
			Player.IsDebugBuild = true;
			try
			{
				test();
			}
			finally
			{
				Player.IsDebugBuild = false;
			}
		}

		const string Slots = "DebugTool_Avatar/slots/contentParent/buttonPrefab(Clone)";
		const string Items = "DebugTool_Avatar/customizations/contentParent/buttonPrefab(Clone)";

		[Fact]
		public void ADebugBuildOpensItsMenuRunsAConsoleLineAndOpensTheAvatarTool() => InDebugBuild(() =>
		{
			GameHarness.NewPlayer();
			// The menu answers a tap only while it is open: D and B held open it.
			var said = new StringWriter();
			Start.Runner.Command("tap DebugMenu.SetTextSyle", said);
			Assert.Contains("no live DebugMenu", said.ToString());
			GameHarness.Play("hold D B", "tap DebugMenu.SetTextSyle");

			// A console line runs the command registered under its first word; the answer shows.
			GameHarness.Play("type DebugConsole abgroup", "frames 10");
			Assert.Contains("[console] > abgroup\n[Log] [DEBUG] Your ABGroup is 0\n[Log] [console] 0", GameHarness.Log.ToString());

			// The HUD's debug button opens the avatar tool: its lists show the avatar's slots and the chosen slot's
			// items ("None" first); a tap on an item, the last one too, puts that item on in that slot.
			GameHarness.Play("tap HudController/debugToolButton DebugTool_HudButton.LoadDebugScene", "frames 60");
			Assert.StartsWith("[screen] DebugTool_Avatar", GameHarness.Screen());
			var tool = GameHarness.Find<DebugTool_AvatarController>();
			var slots = tool.avatar.GetSceneData().slots;
			for (int i = 0; i < slots.Count; i++)
				Assert.Contains(string.Format("{0}[{1}]/label: {2}\n", Slots, i + 1, slots[i].name), GameHarness.Screen());
			int s = slots.FindIndex(x => x.customizations.Count > 1);
			GameHarness.Play(string.Format("tap {0}[{1}] gtButton.OnClick", Slots, s + 1), "frames 1");
			Assert.Contains(Items + "[1]/label: None\n", GameHarness.Screen());
			Assert.Contains(Items + "[2]/label: " + slots[s].customizations[0].name + "\n", GameHarness.Screen());
			foreach (var item in new[] { slots[s].customizations.First(), slots[s].customizations.Last() })
			{
				GameHarness.Play(string.Format("tap {0}[{1}] gtButton.OnClick", Items, slots[s].customizations.IndexOf(item) + 2), "frames 2");
				Assert.Contains(string.Format("\"{0}\":{1}", slots[s].name, item.GetItemId()), AvatarService.GetInstance().GetAvatarDataString(tool.avatar));
			}
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());

			// The auth button reads the closet and what the player wears, and puts on tops 0 or 7.
			var user = GameHarness.PlayerOnServer();
			int calls = GameHarness.Server.Log.Count;
			GameHarness.Play("tap DebugTool_AhyaAuthButton.Authenticate", "frames 60");
			var sent = GameHarness.Server.Log.Skip(calls).ToList();
			Assert.Contains("GET /v1_5_1/avatar/closet", sent);
			Assert.Contains("GET /v1_5_1/avatar/wearing/1", sent);
			Assert.Contains("PUT /v1_5_1/avatar/wearing", sent);
			Assert.Contains(user.Wearing["tops"], new[] { 0, 7 });
			Assert.Contains("\n[Log] tops_" + user.Wearing["tops"] + "\n", GameHarness.Log.ToString());
		});

		// A release build (no --debug) has no debug menu: D and B held open nothing.
		[Fact]
		public void AReleaseBuildOpensNoDebugMenu()
		{
			GameHarness.NewPlayer();
			GameHarness.Play("hold D B", "frames 2");
			Assert.Empty(Player.FindComponents("DebugMenu"));
		}
	}
}
