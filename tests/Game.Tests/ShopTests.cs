using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shops, played by typed commands: the shop scene and its cart, diamonds to coins, energy and coin packs for
	/// diamonds, the diamond shop (billing unpaid, age gate), the diamond balance and the gacha.
	/// </summary>
	public class ShopTests
	{
		const string Row = "shopScene/shopScreen/itemCategory/contentList/_parent/item/baseObject/parent/buttonPrefab(Clone)";
		const string ErrorOK = "tap HudController/modalDialog ModalDialogController.OnClickOKButton";

		static string[] Lines(string text)
		{
			return text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		}

		static string Log()
		{
			return GameHarness.Log.ToString();
		}

		// What the game logged since the player's first room (a boot logs the last test's objects as they go).
		static string Played()
		{
			string log = Log();
			return log.Substring(log.IndexOf("Location.cs"));
		}

		static int Count(string text, string part)
		{
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		// ---- the shop and its cart (the tutorial's "buy a new top"); leaving the shop ----

		// A new player walks to the own room (its quest's clear popup closed), opens the shop and tries on the striped
		// shirt, the almond eyes and the pleated skirt, all three in the cart, to buy for coins.
		static readonly string[] Cart = Lines(@"
			tap toRoom/navButton/button_canvas/button(Clone) gtButton.OnClick
			frames 400
			tap QuestClearPopupController.OnClickOK
			frames 60
			tap HudController.OnClickShopButton
			frames 120
			tap ShopScreenController.OnClickCategoryTab tops
			frames 30
			tap " + Row + @" ShopContentButtonController.OnClickAction
			frames 30
			tap ShopScreenController.OnClickCategoryTab face
			frames 30
			tap " + Row + @" ShopContentButtonController.OnClickAction
			frames 30
			tap ShopScreenController.OnClickCategoryTab bottoms
			frames 30
			tap " + Row + @" ShopContentButtonController.OnClickAction
			frames 30
			tap ShopScreenController.OnClickCartBuyButton
			frames 30");

		// The purchase done (the quest "Buy a new top" clears with it, and its hint goes), the player goes on shopping and
		// leaves the shop.
		static readonly string[] BuyAndLeave = Lines(@"
			tap ShopConfirmMessage.OnClickYes
			frames 60
			tap QuestClearPopupController.OnClickOK
			frames 60
			tap HudController/yesNoModalDialog ModalDialogController.OnClickCancelButton
			frames 30
			tap ItemCategoryController.OnClickCloseButton
			frames 120");

		[Fact]
		public void ACartOfThreeTriedOnItemsIsBoughtForCoinsThenTheShopIsLeft()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			GameHarness.Play(Cart);
			int cash = user.Cash, shirts = user.Closet.GetValueOrDefault(8), eyes = user.Closet.GetValueOrDefault(14);
			Assert.Contains("itemExplainText: Pleated Skirt", GameHarness.Screen());
			Assert.Contains("cartBuyNumberUI/baseObject/numberText: 3", GameHarness.Screen());
			Assert.Contains("shopConfirmMessage/baseObject/cashNumberText: 900", GameHarness.Screen());

			GameHarness.Play(BuyAndLeave[0], BuyAndLeave[1]);
			Assert.Equal(cash - 900, user.Cash);
			Assert.Equal(shirts + 1, user.Closet[8]);
			Assert.Equal(eyes + 1, user.Closet[14]);
			Assert.Equal(1, user.Closet[9]);
			Assert.Contains("商品の購入が完了しました", GameHarness.Screen());
			Assert.Contains("\"Buy a new top\" をクリアしました", GameHarness.Screen());
			Assert.Contains("cashText: " + user.Cash, GameHarness.Screen());

			GameHarness.Play(BuyAndLeave.Skip(2).ToArray());
			Assert.StartsWith("[screen] Shibuya_Building_3", GameHarness.Screen());
			Assert.DoesNotContain("Buy a Striped Shirt in the shop", GameHarness.Screen());
			Assert.DoesNotContain("[Exception]", Played());
		}

		[Fact]
		public void AServerErrorOnAPurchaseShowsTheErrorAndBuysNothing()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			GameHarness.Play(Cart);
			int cash = user.Cash;
			GameHarness.WhileServerFails(() => GameHarness.Play(BuyAndLeave[0], BuyAndLeave[1]));
			Assert.Contains("通信エラーが発生しました", GameHarness.Screen());
			Assert.Equal(cash, user.Cash);
			Assert.Contains("cashText: " + cash, GameHarness.Screen());
		}

		[Fact]
		public void ALockedItemShowsItsLevelAndAnEmptyCartIsNotBought()
		{
			GameHarness.NewPlayer();
			GameHarness.Play(Lines(@"
				tap HudController.OnClickShopButton
				frames 120
				tap ShopScreenController.OnClickCategoryTab hair
				frames 30
				tap " + Row + @" ShopContentButtonController.OnClickAction
				frames 30"));
			Assert.Contains("この商品はレベル 2 で購入できます。", GameHarness.Screen());
			Assert.DoesNotContain("cartBuyNumberUI", GameHarness.Screen());
			GameHarness.Play(ErrorOK, "frames 30", "tap ShopScreenController.OnClickCartBuyButton", "frames 30");
			Assert.Contains("カートの中に商品がありません", GameHarness.Screen());
			Assert.DoesNotContain("shop/purchase", Log());
		}

		// ---- diamonds to coins, when coins are short ----

		[Fact]
		public void TooFewCoinsExchangeDiamondsForTheMissingCoinsThenTheItemIsBought()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			int diamonds = user.Diamond, shirts = user.Closet.GetValueOrDefault(8);
			int sofas = user.Interiors.GetValueOrDefault(103), plants = user.Interiors.GetValueOrDefault(104);
			// The sofa and the plant (1000 coins) leave 100 of the first 1100; the shirt costs 300.
			Assert.Equal(1100, user.Cash);
			GameHarness.Play(Lines(@"
				tap HudController.OnClickShopButton
				frames 120
				tap ShopScreenController.OnClickItemTypeTab interior
				frames 30
				tap ShopScreenController.OnClickCategoryTab floor
				frames 30
				tap " + Row + @"[1] ShopContentButtonController.OnClickAction
				tap " + Row + @"[2] ShopContentButtonController.OnClickAction
				tap ShopScreenController.OnClickCartBuyButton
				frames 30
				tap ShopConfirmMessage.OnClickYes
				frames 60
				tap HudController/modalDialog ModalDialogController.OnClickOKButton
				frames 30
				tap ShopScreenController.OnClickItemTypeTab avatar
				frames 30
				tap ShopScreenController.OnClickCategoryTab tops
				frames 30
				tap " + Row + @" ShopContentButtonController.OnClickBuy
				frames 30
				tap ShopConfirmMessage.OnClickYes
				frames 30"));
			Assert.Equal(sofas + 1, user.Interiors[103]);
			Assert.Equal(plants + 1, user.Interiors[104]);
			Assert.Equal(100, user.Cash);
			// 200 coins missing: 20 diamonds at 10 coins a diamond.
			Assert.Contains("コイン不足", GameHarness.Screen());
			Assert.Contains("cashNumberText: 200", GameHarness.Screen());

			GameHarness.Play("tap CoinExchangeModalDialogController.OnClickOKButton", "frames 30");
			Assert.Contains("shop/exchange", Log());
			Assert.Equal(diamonds - 20, user.Diamond);
			Assert.Equal(300, user.Cash);
			Assert.Contains("cashText: 300", GameHarness.Screen());

			GameHarness.Play("tap ShopConfirmMessage.OnClickYes", "frames 60");
			Assert.Equal(0, user.Cash);
			Assert.Equal(shirts + 1, user.Closet[8]);
			Assert.DoesNotContain("[Exception]", Played());
		}

		// ---- energy and coin packs for diamonds ----

		// The energy or coin button of the top bar opens the pack shop; its first pack, bought.
		static string[] BuyPack(string open, string tab, string pack)
		{
			return Lines(@"
				tap HudController." + open + @"
				frames 60
				tap GameCurrencyShopHudController.OnClickTab " + tab + @"
				frames 30
				tap HudController/gameCurrencyShopHudController/" + tab + "Content/" + pack + @"/gameCurrencyButton(Clone) GameCurrencyButton.OnClickAction
				frames 10
				tap BuyConfirmMessage.OnClickYes
				frames 60
				tap GameCurrencyShopHudController.OnClickCloseButton
				frames 60");
		}

		[Fact]
		public void DiamondsBuyAnEnergyPackAndACoinPackButNotAPackTheyDoNotCover()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			int diamonds = user.Diamond, energy = user.Energy, cash = user.Cash;
			GameHarness.Play(BuyPack("OnClickAddEnergyButton", "energy", "energy0"));
			Assert.Contains("shop/recharge/41", Log());
			Assert.Equal(diamonds - 5, user.Diamond);
			Assert.Equal(energy + 10, user.Energy);
			Assert.Contains("energyText: " + user.Energy + " /", GameHarness.Screen());

			GameHarness.Play(BuyPack("OnClickAddCashButton", "cash", "cash0"));
			Assert.Contains("shop/cash/61", Log());
			Assert.Equal(diamonds - 15, user.Diamond);
			Assert.Equal(cash + 1000, user.Cash);
			Assert.Contains("cashText: " + user.Cash, GameHarness.Screen());
			Assert.Contains("starsText: " + user.Diamond, GameHarness.Screen());

			// 35 diamonds left, the second coin pack costs 45: the diamond shop is offered and nothing is sent.
			GameHarness.Play(BuyPack("OnClickAddCashButton", "cash", "cash1").Take(8).ToArray());
			Assert.Contains("ダイヤ不足", GameHarness.Screen());
			Assert.Contains("ダイヤ × 10", GameHarness.Screen());
			Assert.DoesNotContain("shop/cash/62", Log());
			Assert.Equal(diamonds - 15, user.Diamond);
		}

		[Fact]
		public void AServerErrorOnAPackShowsTheErrorAndChangesNothing()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			int diamonds = user.Diamond, energy = user.Energy;
			var lines = BuyPack("OnClickAddEnergyButton", "energy", "energy0");
			GameHarness.Play(lines.Take(6).ToArray());
			GameHarness.WhileServerFails(() => GameHarness.Play(lines[6], lines[7]));
			Assert.Contains("通信エラーが発生しました", GameHarness.Screen());
			Assert.Equal(diamonds, user.Diamond);
			Assert.Equal(energy, user.Energy);
			Assert.Contains("energyText: " + energy + " /", GameHarness.Screen());
		}

		// ---- buying diamonds (billing answers unpaid); the age gate ----

		// The diamond button of the top bar asks the birthday first.
		static string[] Birthday(string year, string month)
		{
			return Lines(@"
				tap HudController.OnClickAddDiamondButton false
				frames 30
				type HudController/inputUserBirthdayDialog/parentObject/yearInputField " + year + @"
				type HudController/inputUserBirthdayDialog/parentObject/monthInputField " + month + @"
				tap HudController/inputUserBirthdayDialog InputUserBirthdayModalDialogController.OnClickOKButton
				frames 60");
		}

		[Fact]
		public void BuyingDiamondsPassesTheAgeGateAndIsRefusedUnpaidAddingNoDiamonds()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			int diamonds = user.Diamond, calls = GameHarness.Server.Log.Count;
			GameHarness.Play(Birthday("90", "7"));
			Assert.Contains("誕生日は年4桁、月2桁で入力して下さい", GameHarness.Screen());
			// The diamond shop opens once in two seconds: the player waits before trying again.
			GameHarness.Play(ErrorOK, "frames 60");
			var next = System.DateTime.Now.AddMonths(1);
			GameHarness.Play(Birthday(next.Year.ToString(), next.Month.ToString("00")));
			Assert.Contains("誕生日として未来は設定できません", GameHarness.Screen());
			Assert.DoesNotContain("/productName: ", GameHarness.Screen());
			GameHarness.Play(ErrorOK, "frames 60");

			// A 14-year-old may pay 5000 a month: the 6000 and 9800 packs are not offered.
			GameHarness.Play(Birthday((System.DateTime.Now.Year - 14).ToString(), "01"));
			var prices = Regex.Matches(GameHarness.Screen(), "/priceText: (￥\\d+)").Select(m => m.Groups[1].Value);
			Assert.Equal(new[] { "￥120", "￥600", "￥1200", "￥3000" }, prices);

			GameHarness.Play("tap HudController/iapHudController/contentsTop/0 IAPContentButton.OnClickAction", "frames 30");
			Assert.Contains("ダイヤ10個を購入しますか", GameHarness.Screen());
			GameHarness.Play("tap HudController/yesNoModalDialog ModalDialogController.OnClickOKButton", "frames 60");
			Assert.Contains("ダイヤモンドの購入に失敗しました", GameHarness.Screen());
			Assert.Equal(diamonds, user.Diamond);
			Assert.Contains("starsText: " + diamonds, GameHarness.Screen());
			Assert.All(GameHarness.Server.Accounts.Values, a => Assert.Equal(0, a.Paid));
			Assert.DoesNotContain(GameHarness.Server.Log.Skip(calls), l => l.Contains("deposit"));
			Assert.DoesNotContain("Add Diamond", Log());
		}

		// ---- diamond balance ----

		[Fact]
		public void TheDiamondBalanceShowsThePlayersDiamonds()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			GameHarness.Play("tap TopHudController.OnClickPopOptionDialog", "frames 30", "tap OptionDialogController.OnClickDiamondAmount", "frames 60");
			Assert.Contains("wallet/balance", Log());
			Assert.Contains("DiamondAmountDialogController/baseObject/currentAmountText: " + user.Diamond, GameHarness.Screen());
			Assert.Contains("DiamondAmountDialogController/baseObject/paidAmountText: 0", GameHarness.Screen());
			Assert.Contains("DiamondAmountDialogController/baseObject/freeAmountText: " + user.Diamond, GameHarness.Screen());
		}

		// ---- gacha ----

		// The gacha from the bottom bar, its card tapped.
		static readonly string[] Gacha = Lines(@"
			tap HudController/bottomHudController BottomHudController.OnClickGachaButton
			frames 30
			tap GachaContentsController.OnClickGachaButton
			frames 30");

		// A draw's effect plays to its end; next shows the result popup, back returns to the gacha.
		static readonly string[] Result = Lines(@"
			frames 400
			tap GachaAnimeTopLayoutController.OnClickNext
			frames 60");

		[Fact]
		public void TheTutorialDrawComesOnceThenAFreeDailyDrawThenPaidDrawsWhileDiamondsLast()
		{
			GameHarness.NewPlayer();
			var user = GameHarness.PlayerOnServer();
			GameHarness.Play(Cart);
			GameHarness.Play(BuyAndLeave);
			// The tutorial draw (the quest "Try the gacha") gives the summer dress.
			GameHarness.Play(Gacha);
			Assert.Contains("gacha/purchase/first", Log());
			Assert.Contains("itemText: Summer Dress", GameHarness.Screen());
			Assert.Equal(1, user.Closet[10]);
			// Its quest ends the tutorial: the bars come back, and the level-up's diamonds are added.
			GameHarness.Play(Lines(@"
				frames 300
				tap QuestClearPopupController.OnClickOK
				frames 120
				tap DirectiveTutorialDialogController.OnClickCloseButton
				frames 450
				tap LevelUpPopupController.OnClickOK
				frames 300"));
			int diamonds = user.Diamond;
			Assert.Equal(55, diamonds);

			GameHarness.Play(Gacha);
			Assert.Contains("gacha/can_free/gacha_spring", Log());
			GameHarness.Play(Result);
			Assert.Contains("をゲットしました", GameHarness.Screen());
			Assert.Equal(diamonds, user.Diamond);

			GameHarness.Play("tap GachaResultPopupController.OnClickBack", "frames 60", Gacha[2], Gacha[3]);
			Assert.Contains("ダイヤを30個", GameHarness.Screen());
			GameHarness.Play("tap GachaCostConfrimPopup.OnClickOK");
			GameHarness.Play(Result);
			Assert.Contains("をゲットしました", GameHarness.Screen());
			Assert.Equal(diamonds - 30, user.Diamond);
			Assert.Contains("_txtCurrentDiamond: " + user.Diamond, GameHarness.Screen());

			GameHarness.Play("tap GachaResultPopupController.OnClickBack", "frames 60", Gacha[2], Gacha[3], "tap GachaCostConfrimPopup.OnClickOK", "frames 30");
			Assert.Contains("ダイヤ不足", GameHarness.Screen());
			Assert.Equal(2, Count(Log(), "gacha/purchase/gacha_spring"));
			Assert.Equal(1, Count(Log(), "gacha/purchase/first"));
			Assert.Equal(diamonds - 30, user.Diamond);
			Assert.DoesNotContain("[Exception]", Played());
		}
	}
}
