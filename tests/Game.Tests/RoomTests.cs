using System;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class RoomTests
	{
		[Fact]
		public void Probe()
		{
			string deviceA = GameHarness.NewDevice();
			Assert.True(GameHarness.Start(deviceA), GameHarness.Log.ToString());
			Player.RunFrames(300);
			Console.WriteLine("LEVEL " + UnityEngine.Application.loadedLevelName);
			Console.WriteLine(GameHarness.Screen());
			HudController.GetInstance().ShowContactsUI();
			Player.RunFrames(30);
			Console.WriteLine(GameHarness.Screen());
			var rows = Player.FindComponents("ContactsContentController").Cast<ContactsContentController>().Where(r => r.name.StartsWith("ContactItem")).ToArray();
			Console.WriteLine("rows " + rows.Length);
			Player.Call(rows[0], "OnSelectPlayer");
			Player.RunFrames(10);
			GameHarness.Tap<ContactsHudController>("OnClickGift");
			Player.RunFrames(60);
			Console.WriteLine(GameHarness.Screen());
			Console.WriteLine(string.Join(",", Player.FindComponents("GiftSelectContentButtonController").Select(c => c.name + ":" + c.gameObject.activeInHierarchy)));
			Console.WriteLine(GameHarness.Log.ToString());
		}
	}
}
