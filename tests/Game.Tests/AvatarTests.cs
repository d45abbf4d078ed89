using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The first avatar, the dressing room and greeting, the photo booth, by typed commands.</summary>
	public class AvatarTests
	{
		const string MakerRow = "TopScene/clothChange/itemCategory/contentList/_parent/item/baseObject/parent/buttonPrefab(Clone)";
		internal const string DressingRow = "customizeScreen/customize/itemCategory/contentList/_parent/item/baseObject/parent/buttonPrefab(Clone)";

		static readonly string[] PickTheStripedShirt =
		{
			"tap ItemCategoryController.OnClickCategoryTab tops", "frames 5",
			"tap " + MakerRow + "[1] TopSceneCharacterMakerItemController.OnClickAction", "frames 5",
		};

		/// <summary>
		/// A new player who picks the Striped Shirt (tops 8, the second of the maker's tops) in the first-avatar maker, so
		/// that the Plain T-shirt (tops 7, a default item) is the other top in the closet; then the welcome chat.
		/// </summary>
		internal static readonly string[] NewPlayerInStripes = GameHarness.ToTheFirstRoom.Take(4).Concat(PickTheStripedShirt)
			.Concat(GameHarness.ToTheFirstRoom.Skip(4)).Concat(GameHarness.WelcomeChat).ToArray();

		/// <summary>From the end of the tutorial: the dressing room (the level-up popup closed), then the photo booth.</summary>
		internal static readonly string[] ToThePhotoBooth =
		{
			"tap HudController.OnClickCustomizationButton", "frames 120",
			"tap LevelUpPopupController.OnClickOK", "frames 60",
			"tap CustomizeScreenController.OnClickToPhotoBooth", "frames 90",
		};

		/// <summary>A shot of the chosen row of the booth's list (1: City Park, free).</summary>
		internal static string[] Shoot(int row)
		{
			return new[]
			{
				"tap customizeScreen/photoBooth/contentListController/" + row + " PhotoBoothListButtonController.OnClickButton", "frames 10",
				"tap PhotoBoothScreenController.OnClickStootButton", "frames 60",
			};
		}

		/// <summary>
		/// A first start on a new device.
		/// </summary>
		internal static void StartOnANewDevice()
		{
			Assert.True(GameHarness.Start(GameHarness.NewDevice()));
		}

		[Fact]
		public void NewPlayerMakesTheFirstAvatarAndTheServerKeepsIt()
		{
			StartOnANewDevice();
			GameHarness.Play(GameHarness.ToTheFirstRoom.Take(4).ToArray());
			object hair = GameHarness.Find<TopSceneCharacterMakerController>().topCtrl.avatarData["hair"];
			// Long Wavy Hair (the hair tab's second row) is not open to the maker.
			GameHarness.Play("tap ItemCategoryController.OnClickCategoryTab hair", "frames 5",
				"tap " + MakerRow + "[1] TopSceneCharacterMakerItemController.OnClickAction", "frames 5");
			Assert.Contains("物語を進めると選べるようになるよ！", GameHarness.Screen());
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton");

			GameHarness.Play(PickTheStripedShirt);
			// and the Pleated Skirt, the bottoms tab's only row.
			GameHarness.Play("tap ItemCategoryController.OnClickCategoryTab bottoms", "frames 5",
				"tap " + MakerRow + " TopSceneCharacterMakerItemController.OnClickAction", "frames 5");
			GameHarness.Play(GameHarness.ToTheFirstRoom.Skip(4).ToArray());
			var user = GameHarness.PlayerOnServer();
			Assert.Equal(8, user.Wearing["tops"]);
			Assert.Equal(9, user.Wearing["skirt"]);
			Assert.Equal(System.Convert.ToInt32(hair), user.Wearing["hair"]);
			Assert.True(user.Closet.ContainsKey(8) && user.Closet.ContainsKey(7));
			Assert.True(user.ThumbLast > 0);
			Assert.Equal(0, PlayerPrefs.GetInt("IsNotRegister", 1));
			Assert.Contains("Welcome to your new room!", GameHarness.Screen());
		}

		[Fact]
		public void AFirstAvatarSaveTheServerRefusesShowsTheErrorAndItsOKSavesIt()
		{
			StartOnANewDevice();
			GameHarness.Play(GameHarness.ToTheFirstRoom.Take(4).ToArray());
			object tops = GameHarness.Find<TopSceneCharacterMakerController>().topCtrl.avatarData["tops"];
			int calls = GameHarness.Server.Log.Count;
			GameHarness.WhileServerFails(() => GameHarness.Play("tap TopSceneCharacterMakerController.OnClickButtonStartGame", "frames 60"));
			// Tried once, not again at each frame.
			Assert.Single(GameHarness.Server.Log.Skip(calls), l => l.Contains("avatar/wearing"));
			Assert.Contains("通信エラーが発生しました", GameHarness.Screen());
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 400");
			Assert.Equal(System.Convert.ToInt32(tops), GameHarness.PlayerOnServer().Wearing["tops"]);
			Assert.Contains("Welcome to your new room!", GameHarness.Screen());
		}

		[Fact]
		public void PlayerChangesClothesAndGreetingInTheDressingRoom()
		{
			StartOnANewDevice();
			GameHarness.Play(NewPlayerInStripes);
			GameHarness.Play("tap HudController.OnClickCustomizationButton", "frames 120",
				"tap CustomizeScreenController.OnClickOpenGreetingDialog", "frames 30",
				"type customizeScreen/customize/greetingDialog/baseObject/inputField Hello from  the park!",
				"tap GreetingDialogController.OnClickOKButton", "frames 60");
			Assert.Equal("Hello from  the park!", GameHarness.PlayerOnServer().Greeting);

			GameHarness.Play("tap ItemCategoryController.OnClickCategoryTab tops", "frames 5",
				"tap " + DressingRow + "[1] CustomizeContentButtonController.OnClickAction", "frames 5",
				"tap CustomizeScreenController.OnClickDoneButton", "frames 10");
			Assert.Contains("このコーデにしますか？", GameHarness.Screen());
			GameHarness.Play("tap HudController/yesNoModalDialog ModalDialogController.OnClickOKButton", "frames 400");
			Assert.Equal(7, GameHarness.PlayerOnServer().Wearing["tops"]);
			// The slots nothing was picked for stay empty.
			Assert.All(new[] { "skirt", "onepiece", "outer", "hat1" }, slot => Assert.Equal(0, GameHarness.PlayerOnServer().Wearing[slot]));
			Assert.Contains("[screen] TutMyRoom", GameHarness.Screen());
		}

		[Fact]
		public void PlayerTakesAPhotoInThePhotoBooth()
		{
			StartOnANewDevice();
			GameHarness.Play(GameHarness.ToTheFirstRoom);
			GameHarness.Play(GameHarness.WelcomeChat);
			GameHarness.Play(GameHarness.TheTutorial);
			GameHarness.Play(ToThePhotoBooth);
			Assert.Contains("contentListController/2/nameText: Beach at Dusk", GameHarness.Screen());
			int coin = KwGameManager.Instance.PlayerInfo.Coin;

			// Beach at Dusk is for level 3 (the player is 2): "buy and shoot" shoots without charging or giving it.
			GameHarness.Play(Shoot(2));
			Assert.Contains("moneyThreeSelectModalDialog/parentObject/cashNumberText: 500", GameHarness.Screen());
			GameHarness.Play("tap HudController/moneyThreeSelectModalDialog ModalDialogController.OnClickOKButton", "frames 60");
			Assert.Contains("撮影が完了しました", GameHarness.Screen());
			Assert.Equal(coin, KwGameManager.Instance.PlayerInfo.Coin);
			Assert.False(PlayerPhotoBoothDataManager.Instance.CheckIsOwn(2));
			Assert.Single(System.IO.Directory.GetFiles(Application.temporaryCachePath, "SavedPhoto_*.jpg"));

			// A partner (Ken) stays chosen after a look at the backgrounds.
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
				"tap PhotoBoothScreenController.OnClickTab character", "frames 60",
				"tap customizeScreen/photoBooth/contentListController/2 PhotoBoothListButtonController.OnClickButton", "frames 30");
			Assert.True(KwGameManager.Instance.MaleNPCCache.activeSelf);
			GameHarness.Play("tap PhotoBoothScreenController.OnClickTab background", "frames 60", "tap PhotoBoothScreenController.OnClickTab character", "frames 60");
			Assert.True(KwGameManager.Instance.MaleNPCCache.activeSelf);
			SocialTests.NoException();
		}
	}
}
