using Xunit;

namespace Game.Tests
{
	/// <summary>Phone calls, and the dressing room's ways out that save nothing, by typed commands.</summary>
	public class PhoneTests
	{
		const string Bubble = "HudController/phone_chat_window/phoneBubble";
		const string Phone = "tap HudController/bottomHudController BottomHudController.OnClickPhoneButton";

		// The phone rings one of the callers the master data offers (Yui, or Ken with the cafe's event); the player
		// pages through and takes the first option, which ends the call.
		[Fact]
		public void PhoneButtonRingsACallerWhoseAnswerEndsTheCallForAnHour()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(Phone, "frames 60");
			bool yui = GameHarness.Screen().Contains(Bubble + "/speakerName: Yui");
			Assert.True(yui || GameHarness.Screen().Contains(Bubble + "/speakerName: Ken"), GameHarness.Screen());
			GameHarness.Play("tap " + Bubble + " KwChatUIObject.OnClick", "frames 30", "tap " + Bubble + " KwChatUIObject.OnClick", "frames 30");
			Assert.Contains(yui ? "optionText: Not yet!" : "optionText: I'm in!", GameHarness.Screen());
			GameHarness.Play("tap " + Bubble + "/optionsButtonContainer/chatOptionBtnPrefab(Clone)" + (yui ? "" : "[1]") + " KwChatOptionUIObject.OnClick", "frames 60");
			Assert.Equal(yui ? 1 : 2, pellaNo.gtVariableTable.GetValue(yui ? "yui_called" : "event_improve"));
			Assert.DoesNotContain(Bubble, GameHarness.Screen());
			Assert.False(KwGameManager.Instance.IsCharacterTalking);

			// The call ended just now: within the hour the phone does not ring that caller again.
			GameHarness.Play(Phone, "frames 60");
			Assert.DoesNotContain(Bubble + "/speakerName: " + (yui ? "Yui" : "Ken"), GameHarness.Screen());
		}

		// Done without a change leaves without asking; after a change, No puts the old outfit back. Neither saves.
		[Fact]
		public void DoneWithoutAChangeOrNoToTheNewOutfitSavesNothing()
		{
			AvatarTests.StartOnANewDevice();
			GameHarness.Play(AvatarTests.NewPlayerInStripes);
			var user = GameHarness.PlayerOnServer();
			long thumb = user.ThumbLast;
			string[] dressingRoom = { "tap HudController.OnClickCustomizationButton", "frames 120" };
			GameHarness.Play(dressingRoom);
			GameHarness.Play("tap CustomizeScreenController.OnClickDoneButton", "frames 400");
			Assert.Contains("[screen] TutMyRoom", GameHarness.Screen());

			GameHarness.Play(dressingRoom);
			GameHarness.Play("tap ItemCategoryController.OnClickCategoryTab tops", "frames 5",
				"tap " + AvatarTests.DressingRow + "[1] CustomizeContentButtonController.OnClickAction", "frames 5",
				"tap CustomizeScreenController.OnClickDoneButton", "frames 10");
			Assert.Contains("このコーデにしますか？", GameHarness.Screen());
			GameHarness.Play("tap HudController/yesNoModalDialog ModalDialogController.OnClickCancelButton", "frames 400");
			Assert.Contains("\"tops\":8", AvatarService.GetInstance().GetAvatarDataString(
				KwGameManager.Instance.PlayerAvatarObject.GetComponent<pellaNo.Rendering.FlashScene>()));
			Assert.Contains("[screen] TutMyRoom", GameHarness.Screen());
			Assert.Equal(8, user.Wearing["tops"]);
			Assert.Equal(thumb, user.ThumbLast);
		}
	}
}
