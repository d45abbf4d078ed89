using System;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class SocialTests
	{
		/// <summary>Starts the game on that device and gives back its player on the server.</summary>
		static GameServer.User StartPlayer(string device)
		{
			Assert.True(GameHarness.Start(device), GameHarness.Log.ToString());
			return GameHarness.PlayerOnServer();
		}

		/// <summary>The player on that device sends one of its items to another, as the game's send does.</summary>
		static void SendGift(string device, GameServer.User to, int itemId)
		{
			var from = StartPlayer(device);
			from.Closet[itemId] = 1;
			bool sent = false;
			KwSystemManager.Instance.SendGift(to.Uid, "avatar", itemId, 1, 0, () => sent = true, null, null);
			Assert.True(Player.RunUntil(() => sent, 300));
		}

		/// <summary>The top bar shown and the gift box opened from the option menu.</summary>
		static GiftBoxDialogController OpenGiftBox()
		{
			HudController.GetInstance().ShowTopHud();
			GameHarness.Tap<TopHudController>("OnClickPopOptionDialog");
			GameHarness.Tap<OptionDialogController>("OnClickShowGiftBox");
			Player.RunFrames(60);
			return GameHarness.Find<GiftBoxDialogController>();
		}

		static GiftBoxItemController[] GiftRows()
		{
			return Player.FindComponents("GiftBoxItemController").Cast<GiftBoxItemController>().OrderBy(r => r.giftData.Id).ToArray();
		}

		[Fact]
		public void GiftBoxReceivesOneThenAllAndOpensTheSendBack()
		{
			string deviceA = GameHarness.NewDevice(), deviceB = GameHarness.NewDevice();
			var a = StartPlayer(deviceA);
			SendGift(deviceB, a, 7);
			SendGift(deviceB, a, 8);
			var b = GameHarness.PlayerOnServer();
			StartPlayer(deviceA);
			Assert.NotNull(OpenGiftBox());
			Assert.Equal(2, HudController.GetInstance().topHudController.numGift);
			var rows = GiftRows();
			Assert.Equal(2, rows.Length);
			Assert.Contains("1/1", GameHarness.Screen());
			Assert.Contains("さんからプレゼントが届きました", GameHarness.Screen());

			Player.Call(rows[0], "OnClickReceiveButton");
			Player.RunFrames(30);
			Assert.Equal(1, a.Closet[7]);
			Assert.Equal("finished", (string)a.Gifts[0]["status"]);
			Assert.Equal("finished", rows[0].giftData.Status);
			Assert.Contains("受け取り済み", GameHarness.Screen());
			Assert.Equal(1, PlayerItemManager.GetAvatarItemMgr().GetItemCount(7));

			GameHarness.Tap<GiftBoxDialogController>("OnClickReceiveAllGift");
			Player.RunFrames(30);
			Assert.Contains("1 件のギフトを受け取ります", GameHarness.Screen());
			GameHarness.Tap<GiftMultiReceivedConfirmController>("OnClickOK");
			Player.RunFrames(30);
			Assert.Contains("1 件のギフトを受け取りました", GameHarness.Screen());
			Assert.Equal(1, a.Closet[8]);
			Assert.All(a.Gifts, g => Assert.Equal("finished", (string)g["status"]));
			Assert.Contains("全て受け取り済み", GameHarness.Screen());

			Player.Call(GiftRows()[0], "OnClickSendBackButton");
			Player.RunFrames(30);
			var send = GameHarness.Find<GiftSelectDialogController>();
			Assert.NotNull(send);
			Assert.Equal(b.Uid, GameHarness.Field<int>(send, "_receiverId"));
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

		/// <summary>The rows a list shows (its kept rows named by their index; the spare ones are "Cached").</summary>
		static T[] Rows<T>(string name) where T : UnityEngine.Component
		{
			return Player.FindComponents(typeof(T).Name).Cast<T>().Where(r => r.name.StartsWith(name)).ToArray();
		}

		static void OpenContacts()
		{
			HudController.GetInstance().ShowContactsUI();
			Player.RunFrames(30);
		}

		[Fact]
		public void NearbyPlayerIsFollowedThenFollowedBackAndUnfollowed()
		{
			string deviceA = GameHarness.NewDevice();
			var a = StartPlayer(deviceA);
			var b = StartPlayer(GameHarness.NewDevice());
			OpenContacts();
			gtMobile.Foundation.BluetoothRadio.Add(new gtMobile.Foundation.DeviceObject { Name = a.Uid.ToString() });
			try
			{
				GameHarness.Tap<ContactsHudController>("OnClickBluetoothInviteButton");
				Assert.Contains("近くの友達を探しています", GameHarness.Screen());
				Player.RunFrames(200);
			}
			finally
			{
				gtMobile.Foundation.BluetoothRadio.Clear();
			}
			var found = Rows<ContactRequestFriendItemController>("ContactFriend");
			Assert.Single(found);
			Player.Call(found[0], "OnClickFollow");
			Player.RunFrames(30);
			Assert.Contains(a.Uid, b.Followings);

			// A sees B among the followers, follows back, then unfollows from the following tab.
			StartPlayer(deviceA);
			OpenContacts();
			GameHarness.Tap<ContactsHudController>("OnClickFollowerTabButton");
			Player.RunFrames(30);
			var row = Rows<ContactsContentController>("ContactItem").Single(r => r.ContactData.UId == b.Uid);
			Assert.False(row.ContactData.IsMutual);
			Player.Call(row, "OnClickFollow");
			Player.RunFrames(30);
			Assert.Contains(b.Uid, a.Followings);

			GameHarness.Tap<ContactsHudController>("OnClickFollowingTabButton");
			Player.RunFrames(30);
			row = Rows<ContactsContentController>("ContactItem").Single(r => r.ContactData != null && r.ContactData.UId == b.Uid);
			Assert.True(row.ContactData.IsMutual);
			Player.Call(row, "OnClickUnFollow");
			Player.RunFrames(30);
			GameHarness.Tap<ContactPopupController>("OnClickOK");
			Player.RunFrames(30);
			Assert.DoesNotContain(b.Uid, a.Followings);
			Assert.Contains(a.Uid, b.Followings);
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

	}
}
