using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using veldeRex.DebugTool;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// J35's debug tools (debug builds): the HUD's debug button and, in the avatar debug scene, the auth button.
	/// </summary>
	public class DebugTests
	{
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

		static pellaNo.UI.gtButton Button(DeubgTool_AvatarContentBase list, string label)
		{
			return list.contentParent.GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.text == label)
				.Select(t => t.transform.parent.GetComponent<pellaNo.UI.gtButton>()).Single();
		}

		static string[] Labels(DeubgTool_AvatarContentBase list)
		{
			return list.contentParent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
		}

		/// <summary>A returning player taps the HUD's debug button and arrives in the avatar debug scene.</summary>
		static void OpenAvatarDebugScene()
		{
			GameHarness.Tap<DebugTool_HudButton>("LoadDebugScene");
			Assert.True(Player.RunUntil(() => Application.loadedLevelName == "DebugTool_Avatar", 300));
		}

		// J35: the HUD button opens the avatar debug scene; its lists show the avatar's slots and the chosen slot's
		// items, and a tap on an item (or "None") changes what the avatar wears in that slot. (The stand-in avatar art has
		// no default sprites, so its slots list no "None" of their own: the tool's choice n shows the slot's item n.)
		[Fact]
		public void AvatarDebugSceneShowsAndChangesTheAvatarsSlots() => InDebugBuild(() =>
		{
			GameHarness.ReturningPlayer();
			OpenAvatarDebugScene();
			Player.RunFrames(10);
			var tool = GameHarness.Find<DebugTool_AvatarController>();
			var slots = tool.avatar.GetSceneData().slots;
			Assert.Equal(slots.Select(s => s.name), Labels(tool.slotContent));
			Assert.Equal(new[] { "None" }.Concat(slots[0].customizations.Select(c => c.name)), Labels(tool.customizeContent));

			var slot = slots.First(s => s.customizations.Count > 1);
			Player.Call(Button(tool.slotContent, slot.name), "OnClick");
			Player.RunFrames(1);
			Assert.Equal(new[] { "None" }.Concat(slot.customizations.Select(c => c.name)), Labels(tool.customizeContent));
			// The tool counts "None" as choice 0, so a slot's first item is its choice 1.
			string worn = AvatarService.GetInstance().GetAvatarDataString(tool.avatar);
			Player.Call(Button(tool.customizeContent, slot.customizations[0].name), "OnClick");
			Player.RunFrames(2);
			Assert.Equal(1, slot.selectedCustomization);
			Assert.NotEqual(worn, AvatarService.GetInstance().GetAvatarDataString(tool.avatar));
			Assert.Equal(Color.green, Button(tool.slotContent, slot.name).GetComponentInChildren<UnityEngine.UI.Image>().color);

			Player.Call(Button(tool.customizeContent, "None"), "OnClick");
			Assert.Equal(0, slot.selectedCustomization);
		});

		// J35: the auth button signs in on start (and then shows its connect button); its Authenticate reads the
		// closet and what the player wears and puts on tops 0 or 7 at the stand-in server.
		[Fact]
		public void AuthButtonsRawCallsReachTheServer() => InDebugBuild(() =>
		{
			var user = GameHarness.ReturningPlayer(u => { u.Wearing["tops"] = 8; u.Closet[8] = 1; });
			OpenAvatarDebugScene();
			var button = GameHarness.Find<DebugTool_AhyaAuthButton>();
			Player.RunFrames(5);
			Assert.True(button.connectButton.activeSelf);

			int calls = GameHarness.Server.Log.Count;
			button.Authenticate();
			Player.RunFrames(30);
			var sent = GameHarness.Server.Log.Skip(calls).ToList();
			Assert.Contains("GET /v1_5_1/avatar/closet", sent);
			Assert.Contains("GET /v1_5_1/avatar/wearing/1", sent);
			Assert.Contains("PUT /v1_5_1/avatar/wearing", sent);
			Assert.Contains(user.Wearing["tops"], new[] { 0, 7 });
			var owned = user.Closet.First();
			Assert.Contains(string.Format("{0}x{1}", owned.Key, owned.Value), GameHarness.Log.ToString());
		});

		// A line typed into the debug console (its input field's text, then the end of editing) runs the command
		// the game registered under its first word, and the answer shows in the console's output.
		[Fact]
		public void AConsoleLineRunsItsCommandAndShowsTheAnswer() => InDebugBuild(() =>
		{
			GameHarness.ReturningPlayer();
			var input = GameObject.Find("DebugConsole").GetComponent<UnityEngine.UI.InputField>();
			input.text = "abgroup";
			input.onEndEdit.Invoke(input.text);
			Assert.Contains("[console] > abgroup\n[Log] [DEBUG] Your ABGroup is 0\n[Log] [console] 0", GameHarness.Log.ToString());
		});
	}
}
