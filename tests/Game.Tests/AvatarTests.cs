using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class AvatarTests
	{
		/// <summary>A tap on the category tab, then the list's button for that item.</summary>
		static ItemCategoryContentButton Item(MonoBehaviour screen, string tab, int id)
		{
			var category = (ItemCategoryController)GameHarness.Field(screen, "itemCategoryController");
			Player.Call(category, "OnClickCategoryTab", tab);
			Player.RunFrames(5);
			var button = category.GetContentListController().GetButton(id);
			Assert.True(button != null, "no button for item " + id + " in tab " + tab);
			return button;
		}

		/// <summary>A new player makes the first avatar (the maker's own pick) and reaches the first room.</summary>
		static void NewPlayerInTheRoom()
		{
			Player.Call(Item(GameHarness.OpenCharacterMaker(), "tops", 8), "OnClickAction");
			GameHarness.StartGameFromTheMaker();
		}

		[Fact]
		public void PlayerChangesClothesAndGreetingInTheDressingRoom()
		{
			NewPlayerInTheRoom();
			string room = Application.loadedLevelName;
			GameHarness.OpenDressingRoom();
			var screen = GameHarness.Find<CustomizeScreenController>();

			GameHarness.Tap<CustomizeScreenController>("OnClickOpenGreetingDialog");
			var greeting = GameHarness.Find<GreetingDialogController>();
			Assert.NotNull(greeting);
			greeting.inputField.text = "Hello from the park";
			GameHarness.Tap<GreetingDialogController>("OnClickOKButton");
			Player.RunFrames(30);
			Assert.Equal("Hello from the park", GameHarness.PlayerOnServer().Greeting);

			Assert.Equal(8, GameHarness.PlayerOnServer().Wearing["tops"]);
			int tops = 7;
			Player.Call(Item(screen, "tops", tops), "OnClickAction");
			GameHarness.Tap<CustomizeScreenController>("OnClickDoneButton");
			Assert.Contains("このコーデにしますか？", GameHarness.Screen());
			Player.Call(GameHarness.Field(GameHarness.Find<HudController>(), "yesNoModalDialog"), "OnClickOKButton");
			Assert.True(Player.RunUntil(() => Application.loadedLevelName != "customizeScreen", 600));
			Assert.Equal(tops, GameHarness.PlayerOnServer().Wearing["tops"]);
			Assert.Contains("\"tops\":" + tops, KwGameManager.GetInstance().PlayerInfo.avatarJson);
			Assert.Equal(room, Application.loadedLevelName);
		}

		[Fact]
		public void CharacterMakerRefusesAnItemTheStoryHasNotUnlocked()
		{
			var maker = GameHarness.OpenCharacterMaker();
			object hair = maker.topCtrl.avatarData["hair"];
			string worn = AvatarService.GetInstance().GetAvatarDataString(maker.topCtrl.player);
			// Long Wavy Hair (item 11) is not open to the character maker.
			Player.Call(Item(maker, "hair", 11), "OnClickAction");
			Player.RunFrames(5);
			Assert.Contains("物語を進めると選べるようになるよ！", GameHarness.Screen());
			Assert.Equal(hair, maker.topCtrl.avatarData["hair"]);
			Assert.Equal(worn, AvatarService.GetInstance().GetAvatarDataString(maker.topCtrl.player));
		}

		[Fact]
		public void PlayerTakesAPhotoInThePhotoBooth()
		{
			NewPlayerInTheRoom();
			GameHarness.OpenDressingRoom();
			GameHarness.Tap<CustomizeScreenController>("OnClickToPhotoBooth");
			Player.RunFrames(90);
			Assert.Contains("City Park", GameHarness.Screen());
			GameHarness.Tap<PhotoBoothScreenController>("OnClickTab", "pose");
			Player.RunFrames(30);
			GameHarness.Tap<PhotoBoothScreenController>("OnClickStootButton");
			Player.RunFrames(90);
			Assert.Contains("撮影が完了しました", GameHarness.Screen());
			Assert.Single(System.IO.Directory.GetFiles(Application.temporaryCachePath, "SavedPhoto_*.jpg"));
		}

		[Fact]
		public void NewPlayerMakesTheFirstAvatarAndTheServerKeepsIt()
		{
			var maker = GameHarness.OpenCharacterMaker();
			var top = maker.topCtrl;
			Assert.NotNull(top.avatarData);

			Player.Call(Item(maker, "tops", 8), "OnClickAction");
			Player.RunFrames(5);
			Assert.Equal(8, System.Convert.ToInt32(top.avatarData["tops"]));
			Assert.Contains("\"tops\":8", AvatarService.GetInstance().GetAvatarDataString(top.player));

			GameHarness.Tap<TopSceneCharacterMakerController>("OnClickButtonStartGame");
			Player.RunUntil(() => Application.loadedLevelName != "TopScene", 600);
			var user = GameHarness.PlayerOnServer();
			Assert.Equal(8, user.Wearing["tops"]);
			Assert.True(user.Closet.ContainsKey(8));
			Assert.True(user.ThumbLast > 0);
			Assert.Equal(0, PlayerPrefs.GetInt("IsNotRegister", 1));
			Assert.NotEqual("TopScene", Application.loadedLevelName);
		}
	}
}
