using System.Linq;
using gtMobile.Foundation;
using Xunit;

namespace Game.Tests
{
	/// <summary>The gift box and the contacts, played by typed commands.</summary>
	public class SocialTests
	{
		/// <summary>
		/// Another player (a second phone) who made a first avatar (the maker's items 1-7) and follows the game's player;
		/// their record on the server.
		/// </summary>
		internal static GameServer.User Follower(string name)
		{
			var other = GameHarness.OtherPlayer(name);
			// The avatar is saved before the follow; the gift test later sends Bea item 2, which
			// it counts on her being able to take.
			GameHarness.Api(other.Device, "PUT", "avatar/wearing?first=1");
			GameHarness.Api(other.Device, "POST", "bleeper/followings/" + GameHarness.PlayerOnServer().Uid);
			return other;
		}

		/// <summary>No exception in this launch.</summary>
		internal static void NoException()
		{
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString());
		}

		/// <summary>
		/// Row index and child path are appended, as in Row + "1/fromPlayerMessage".
		/// </summary>
		const string Row = "HudController/popupParent/giftBoxPrefab(Clone)/baseObject/giftBoxContentListController/";

		[Fact]
		public void GiftBoxReceivesOneThenAllAndSendsOneBack()
		{
			GameHarness.NewPlayer();
			var me = GameHarness.PlayerOnServer();
			var bea = Follower("Bea");
			// Bea sends two gifts, items 3 and 4, so the box shows a count of 2 below.
			foreach (int item in new[] { 3, 4 })
				GameHarness.Api(bea.Device, "POST", "gift?type=avatar&quantity=1&item_id=" + item + "&to=" + me.Uid);
			GameHarness.Play("tap TopHudController.OnClickPopOptionDialog", "frames 30", "tap OptionDialogController.OnClickShowGiftBox", "frames 60");
			Assert.Contains("giftBoxNumberUI/baseObject/numberText: 2", GameHarness.Screen());
			Assert.Contains(Row + "1/fromPlayerMessage: Beaさんからプレゼントが届きました", GameHarness.Screen());
			// The rows' pictures are the sender's.
			Assert.Contains(GameHarness.Server.Log, l => l.EndsWith("/a/user/" + bea.Uid));

			// Row 1 holds item 4: after receiving it the closet count is 2, so the new player
			// already had one.
			GameHarness.Play("tap " + Row + "1 GiftBoxItemController.OnClickReceiveButton", "frames 30", "tap GiftReceivedPopupController.OnClickOK", "frames 30");
			Assert.Contains(Row + "1/giftReceiveButtonView/buttonText: 受け取り済み", GameHarness.Screen());
			Assert.Equal(2, me.Closet[4]);
			// Only the gift just received is marked finished on the server.
			Assert.Equal(1, me.Gifts.Count(g => (string)g["status"] == "finished"));

			// Receive-all takes only the one gift still waiting, hence "1 件" and item 3 reaching
			// 2.
			GameHarness.Play("tap GiftBoxDialogController.OnClickReceiveAllGift", "frames 30", "tap GiftMultiReceivedConfirmController.OnClickOK", "frames 30");
			Assert.Contains("1 件のギフトを受け取りました", GameHarness.Screen());
			Assert.Contains("recvAllButtonView/buttonText: 全て受け取り済み", GameHarness.Screen());
			Assert.Equal(2, me.Closet[3]);
			NoException();

			// Sent back to Bea: the item she can be given (her own Short Bob is in the closet once), then OK.
			GameHarness.Play("tap GiftMultiReceivedPopupController.OnClickOK", "frames 30", "tap " + Row + "0 GiftBoxItemController.OnClickSendBackButton", "frames 30",
				"tap HudController/sendGiftParent/_sendGiftPrefab(Clone)/itemCategoryController/contentListController/_parent/item/baseObject/parent/buttonPrefab(Clone)[1] GiftSelectContentButtonController.OnClickAction",
				"frames 30", "tap GiftSelectDialogController.OnClickSendButton", "frames 30", "tap SendGiftConfirmPopupController.OnClickOK", "frames 60");
			Assert.Contains(Row + "0/giftSendBackButtonView/buttonText: お返し済み", GameHarness.Screen());
			// Single throws unless Bea holds exactly one item-2 gift from me, so a missing or
			// doubled return fails here.
			var back = bea.Gifts.Single(g => (int)g["from"] == me.Uid && (int)g["item_id"] == 2);
			// Reopened from the server: the answered gift keeps the return, the other still offers one.
			GameHarness.Play("tap GiftBoxDialogController.OnClickCloseButton", "frames 60", "tap OptionDialogController.OnClickShowGiftBox", "frames 60");
			Assert.Contains(Row + "0/giftSendBackButtonView/buttonText: お返し済み", GameHarness.Screen());
			// Splitting into lines and matching the whole indented line makes "お返し" count only
			// where the button text is exactly that, since a substring check would also match
			// "お返し済み".
			Assert.Contains("  " + Row + "1/giftSendBackButtonView/buttonText: お返し", GameHarness.Screen().Split('\n'));
			// The return's id must be stored as return_id on the one gift that was answered;
			// Single also fails if more than one gift carries a return.
			Assert.Equal((int)back["id"], (int)me.Gifts.Single(g => (int)g["return_id"] != 0)["return_id"]);
			NoException();
		}

