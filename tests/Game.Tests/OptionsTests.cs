using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The option menu (J26) and what it opens: name (J27), serial code (J28), transfer code (J29), refund (J30), push (J33).</summary>
	public class OptionsTests
	{
		// The game started, its top bar shown and the option icon tapped.
		static OptionDialogController OpenOptions(string device = null)
		{
			Assert.True(GameHarness.Start(device));
			HudController.GetInstance().ShowTopHud();
			GameHarness.Tap<TopHudController>("OnClickPopOptionDialog");
			Player.RunFrames(30);
			var options = GameHarness.Find<OptionDialogController>();
			Assert.NotNull(options);
			return options;
		}

		// A tap on a button of the open dialog with that title (OK by default), then frames for its tween.
		static void TapDialog(string title, string method = "OnClickOKButton")
		{
			var dialog = Player.FindComponents("ModalDialogController").Cast<ModalDialogController>()
				.LastOrDefault(d => d.parentObject.activeSelf && d.titleText.text == title);
			Assert.True(dialog != null, "no open dialog " + title + "\n" + GameHarness.Screen());
			Player.Call(dialog, method);
			Player.RunFrames(30);
		}

		[Fact]
		public void SoundAndBatterySwitchesAreKeptAndTheLegalPagesOpen()
		{
			var options = OpenOptions();
			Assert.Contains("UID :" + KwGameManager.Instance.PlayerInfo.UId, GameHarness.Screen());
			Assert.True(KwConfigManager.GetInstance().AudioSetting);

			Player.Call(GameHarness.Field<CommonSwichButton>(options, "audioSwitch"), "OnClickButton");
			Player.Call(GameHarness.Field<CommonSwichButton>(options, "safeEnergySwitch"), "OnClickButton");
			Assert.False(KwConfigManager.GetInstance().AudioSetting);
			Assert.True(KwConfigManager.GetInstance().BatterySafeMode);
			Assert.Equal(30, Application.targetFrameRate);
			Assert.Equal(0, PlayerPrefs.GetInt("audio_setting", 1));
			Assert.Equal(1, PlayerPrefs.GetInt("battery_setting", 0));

			GameHarness.Tap<OptionDialogController>("OnClickPolicy");
			Assert.Contains("show use_policy", GameHarness.Log.ToString());

			GameHarness.Tap<OptionDialogController>("OnClickTokusho");
			GameHarness.Tap<OptionDialogController>("OnClickCreadit");
			Player.RunFrames(60);
			// The legal and credit pages load from this machine's servers.
			Assert.StartsWith(GameHarness.Server.BaseUrl, GameHarness.Field<UniWebView>(GameHarness.Find<TokushoDialogController>(), "webView").url);
			Assert.StartsWith(GameHarness.Server.BaseUrl, GameHarness.Field<UniWebView>(GameHarness.Find<CreaditDialogController>(), "webView").url);
		}

		[Fact]
		public void InstallAllDataDownloadsTheAssetListAgain()
		{
			OpenOptions();
			string root = AssetDownloader.Instance.RootDirectory;
			System.IO.Directory.CreateDirectory(root);
			System.IO.File.WriteAllText(System.IO.Path.Combine(root, "stale.txt"), "old");

			GameHarness.Tap<OptionDialogController>("InstallAllData");
			TapDialog("確認");
			Assert.True(Player.RunUntil(() => GameHarness.Screen().Contains("ダウンロードが完了しました"), 3000), GameHarness.Screen());
			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(root, "stale.txt")));
			Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(root, "BL2D.zip")), string.Join(",", System.IO.Directory.GetFileSystemEntries(root)));
		}

		[Fact]
		public void ChangeNameSavesItOnTheServer()
		{
			OpenOptions();
			GameHarness.Tap<OptionDialogController>("OnClickInputPlayerNameButton");
			Player.RunFrames(30);
			var dialog = GameHarness.Find<InputUserNameDialogController>();
			Assert.NotNull(dialog);
			GameHarness.Field<InputField>(dialog, "inputField").text = "  Hanako ";
			GameHarness.Tap<InputUserNameDialogController>("OnClickOKButton");
			Player.RunUntil(() => GameHarness.Screen().Contains("名前変更しました"), 300);

			Assert.Equal("Hanako", GameHarness.PlayerOnServer().Name);
			Assert.Equal("Hanako", KwGameManager.Instance.PlayerInfo.Name);
			Assert.True(GameHarness.Screen().Contains("\"Hanako\" になりました"), GameHarness.Screen() + GameHarness.Log);
		}

		[Fact]
		public void EmptyNameIsRefusedBeforeTheServer()
		{
			OpenOptions();
			string before = GameHarness.PlayerOnServer().Name;
			GameHarness.Tap<OptionDialogController>("OnClickInputPlayerNameButton");
			Player.RunFrames(30);
			var dialog = GameHarness.Find<InputUserNameDialogController>();
			GameHarness.Field<InputField>(dialog, "inputField").text = "   ";
			GameHarness.Tap<InputUserNameDialogController>("OnClickOKButton");
			Assert.Contains("名前を入力してください", GameHarness.Screen());
			Assert.DoesNotContain("user_name", GameHarness.Log.ToString());
			Assert.Equal(before, GameHarness.PlayerOnServer().Name);
		}
	

		// The serial code dialog opened from the options, the code typed and OK tapped.
		static void EnterSerialCode(string code)
		{
			GameHarness.Tap<OptionDialogController>("OnClickInputSerialCodeButton");
			Player.RunFrames(30);
			var dialog = GameHarness.Find<InputSerialCodeDialogController>();
			Assert.NotNull(dialog);
			GameHarness.Field<InputField>(dialog, "inputField").text = code;
			GameHarness.Tap<InputSerialCodeDialogController>("OnClickOKButton");
			Player.RunFrames(60);
		}

		[Fact]
		public void SerialCodePutsItsRewardInTheGiftBoxOnce()
		{
			OpenOptions();
			EnterSerialCode("SPRING2020");
			Assert.Contains("シリアルコードを受け付けました", GameHarness.Screen());
			var gift = Assert.Single(GameHarness.PlayerOnServer().Gifts);
			Assert.Equal(15, (int)gift["item_id"]);
			TapDialog("シリアルコード");

			EnterSerialCode("SPRING2020");
			Assert.Contains("serial code already used", GameHarness.Screen());
			Assert.Single(GameHarness.PlayerOnServer().Gifts);
		}

		[Fact]
		public void EmptyOrUnknownSerialCodeIsRefused()
		{
			OpenOptions();
			EnterSerialCode("  ");
			Assert.Contains("シリアルコードを入力してください", GameHarness.Screen());
			Assert.DoesNotContain("promotion/serial", GameHarness.Log.ToString());
			TapDialog("シリアルコード");
			GameHarness.Tap<InputSerialCodeDialogController>("OnClickCloseButton");
			Player.RunFrames(30);

			EnterSerialCode("NOSUCHCODE");
			Assert.Contains("unknown serial code", GameHarness.Screen());
			Assert.Empty(GameHarness.PlayerOnServer().Gifts);
		}
	

		[Fact]
		public void RefundPageOpensOnlyWithPaidDiamondsAndAtThisMachine()
		{
			OpenOptions();
			var refund = GameHarness.Field<RefundCanvasController>(KwGameManager.Instance, "refundCanvasController");
			GameHarness.Tap<OptionDialogController>("OnClickRefundButton");
			Player.RunFrames(30);
			Assert.Contains("返金の受付に関して", GameHarness.Screen());
			Player.Call(refund, "OnClickRefundPageButton");
			Player.RunFrames(30);
			Assert.Contains("有償ダイヤがありません", GameHarness.Screen());
			Assert.Empty(Player.OpenedUrls);

			// The test's own purchase: the platform account holds paid diamonds.
			string guid = Sollevik.Service.GetService<Sollevik.IPlatform>().GetGuid();
			GameHarness.Server.Accounts.Values.Single(a => a.Guid == guid).Paid = 120;
			GameHarness.Tap<OptionDialogController>("OnClickRefundButton");
			Player.RunFrames(30);
			Assert.Contains("有償：120個", GameHarness.Screen());
			Player.Call(refund, "OnClickRefundPageButton");
			Assert.True(Player.RunUntil(() => Player.OpenedUrls.Count > 0, 300), GameHarness.Log.ToString());
			string token = GameHarness.Server.RefundTokens.Single(t => t.Value.Guid == guid).Key;
			Assert.Equal(GameHarness.Server.BaseUrl + "/sollevik/refund/top?t=" + token, Player.OpenedUrls.Single());
		}
	

		static InheritDialogController OpenInheritance()
		{
			GameHarness.Tap<OptionDialogController>("OnClickInheritance");
			Player.RunFrames(30);
			var dialog = GameHarness.Find<InheritDialogController>();
			Assert.NotNull(dialog);
			return dialog;
		}

		[Fact]
		public void TransferCodeIsIssuedForAValidPassword()
		{
			OpenOptions();
			var dialog = OpenInheritance();
			GameHarness.Field<InputField>(dialog, "_inputGenCodePass").text = "abc123";
			GameHarness.Tap<InheritDialogController>("OnClickGenCodeByPassword");
			Player.RunFrames(30);
			Assert.Contains("引継ぎコードを発行します", GameHarness.Screen());
			GameHarness.Tap<InheritPublicCodeAlertDialog>("OnClickOK");
			Player.RunFrames(30);

			var detail = GameHarness.Find<InheritDetailCodeDialog>();
			Assert.NotNull(detail);
			Assert.Equal(8, GameHarness.Field<Text>(detail, "txtCode").text.Length);
			Assert.Equal("abc123", GameHarness.Field<Text>(detail, "txtPass").text);
		}

		[Fact]
		public void TransferRefusesABadPasswordAndAnUnknownCode()
		{
			OpenOptions();
			var dialog = OpenInheritance();
			GameHarness.Field<InputField>(dialog, "_inputGenCodePass").text = "ab-12";
			GameHarness.Tap<InheritDialogController>("OnClickGenCodeByPassword");
			Player.RunFrames(30);
			Assert.Contains("パスワードは半角６〜１２文字にて", GameHarness.Screen());
			GameHarness.Tap<InheritPublicCodeAlertDialog>("OnClickClose");
			Player.RunFrames(30);

			GameHarness.Field<InputField>(dialog, "_inputChangeDeviceCode").text = "NOSUCHCD";
			GameHarness.Field<InputField>(dialog, "_inputChangeDevicePass").text = "abc123";
			GameHarness.Tap<InheritDialogController>("OnClickChangeDevice");
			Assert.True(Player.RunUntil(() => GameHarness.Screen().Contains("組み合わせが正しくありません"), 300), GameHarness.Screen());
			Assert.False(Player.HasQuit);
		}

		[Fact]
		public void PushSwitchTurnsOnAfterThePushGuideAndStaysOnAfterARestart()
		{
			string device = GameHarness.NewDevice();
			var options = OpenOptions(device);
			var push = GameHarness.Field<CommonSwichButton>(options, "pushSwitch");
			Assert.False(push.GetIsOn());
			Player.Call(push, "OnClickButton");
			Player.RunFrames(30);
			// The switch waits for the guide to be closed.
			Assert.False(push.GetIsOn());
			GameHarness.Tap<PushDialogController>("ClickClose");
			Player.RunFrames(30);
			Assert.True(push.GetIsOn());
			Assert.True(KwConfigManager.GetInstance().PushAlertSetting);
			Assert.Null(GameHarness.Find<PushDialogController>());

			options = OpenOptions(device);
			Assert.True(KwConfigManager.GetInstance().PushAlertSetting);
			Assert.True(GameHarness.Field<CommonSwichButton>(options, "pushSwitch").GetIsOn());
		}
	}
}
