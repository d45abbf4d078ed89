using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The option menu and what it opens: news, help, name, serial code, transfer code, refund; and what a restart
	/// of the server keeps. Played by typed commands.
	/// </summary>
	public class OptionsTests
	{
		const string Options = "HudController/dialogParent/optionPopupPrefab(Clone)/baseObject";
		/// <summary>
		/// Passed as the params array to Play; the 30 frames give the popup time to appear before
		/// its children are tapped or read.
		/// </summary>
		static readonly string[] OpenOptions = { "tap TopHudController.OnClickPopOptionDialog", "frames 30" };
		/// <summary>
		/// Closes the modal error or result dialog; the serial test sends it before each new
		/// attempt.
		/// </summary>
		const string Ok = "tap HudController/modalDialog ModalDialogController.OnClickOKButton";

		/// <summary>The screen shows that text (the screen printed when not).</summary>
		static void Shows(string text)
		{
			string screen = GameHarness.Screen();
			Assert.True(screen.Contains(text), text + " not on\n" + screen);
		}

		static bool Loads(string url)
		{
			// Blocks on the request and is true only for a 2xx status; a connection that fails
			// throws through .Result instead of returning false.
			using (var http = new HttpClient()) return http.GetAsync(url).Result.IsSuccessStatusCode;
		}

		[Fact]
		public void SwitchesStayAfterARestartTheLegalPagesLoadAndAllDataInstalls()
		{
			// The device id is kept so the relaunch further down comes back as this same player.
			string device = GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			Shows(Options + "/uidText: UID :" + GameHarness.PlayerOnServer().Uid);
			// Push waits for its guide to be closed.
			GameHarness.Play("tap " + Options + "/pushSwitch CommonSwichButton.OnClickButton", "frames 30");
			// Read before the push guide is closed; after the relaunch the same setting is
			// expected to be true.
			Assert.False(KwConfigManager.GetInstance().PushAlertSetting);
			// The commands run in order in one call; the web pages get 60 frames so their views
			// exist before their fields are read.
			GameHarness.Play("tap PushDialogController.ClickClose", "frames 30",
				"tap " + Options + "/audioSwitch CommonSwichButton.OnClickButton",
				"tap " + Options + "/safeEnergySwitch CommonSwichButton.OnClickButton",
				"tap OptionDialogController.OnClickPolicy", "frames 30",
				"tap OptionDialogController.OnClickTokusho", "frames 60",
				"tap OptionDialogController.OnClickCreadit", "frames 60");
			// The policy page is checked by its log line, while the two web-view pages below are
			// checked by fetching their address.
			Assert.Contains("show use_policy", GameHarness.Log.ToString());
			// Field reads the dialog's private webView field; Loads then requests its url for
			// real.
			Assert.True(Loads(GameHarness.Field<UniWebView>(GameHarness.Find<TokushoDialogController>(), "webView").url));
			Assert.True(Loads(GameHarness.Field<UniWebView>(GameHarness.Find<CreaditDialogController>(), "webView").url));
			Assert.Contains("GET /v1_5_1/web/static/tokusho", GameHarness.Server.Log);

			string root = AssetDownloader.Instance.RootDirectory;
			// A file placed in the download root beforehand must be gone afterwards, which shows
			// the install clears the root before it downloads.
			File.WriteAllText(Path.Combine(root, "stale.txt"), "old");
			GameHarness.Play("tap OptionDialogController.InstallAllData", "frames 30",
				"tap HudController/yesNoModalDialog ModalDialogController.OnClickOKButton", "frames 900");
			Shows("ダウンロードが完了しました");
			Assert.False(File.Exists(Path.Combine(root, "stale.txt")));
			// Directory.Exists, not File.Exists: the entry named BL2D.zip is expected to be a
			// directory after the install.
			Assert.True(Directory.Exists(Path.Combine(root, "BL2D.zip")));

			// Relaunches with the same device; the log is printed if the start fails.
			Assert.True(GameHarness.Start(device), GameHarness.Log.ToString());
			GameHarness.Play("tap KwProjectLoadScene.OnTapScreen", "frames 400");
			GameHarness.Play(OpenOptions);
			var config = KwConfigManager.GetInstance();
			Assert.True(config.PushAlertSetting);
			// Audio was switched off and battery-safe mode on before the relaunch; both values
			// must come back from storage.
			Assert.False(config.AudioSetting);
			Assert.True(config.BatterySafeMode);
			// The switch on screen must match the stored setting, not just the config object.
			Assert.True(GameHarness.Field<CommonSwichButton>(GameHarness.Find<OptionDialogController>(), "pushSwitch").GetIsOn());
		}

		[Fact]
		public void TheNewsBadgeDropsAfterReading()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			// The count of 2 matches the two news items listed below.
			Shows(Options + "/newsNumberUI/baseObject/numberText: 2");
			GameHarness.Play("tap OptionDialogController.OnClickNewsButton", "frames 60");
			// Newest first.
			Shows("NewsDialogController/baseObject/_newsListCtrl/0/_txtTitle: Spring Closet Gacha");
			Shows("NewsDialogController/baseObject/_newsListCtrl/1/_txtTitle: Welcome!");
			Shows("NewsDialogController/baseObject/_txtPageInfo: 1/1");
			// Both read, the badge is gone when the options open again.
			GameHarness.Play("tap HudController/popupParent/NewsDialogController/baseObject/_newsListCtrl/0 NewsListItemController.OnClickDetail", "frames 30",
				"tap NewsDetailController.OnClickClose", "frames 30");
			GameHarness.Play("tap HudController/popupParent/NewsDialogController/baseObject/_newsListCtrl/1 NewsListItemController.OnClickDetail", "frames 30",
				"tap NewsDetailController.OnClickClose", "frames 30", "tap NewsDialogController.OnClickClose", "frames 30");
			GameHarness.Play(OpenOptions);
			// With every item read, the badge object is absent from the screen altogether rather
			// than showing 0.
			Assert.DoesNotContain("newsNumberUI", GameHarness.Screen());
		}

		[Fact]
		public void HelpShowsTheFaqAndTheSupportMailCarriesThePlatformId()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			GameHarness.Play("tap OptionDialogController.OnClickHelp", "frames 60");
			Shows("Getting started");
			GameHarness.Play("tap HudController/popupParent/HelpDialogController/baseObject/_helpListCtrl/_parent/HelpData1 HelpListItemController.OnClickButton", "frames 60");
			Shows("HelpSubData0/baseObject/_txtContent: What are diamonds?");
			GameHarness.Play("tap HelpDialogController.SendFeedbackMailIdea");
			string guid = GameHarness.PlayerOnServer().Guid;
			// Without this check an empty guid would make the Contains below pass whatever the url
			// holds.
			Assert.NotEqual("", guid);
			Assert.StartsWith("mailto:" + HelpDialogController.mailRecipient + "?subject=", Player.OpenedUrls.Last());
			Assert.Contains(guid, Player.OpenedUrls.Last());
		}

		[Fact]
		public void ANameIsSavedTrimmedAndAnEmptyOneRefused()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			GameHarness.Play("tap OptionDialogController.OnClickInputPlayerNameButton", "frames 30",
				"type HudController/inputUserNameDialog    ", "tap InputUserNameDialogController.OnClickOKButton", "frames 30");
			Shows("inputUserNameDialog/baseObject/errorMessage: 名前を入力してください");
			Assert.DoesNotContain("user_name", GameHarness.Log.ToString());
			// The name is typed with spaces before and after it; the server must store it without
			// them.
			GameHarness.Play("type HudController/inputUserNameDialog   Hanako Ito ", "tap InputUserNameDialogController.OnClickOKButton", "frames 60");
			Shows("名前変更しました / \"Hanako Ito\" になりました");
			Assert.Equal("Hanako Ito", GameHarness.PlayerOnServer().Name);
		}

		/// <summary>
		/// The serial dialog's path, the target of the type commands below.
		/// </summary>
		const string Serial = "HudController/dialogParent/InputSerialCodeDialogController";

		[Fact]
		public void ASerialCodePutsItsRewardInTheGiftBoxOnceAndUnknownOrEmptyOnesAreRefused()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			GameHarness.Play("tap OptionDialogController.OnClickInputSerialCodeButton", "frames 30",
				"tap InputSerialCodeDialogController.OnClickOKButton", "frames 30");
			Shows("シリアルコードを入力してください");
			GameHarness.Play(Ok, "frames 30", "type " + Serial + " NOSUCHCODE", "tap InputSerialCodeDialogController.OnClickOKButton", "frames 60");
			Shows("unknown serial code");
			GameHarness.Play(Ok, "frames 30", "type " + Serial + " SPRING2020", "tap InputSerialCodeDialogController.OnClickOKButton", "frames 60");
			Shows("シリアルコードを受け付けました");
			// Assert.Single fails unless there is exactly one gift; that gift must be item 15.
			Assert.Equal(15, (int)Assert.Single(GameHarness.PlayerOnServer().Gifts)["item_id"]);
			// The dialog is opened again so the same code can be entered a second time.
			GameHarness.Play(Ok, "frames 30", "tap OptionDialogController.OnClickInputSerialCodeButton", "frames 30",
				"type " + Serial + " SPRING2020", "tap InputSerialCodeDialogController.OnClickOKButton", "frames 60");
			Shows("serial code already used");
			// Still one gift: the second use added nothing.
			Assert.Single(GameHarness.PlayerOnServer().Gifts);
		}

		const string Inherit = "HudController/popupParent/InheritDialogController/baseObject";

		[Fact]
		public void ATransferCodeIsIssuedForAValidPasswordOnly()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(OpenOptions);
			GameHarness.Play("tap OptionDialogController.OnClickInheritance", "frames 30",
				"type " + Inherit + "/_inputGenCodePass ab-12", "tap InheritDialogController.OnClickGenCodeByPassword", "frames 30");
			Shows("パスワードは半角６〜１２文字にて");
			GameHarness.Play("tap InheritPublicCodeAlertDialog.OnClickClose", "frames 30",
				"type " + Inherit + "/_inputGenCodePass abc123", "tap InheritDialogController.OnClickGenCodeByPassword", "frames 30");
			Shows("引継ぎコードを発行します");
			GameHarness.Play("tap InheritPublicCodeAlertDialog.OnClickOK", "frames 30");
			Shows("txtPass: abc123");
			var detail = GameHarness.Find<InheritDetailCodeDialog>();
			// The code shown in the detail dialog's private txtCode text is 8 characters long.
			Assert.Equal(8, GameHarness.Field<UnityEngine.UI.Text>(detail, "txtCode").text.Length);
		}

		[Fact]
		public void TheServersSettingsShowTheRefundButtonAndPageTheWarningAndStopPayment()
		{
			// A fresh device without a player, because the player is made on this test's own
			// server with its own settings.
			string device = GameHarness.NewDevice();
			// enable_refund shows the refund button; warn_payment makes the diamond purchase show
			// the given message first.
			using (var server = OwnServer.Start(device, "{\"enable_refund\": true, \"warn_payment\": true, \"warn_payment_message\": \"Payments end soon\"}"))
			{
				OwnServer.NewPlayer(device, server);
				GameHarness.Play("tap HudController/topHudController/buyDiamondButton HudController.OnClickAddDiamondButton false", "frames 60");
				Shows("GameManager/modalDialog/parentObject/mainText: Payments end soon");
				// Closes the warning, cancels the birthday prompt and hides the shop so that the
				// options can be opened.
				GameHarness.Play("tap GameManager/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
					"tap HudController/inputUserBirthdayDialog ModalDialogController.OnClickCancelButton", "frames 30",
					"tap HudController.HideCurrentShownHud", "frames 30");
				GameHarness.Play(OpenOptions);
				GameHarness.Play("tap " + Options + "/refundButton OptionDialogController.OnClickRefundButton", "frames 30");
				Shows("dialogController/parentObject/titleText: 返金の受付に関して");
				// Before the stop-service date the notice says the service will end.
				Shows("サービス終了致します。");
				GameHarness.Play("tap RefundCanvasController.OnClickRefundPageButton", "frames 30");
				Shows("有償ダイヤがありません");
				// With no paid diamonds the refund page is not opened, so no url was handed to the
				// platform.
				Assert.Empty(Player.OpenedUrls);

				// The test's own purchase: the platform account holds paid diamonds.
				var account = server.Accounts.Values.Single();
				// The paid diamonds are set straight on the server's account, then the refund
				// dialog is opened again to read them.
				account.Paid = 120;
				GameHarness.Play("tap GameManager/modalDialog ModalDialogController.OnClickOKButton", "frames 30",
					"tap " + Options + "/refundButton OptionDialogController.OnClickRefundButton", "frames 30");
				Shows("有償：120個");
				Assert.DoesNotContain("有償ダイヤがありません", GameHarness.Screen());
				GameHarness.Play("tap RefundCanvasController.OnClickRefundPageButton", "frames 60");
				// The token the server issued for this account; the expected page address is built
				// from the server's base url and that token.
				string token = server.RefundTokens.Single(t => t.Value == account).Key;
				Assert.Equal(server.BaseUrl + "/sollevik/refund/top?t=" + token, Player.OpenedUrls.Single());

				// Payment stopped: the next start has no diamond button.
				File.WriteAllText(server.SettingsFile, "{\"stop_payment\": true}");
				OwnServer.Restart(device, server.BaseUrl);
				var said = new StringWriter();
				// The command goes straight to the runner with a StringWriter so that its refusal
				// text can be checked.
				Start.Runner.Command("tap HudController/topHudController/buyDiamondButton HudController.OnClickAddDiamondButton false", said);
				Assert.StartsWith("[start] no HudController on an active object", said.ToString());
			}
		}

		[Fact]
		public void PostsThePlatformIdAndTheWalletSurviveARestartOfTheServer()
		{
			string device = GameHarness.NewDevice();
			string guid;
			int port;
			using (var server = OwnServer.Start(device))
			{
				OwnServer.NewPlayer(device, server);
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickFeedButton", "frames 60",
					"tap FeedHudController.OnClickBleeperButton", "frames 30",
					"type HudController/popupParent/bleepPrefab(Clone)/baseObject/inputField Kept on the server", "tap BleepUIController.OnClickBleepButton", "frames 60");
				// The guid and port are saved before the first server is disposed, to compare
				// against the second.
				guid = server.Users.Values.Single().Guid;
				port = server.Port;
			}
			// A new server with no settings on the same port; the matching guid below shows it
			// took over the stored users.
			using (var server = OwnServer.Start(device, null, port))
			{
				OwnServer.Restart(device, server.BaseUrl);
				Assert.Equal(guid, server.Users.Values.Single().Guid);
				GameHarness.Play("tap HudController/bottomHudController BottomHudController.OnClickFeedButton", "frames 60");
				// The post typed before the server's restart is still shown in the feed.
				Shows("FeedItem0/baseObject/_txtDetailText: Kept on the server");
				GameHarness.Play("tap HudController.HideCurrentShownHud", "frames 30");
				GameHarness.Play(OpenOptions);
				GameHarness.Play("tap OptionDialogController.OnClickDiamondAmount", "frames 60");
				// The wallet's free diamonds also come back after the restart.
				Shows("freeAmountText: 50");
			}
		}
	}
}
