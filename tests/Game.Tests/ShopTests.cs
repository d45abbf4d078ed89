using System.Linq;
using GameServer;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shops: the shop scene and its cart, diamonds to coins, diamonds to energy or coins, the diamond shop (billing
	/// unpaid, age gate), the diamond balance and the gacha.
	/// </summary>
	public class ShopTests
	{
		User user;
		Server.Account account;
		string device;

		/// <summary>A registered player; with diamonds or coins given, the server holds that many when the game starts again.</summary>
		void StartPlayer(int diamonds = -1, int cash = -1)
		{
			device = GameHarness.NewDevice();
			// The SDK keeps its device id for the whole run: a new device gets a new platform account (and so
			// no age registered yet) when the old one is gone.
			GameHarness.Server.Accounts.Remove(Sollevik.DeviceCredential.Uiid);
			Assert.True(GameHarness.Start(device));
			user = GameHarness.PlayerOnServer();
			account = GameHarness.Server.Accounts[Sollevik.DeviceCredential.Uiid];
			if (diamonds >= 0 || cash >= 0)
			{
				if (diamonds >= 0) user.Diamond = diamonds;
				if (cash >= 0) user.Cash = cash;
				Assert.True(GameHarness.Start(device));
			}
		}

		static KwPlayerDataModel Info()
		{
			return KwGameManager.Instance.PlayerInfo;
		}

		static T Live<T>(System.Func<T, bool> which) where T : UnityEngine.Component
		{
			var c = Player.FindComponents(typeof(T).Name).Cast<T>().FirstOrDefault(which);
			Assert.True(c != null, "no such live " + typeof(T).Name);
			return c;
		}

		// One of the HUD's own dialogs (screens have dialogs of their own under the same names).
		static ModalDialogController HudDialog(string name)
		{
			return Live<ModalDialogController>(d => d.name == name && d.transform.parent.name == "HudController");
		}

		static void Tap(UnityEngine.Component c, string method, params object[] args)
		{
			Player.Call(c, method, args);
			Player.RunFrames(30);
		}

		static string Screen()
		{
			return GameHarness.Screen();
		}

		// ---- J12: energy or coins for diamonds ----

		void OpenEnergyPack(int shopId)
		{
			GameHarness.Tap<HudController>("OnClickAddEnergyButton");
			Tap(Live<GameCurrencyButton>(b => b.GetSettingData() != null && b.GetSettingData().Id == shopId), "OnClickAction");
		}

		[Fact]
		public void DiamondsBuyAnEnergyPack()
		{
			StartPlayer();
			int diamonds = user.Diamond, energy = user.Energy;
			OpenEnergyPack(41);
			Assert.DoesNotContain("cashContent", Screen());
			Assert.Contains("buyConfirmMessage/itemAmountText: 10", Screen());
			GameHarness.Tap<BuyConfirmMessage>("OnClickYes");
			Player.RunFrames(30);

			Assert.Contains("shop/recharge/41", GameHarness.Log.ToString());
			Assert.Equal(diamonds - 5, user.Diamond);
			Assert.Equal(energy + 10, user.Energy);
			Assert.Equal(user.Diamond, Info().Diamond);
			Assert.Equal(user.Energy, Info().Vitality);
			Assert.Null(GameHarness.Find<BuyConfirmMessage>());
		}

		[Fact]
		public void TooFewDiamondsForAPackAsksToBuyDiamondsAndSendsNothing()
		{
			StartPlayer(diamonds: 3);
			OpenEnergyPack(41);
			GameHarness.Tap<BuyConfirmMessage>("OnClickYes");

			Assert.Contains("ダイヤ不足", Screen());
			Assert.Contains("ダイヤ × 2", Screen());
			Assert.DoesNotContain("shop/recharge", GameHarness.Log.ToString());
			Assert.Equal(3, user.Diamond);
		}

		[Fact]
		public void AServerErrorOnAPackShowsTheErrorAndChangesNothing()
		{
			StartPlayer();
			int diamonds = Info().Diamond, energy = Info().Vitality;
			OpenEnergyPack(41);
			GameHarness.WhileServerFails(() =>
			{
				GameHarness.Tap<BuyConfirmMessage>("OnClickYes");
				Player.RunFrames(30);
			});
			Assert.Contains("通信エラーが発生しました", Screen());
			Assert.Equal(diamonds, Info().Diamond);
			Assert.Equal(energy, Info().Vitality);
			Assert.False(HudController.GetInstance().LoadingObj.activeSelf);
		}

		// ---- J10: the shop and its cart; J11: diamonds to coins when coins are short ----

		void OpenShop()
		{
			GameHarness.Tap<HudController>("OnClickShopButton");
			Player.RunFrames(60);
			Assert.Equal("shopScene", UnityEngine.Application.loadedLevelName);
		}

		static ShopContentButtonController Item(string tab, int shopId)
		{
			GameHarness.Tap<ShopScreenController>("OnClickCategoryTab", tab);
			return Live<ShopContentButtonController>(b => b.GetShopItem() != null && b.GetShopItem().Id == shopId);
		}

		[Fact]
		public void ACartOfTwoItemsIsBoughtForCoins()
		{
			StartPlayer();
			int cash = user.Cash;
			OpenShop();
			GameHarness.Tap<ShopScreenController>("OnClickItemButton", Item("tops", 1));
			GameHarness.Tap<ShopScreenController>("OnClickItemButton", Item("face", 5));
			Assert.Contains("cartBuyNumberUI/numberText: 2", Screen());
			GameHarness.Tap<ShopScreenController>("OnClickCartBuyButton");
			Assert.Contains("shopConfirmMessage/cashNumberText: 500", Screen());
			GameHarness.Tap<ShopConfirmMessage>("OnClickYes");
			Player.RunFrames(30);

			Assert.Equal(cash - 500, user.Cash);
			Assert.Equal(1, user.Closet[8]);
			Assert.Equal(1, user.Closet[14]);
			Assert.Equal(user.Cash, Info().Coin);
			Assert.Contains("商品の購入が完了しました", Screen());
			Assert.Contains("cartBuyNumberUI/numberText: 0", Screen());
			Assert.DoesNotContain("[Exception]", GameHarness.Log.ToString().Substring(GameHarness.Log.ToString().IndexOf("shop/purchase")));
		}

		[Fact]
		public void ALockedItemShowsItsLevelAndAnEmptyCartIsNotBought()
		{
			StartPlayer();
			OpenShop();
			GameHarness.Tap<ShopScreenController>("OnClickItemButton", Item("hair", 3));
			Assert.Contains("この商品はレベル 2 で購入できます。", Screen());
			Assert.Contains("cartBuyNumberUI/numberText: 0", Screen());
			Tap(HudDialog("modalDialog"), "OnClickOKButton");

			GameHarness.Tap<ShopScreenController>("OnClickCartBuyButton");
			Assert.Contains("カートの中に商品がありません", Screen());
			Assert.DoesNotContain("shop/purchase", GameHarness.Log.ToString());
		}

		[Fact]
		public void TooFewCoinsExchangeDiamondsForTheMissingCoinsThenTheItemIsBought()
		{
			StartPlayer(diamonds: 50, cash: 100);
			OpenShop();
			GameHarness.Tap<ShopScreenController>("OnClickBuyButton", Item("tops", 1));
			GameHarness.Tap<ShopConfirmMessage>("OnClickYes");
			// 200 coins missing: 20 diamonds at 10 coins a diamond.
			Assert.Contains("コイン不足", Screen());
			Assert.Contains("cashNumberText: 200", Screen());
			GameHarness.Tap<CoinExchangeModalDialogController>("OnClickOKButton");
			Player.RunFrames(30);
			Assert.Contains("shop/exchange", GameHarness.Log.ToString());
			Assert.Equal(30, user.Diamond);
			Assert.Equal(300, user.Cash);
			Assert.Equal(300, Info().Coin);

			GameHarness.Tap<ShopConfirmMessage>("OnClickYes");
			Player.RunFrames(30);
			Assert.Equal(0, user.Cash);
			Assert.Equal(1, user.Closet[8]);
		}

		[Fact]
		public void AnExchangeCountsTheDiamondPriceTooAndOffersTheDiamondShopWhenShort()
		{
			StartPlayer(diamonds: 20, cash: 100);
			OpenShop();
			GameHarness.Tap<ShopScreenController>("OnClickItemButton", Item("tops", 1));
			GameHarness.Tap<ShopScreenController>("OnClickItemButton", Item("shoes", 4));
			GameHarness.Tap<ShopScreenController>("OnClickCartBuyButton");
			GameHarness.Tap<ShopConfirmMessage>("OnClickYes");
			GameHarness.Tap<CoinExchangeModalDialogController>("OnClickOKButton");

			// 20 diamonds for the coins and 30 for the shoes, 20 held.
			Assert.Contains("ダイヤ × 30", Screen());
			Assert.DoesNotContain("shop/exchange", GameHarness.Log.ToString());
			Assert.Equal(20, user.Diamond);
			Assert.Equal(100, user.Cash);
		}

		[Fact]
		public void AServerErrorOnAPurchaseShowsTheErrorAndBuysNothing()
		{
			StartPlayer();
			int cash = user.Cash;
			OpenShop();
			GameHarness.Tap<ShopScreenController>("OnClickBuyButton", Item("tops", 1));
			GameHarness.WhileServerFails(() =>
			{
				GameHarness.Tap<ShopConfirmMessage>("OnClickYes");
				Player.RunFrames(30);
			});
			Assert.Contains("通信エラーが発生しました", Screen());
			Assert.Equal(cash, user.Cash);
			Assert.Equal(cash, Info().Coin);
			Assert.False(user.Closet.ContainsKey(8));
		}

		// ---- J13: buying diamonds (billing answers unpaid) ----

		void OpenDiamondShop(string year, string month)
		{
			GameHarness.Tap<HudController>("OnClickAddDiamondButton", false);
			var birthday = GameHarness.Find<InputUserBirthdayModalDialogController>();
			Assert.True(birthday != null, "no birthday dialog");
			var fields = birthday.GetComponentsInChildren<InputField>(true);
			fields.Single(f => f.name == "yearInputField").text = year;
			fields.Single(f => f.name == "monthInputField").text = month;
			Tap(birthday, "OnClickOKButton");
		}

		[Fact]
		public void BuyingDiamondsIsRefusedUnpaidAndAddsNoDiamonds()
		{
			StartPlayer();
			int diamonds = Info().Diamond;
			OpenDiamondShop("1990", "07");
			Assert.Equal(6, Player.FindComponents("IAPContentButton").Length);

			Tap(Live<IAPContentButton>(b => b.GetComponentsInChildren<Text>().Any(t => t.text == "ダイヤ10個")), "OnClickAction");
			Assert.Contains("ダイヤ10個を購入しますか", Screen());
			Tap(HudDialog("yesNoModalDialog"), "OnClickOKButton");

			Assert.Contains("ダイヤモンドの購入に失敗しました", Screen());
			Assert.Equal(diamonds, Info().Diamond);
			Assert.Equal(diamonds, user.Diamond);
			Assert.Equal(0, account.Paid);
			Assert.DoesNotContain("Add Diamond", GameHarness.Log.ToString());
		}

		[Fact]
		public void TheAgeGateRefusesBadAndFutureBirthMonthsAndLimitsTheYoung()
		{
			StartPlayer();
			OpenDiamondShop("90", "7");
			Assert.Contains("誕生日は年4桁、月2桁で入力して下さい", Screen());
			Tap(HudDialog("modalDialog"), "OnClickOKButton");

			var next = System.DateTime.Now.AddMonths(1);
			var birthday = GameHarness.Find<InputUserBirthdayModalDialogController>();
			birthday.GetComponentsInChildren<InputField>(true).Single(f => f.name == "yearInputField").text = next.Year.ToString();
			birthday.GetComponentsInChildren<InputField>(true).Single(f => f.name == "monthInputField").text = next.Month.ToString("00");
			Tap(birthday, "OnClickOKButton");
			Assert.Contains("誕生日として未来は設定できません", Screen());
			Assert.Empty(Player.FindComponents("IAPContentButton"));
			Tap(HudDialog("modalDialog"), "OnClickOKButton");

			// A 14-year-old may pay 5000 a month: the 6000 and 9800 packs are not offered.
			System.Threading.Thread.Sleep(2100);
			OpenDiamondShop((System.DateTime.Now.Year - 14).ToString(), "01");
			var prices = Player.FindComponents("IAPContentButton").SelectMany(b => b.GetComponentsInChildren<Text>()).Select(t => t.text).Where(t => t.StartsWith("￥")).ToList();
			Assert.Equal(new[] { "￥120", "￥600", "￥1200", "￥3000" }, prices);
		}

		// ---- J14: diamond balance ----

		[Fact]
		public void TheDiamondBalanceShowsTheWalletsPaidAndFreeDiamonds()
		{
			StartPlayer();
			account.Paid = 3;
			user.Diamond = 7;
			// The top bar, as every location shows it.
			HudController.GetInstance().ShowTopHud();
			Player.RunFrames(20);
			GameHarness.Tap<TopHudController>("OnClickPopOptionDialog");
			GameHarness.Tap<OptionDialogController>("OnClickDiamondAmount");
			Player.RunFrames(20);

			Assert.Contains("wallet/balance", GameHarness.Log.ToString());
			Assert.Contains("DiamondAmountDialogController/currentAmountText: 10", Screen());
			Assert.Contains("DiamondAmountDialogController/paidAmountText: 3", Screen());
			Assert.Contains("DiamondAmountDialogController/freeAmountText: 7", Screen());
		}

		// ---- J15: gacha ----

		[Fact]
		public void TheTutorialGachaDrawGivesItsPrize()
		{
			StartPlayer();
			GameHarness.Tap<HudController>("ShowGachaHud");
			Assert.Contains("x160で１回", Screen());
			GameHarness.Tap<GachaContentsController>("OnClickGachaButton");
			Player.RunFrames(30);

			Assert.Contains("gacha/purchase/first", GameHarness.Log.ToString());
			Assert.Equal(1, user.Closet[10]);
			Assert.Contains("itemText: Summer Dress", Screen());
		}

		/// <summary>A gacha draw after the tutorial: opens the gacha screen and taps the card of that gacha.</summary>
		void DrawAfterTutorial(string key)
		{
			Assert.True(GameHarness.Start(device));
			pellaNo.gtVariableTable.SetValue("complete_tutorial_gacha", 1);
			GameHarness.Tap<HudController>("ShowGachaHud");
			Tap(Live<GachaContentsController>(c => c.gachaData.Key == key), "OnClickGachaButton");
		}

		[Fact]
		public void TheGachaGivesOneFreeDrawThenChargesItsPriceWhileDiamondsLast()
		{
			StartPlayer(diamonds: 50);
			DrawAfterTutorial("gacha_spring");
			Assert.Contains("gacha/can_free/gacha_spring", GameHarness.Log.ToString());
			Assert.Contains("gacha/purchase/gacha_spring", GameHarness.Log.ToString());
			Assert.Equal(50, user.Diamond);

			DrawAfterTutorial("gacha_spring");
			Assert.Contains("30", Screen());
			Tap(GameHarness.Find<GachaCostConfrimPopup>(), "OnClickOK");
			Assert.Equal(20, user.Diamond);
			Assert.Equal(20, Info().Diamond);

			DrawAfterTutorial("gacha_spring");
			Tap(GameHarness.Find<GachaCostConfrimPopup>(), "OnClickOK");
			Assert.Contains("ダイヤ不足", Screen());
			Assert.Equal(20, user.Diamond);
		}
	}
}
