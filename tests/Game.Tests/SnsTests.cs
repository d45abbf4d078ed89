using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class SnsTests
	{
		/// <summary>A new player makes the first avatar and reaches the first room.</summary>
		static void NewPlayerInTheRoom(string device)
		{
			GameHarness.OpenCharacterMaker(device);
			GameHarness.StartGameFromTheMaker();
		}

		/// <summary>The player shoots a photo in the booth and takes the offer to share it: the SNS choice opens.</summary>
		static void ShootAPhotoAndShare()
		{
			GameHarness.OpenDressingRoom();
			GameHarness.Tap<CustomizeScreenController>("OnClickToPhotoBooth");
			Player.RunFrames(90);
			GameHarness.Tap<PhotoBoothScreenController>("OnClickStootButton");
			Assert.True(Player.RunUntil(() => GameHarness.Screen().Contains("撮影が完了しました"), 300));
			Player.Call(GameHarness.Field(GameHarness.Find<HudController>(), "modalDialog"), "OnClickOKButton");
			Player.RunFrames(30);
			Assert.NotNull(GameHarness.Find<SnsUIController>());
		}

		/// <summary>Goes on from the SNS choice (Twitter picked) to the tweet panel, writes the text and tweets.</summary>
		static void Tweet(string text)
		{
			GameHarness.Tap<SnsUIController>("OnClickYesButton");
			Player.RunFrames(30);
			var panel = GameHarness.Find<TwitterUIController>();
			Assert.NotNull(panel);
			((UnityEngine.UI.InputField)GameHarness.Field(panel, "inputField")).text = text;
			GameHarness.Tap<TwitterUIController>("OnClickTweetButton");
			Player.RunFrames(120);
		}

		/// <summary>After a tweet the player closes its note, shoots again in the booth and takes the offer to share.</summary>
		static void ShootAgainAndShare()
		{
			Player.Call(GameHarness.Field(GameHarness.Find<HudController>(), "modalDialog"), "OnClickOKButton");
			// The booth takes a new shot only two seconds after the last.
			System.Threading.Thread.Sleep(2100);
			GameHarness.Tap<PhotoBoothScreenController>("OnClickStootButton");
			Assert.True(Player.RunUntil(() => GameHarness.Screen().Contains("撮影が完了しました"), 300));
			Player.Call(GameHarness.Field(GameHarness.Find<HudController>(), "modalDialog"), "OnClickOKButton");
			Player.RunFrames(30);
		}

		static bool YesEnabled()
		{
			return ((UnityEngine.UI.Button)GameHarness.Field(GameHarness.Find<SnsUIController>(), "yesButton")).interactable;
		}

		static System.Collections.Generic.List<string> Tweets()
		{
			return GameHarness.Server.Tweets.Values.SelectMany(t => t).Select(t => (string)t["text"]).ToList();
		}

		[Fact]
		public void PlayerTweetsTheBoothPhotoAndTheServerKeepsTheTweet()
		{
			NewPlayerInTheRoom(GameHarness.NewDevice());
			ShootAPhotoAndShare();
			// No Twitter account is connected yet: nothing is picked and Yes waits for a pick.
			Assert.False(YesEnabled());
			GameHarness.Tap<SnsUIController>("OnClickTwitterButton");
			Assert.True(YesEnabled());
			int before = Tweets().Count;
			Tweet("My new look");
			Assert.Contains("投稿しました", GameHarness.Screen());
			Assert.Equal(before + 1, Tweets().Count);
			var tweet = GameHarness.Server.Tweets.Values.SelectMany(t => t).Last();
			Assert.Equal("My new look", (string)tweet["text"]);
			Assert.Contains("POST /twitter/1.1/statuses/update_with_media.json", GameHarness.Server.Log);
		}

		[Fact]
		public void TheSamePhotoTextTwiceIsRefusedAsADuplicate()
		{
			NewPlayerInTheRoom(GameHarness.NewDevice());
			ShootAPhotoAndShare();
			GameHarness.Tap<SnsUIController>("OnClickTwitterButton");
			Tweet("Same words again");
			Assert.Contains("投稿しました", GameHarness.Screen());
			ShootAgainAndShare();
			Tweet("Same words again");
			Assert.Contains("同じ内容を連続して投稿できません", GameHarness.Screen());
			Assert.Single(Tweets(), t => t == "Same words again");
		}

		[Fact]
		public void TwoDifferentTweetsInOneSessionAreBothPostedWithTheirOwnTexts()
		{
			NewPlayerInTheRoom(GameHarness.NewDevice());
			ShootAPhotoAndShare();
			GameHarness.Tap<SnsUIController>("OnClickTwitterButton");
			int before = Tweets().Count;
			Tweet("First look");
			ShootAgainAndShare();
			Tweet("Second look");
			Assert.Contains("投稿しました", GameHarness.Screen());
			Assert.Equal(new[] { "First look", "Second look" }, Tweets().Skip(before));
		}

		[Fact]
		public void APhotoTweetOverTheServersLengthIsRefused()
		{
			// The server counts the photo's link longer than the 23 characters the panel leaves for it.
			GameHarness.Server.ShortUrlLengthHttps = 30;
			try
			{
				NewPlayerInTheRoom(GameHarness.NewDevice());
				ShootAPhotoAndShare();
				GameHarness.Tap<SnsUIController>("OnClickTwitterButton");
				int before = Tweets().Count;
				Tweet(new string('a', 130));
				Assert.Contains("投稿したテキストの文字数が140文字を超えています", GameHarness.Screen());
				Assert.Equal(before, Tweets().Count);
				// The client has asked the server since and leaves room for the longer link next time.
				Assert.Equal(30, KwTwitter.GetUrlShortenLength());
			}
			finally
			{
				GameHarness.Server.ShortUrlLengthHttps = 23;
				// As a new launch would have it.
				GameHarness.SetStatic(typeof(KwTwitter), "urlShortenLength", 23);
			}
		}
	}
}