		const string Item0 = "HudController/contactsHudController/contactListCtrl/_parent/ContactItem 0";
		const string Item1 = "HudController/contactsHudController/contactListCtrl/_parent/ContactItem 1";

		[Fact]
		public void ContactsListTheNpcsFollowUnfollowAndFindANearbyPlayer()
		{
			GameHarness.NewPlayer();
			var me = GameHarness.PlayerOnServer();
			var bea = Follower("Bea");
			var cy = GameHarness.OtherPlayer("Cy");
			GameHarness.Play("tap HudController.ShowContactsUI", "frames 60");
			Assert.Contains(Item0 + "/baseObject/_txtName: Bea", GameHarness.Screen());
			Assert.Contains("/_txtNpcName: Mina", GameHarness.Screen());
			Assert.Contains("/_txtNpcName: Ken", GameHarness.Screen());

			// Bea follows me: followed back from the followers, then unfollowed from the followings.
			GameHarness.Play("tap ContactsHudController.OnClickFollowerTabButton", "frames 30", "tap " + Item0 + " ContactsContentController.OnClickFollow", "frames 30");
			// Following back from the followers tab adds Bea to my followings, and her row then
			// reads Acquaintance.
			Assert.Contains(bea.Uid, me.Followings);
			Assert.Contains(Item0 + "/baseObject/_txtFriendStatus: Acquaintance", GameHarness.Screen());
			GameHarness.Play("tap ContactsHudController.OnClickFollowingTabButton", "frames 30", "tap " + Item0 + " ContactsContentController.OnClickUnFollow",
				"frames 30", "tap ContactPopupController.OnClickOK", "frames 30");
			Assert.DoesNotContain(bea.Uid, me.Followings);
			// Unfollowing only removes my follow; Bea still follows me.
			Assert.Contains(me.Uid, bea.Followings);

			// Cy's phone is near: the Bluetooth search finds Cy, who is followed from the list found.
			BluetoothRadio.Add(new DeviceObject { Name = cy.Uid.ToString() });
			try
			{
				GameHarness.Play("tap ContactsHudController.OnClickBluetoothInviteButton", "frames 10");
				Assert.Contains("近くの友達を探しています", GameHarness.Screen());
				// The search is given 200 frames to finish before its result popup is tapped.
				GameHarness.Play("frames 200");
			}
			finally
			{
				BluetoothRadio.Clear();
			}
			GameHarness.Play("tap HudController/sendGiftParent/contactRequestPopupPrefab(Clone)/baseObject/_parent/ContactFriend 0 ContactRequestFriendItemController.OnClickFollow", "frames 30");
			Assert.Contains(cy.Uid, me.Followings);
			NoException();
		}

		[Fact]
		public void AFollowBackFromTheFollowersThenAVisitGoesToThatPlayersRoom()
		{
			GameHarness.NewPlayer();
			Follower("Bea");
			Follower("Dan");
			GameHarness.Play("tap HudController.ShowContactsUI", "frames 60", "tap ContactsHudController.OnClickFollowerTabButton", "frames 30");
			// Row 1 of the followers list is Dan, so the follow and the visit below act on him.
			Assert.Contains(Item1 + "/baseObject/_txtName: Dan", GameHarness.Screen());
			GameHarness.Play("tap " + Item1 + " ContactsContentController.OnClickFollow", "frames 30", "tap ContactsHudController.OnClickVisit", "frames 400");
			Assert.Contains("myRoomHudController/ownerName: Dan", GameHarness.Screen());
		}
	}
}
