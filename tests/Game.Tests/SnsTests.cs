using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>Sharing a photo booth shot on Twitter, by typed commands.</summary>
	public class SnsTests
	{
		const string Panel = "HudController/twitterUI/tweetPanel(Clone)";

		/// <summary>
		/// After a shot, the player closes its note, takes the offer to share, goes on (with Twitter, picked the first time
		/// and kept after) and tweets the text.
		/// </summary>
		static string[] Tweet(string text, bool pick = false)
		{
			return new[]
			{
				"tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
				pick ? "tap SnsUIController.OnClickTwitterButton" : "frames 5",
				"tap SnsUIController.OnClickYesButton", "frames 30",
				"type " + Panel + " " + text,
				"tap TwitterUIController.OnClickTweetButton", "frames 120",
			};
		}

		/// <summary>After a tweet, its note closed and, as the booth takes a new shot only two seconds after the last, another shot.</summary>
		static void ShootAgain()
		{
			GameHarness.Play("tap HudController/modalDialog ModalDialogController.OnClickOKButton", "frames 60");
			GameHarness.Play(AvatarTests.Shoot(1));
		}

		static string[] Tweets()
		{
			return GameHarness.Server.Tweets.Values.SelectMany(t => t).Select(t => (string)t["text"]).ToArray();
		}

		// Two different tweets of one session are both posted with their own texts; the same text again is refused.
		[Fact]
		public void PlayerTweetsBoothPhotosAndTheServerKeepsEachText()
		{
			AvatarTests.StartOnANewDevice();
			GameHarness.Play(GameHarness.ToTheFirstRoom);
			GameHarness.Play(GameHarness.WelcomeChat);
			GameHarness.Play(GameHarness.TheTutorial);
			GameHarness.Play(AvatarTests.ToThePhotoBooth);
			GameHarness.Play(AvatarTests.Shoot(1));
			int before = Tweets().Length;
			GameHarness.Play(Tweet("First look", true));
			Assert.Contains("投稿しました", GameHarness.Screen());
			Assert.Contains("POST /twitter/1.1/statuses/update_with_media.json", GameHarness.Server.Log);

			ShootAgain();
			GameHarness.Play(Tweet("Second look"));
			Assert.Contains("投稿しました", GameHarness.Screen());
			ShootAgain();
			GameHarness.Play(Tweet("Second look"));
			Assert.Contains("同じ内容を連続して投稿できません", GameHarness.Screen());
			Assert.Equal(new[] { "First look", "Second look" }, Tweets().Skip(before));
		}
	}
}
