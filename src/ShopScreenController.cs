/*
 * Runs the shop screen. Initialize covers the screen, loads the background, copies the player
 * avatar's customization data, creates the cart order list and shares it through ShopManager, and
 * registers its own methods as callbacks on the category and list controllers before a coroutine
 * shows the avatar and uncovers the screen. Each category tab's item list is built once from
 * master data into dataDic, with blank padding entries, and the list controller reads it back by
 * index. Clicking an item toggles it in the cart and tries it on by merging changes into
 * newAvatarData; originAvatarData is loaded back when the cart is cleared or the screen is left
 * after a try-on. Leaving always goes CloseMenu, then FadeIn, then FadeInComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pellaNo;
using pellaNo.Rendering;
using pellaNo.GameSystems;

using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.UI;

/// <summary>
/// ショップのスクリーンコントローラー
/// </summary>
public class ShopScreenController : MonoBehaviour 
{
	/// <summary>
	/// 商品リストコントローラー
	/// </summary>
	public ItemCategoryContentListController contentListController;

/// <summary>
/// BGのバックグラウンドのマテリアル
/// </summary>
[SerializeField]
private Material bgMaterial;

/// <summary>
/// BGのバックグラウンドの画像
/// </summary>
[SerializeField]
private Image bgImage;
	
	/// <summary>
	/// アバターのキャラオブジェクト
	/// </summary>
	private PlayerAvatarController playerAvatar;

	/// <summary>
	/// 戻る前のアバターのデータ
	/// アバターのプレビュー用のデータはここから作る
	/// </summary>
	private Dictionary<string, object> originAvatarData;
	
	/// <summary>
	/// 新アバターのデータ
	/// </summary>
	private Dictionary<string, object> newAvatarData;

	/// <summary>
	/// デフォルトのUI位置
	/// </summary>
	private Vector3 defaultUIPosition;

	/// <summary>
	/// 購入確認画面の黒いBG!!
	/// </summary>
	public GameObject shopBlackBG;

	/// <summary>
	/// 購入確認画面!!
	/// </summary>
	public ShopConfirmMessage shopConfirmMessage;

	/// <summary>
	/// ショップの購入リスト
	/// </summary>
	private ShopOrderList cartOrderList;

	/// <summary>
	/// 買物カゴの個数のUI
	/// </summary>
	public NoticeNumberUIControoler cartBuyNumberUI;

	/// <summary>
	/// 商品カテゴリーコントローラー
	/// </summary>
	public ItemCategoryController itemCategoryController;

	/// <summary>
	/// 商品一般ボタン PREFAB!!
	/// </summary>
	public GameObject buttonPrefab;

	/// <summary>
	/// ボタン群Dictionary
	/// </summary>
	private Dictionary<int, ShopContentButtonController> buttonDic ;

	/// <summary>
	/// リストデータ用Dictionary
	/// </summary>
	private Dictionary<string, List<KwShopItemData>> dataDic;

	/// <summary>
	/// Menuを消しています
	/// </summary>
	private bool doClosingMenu;
	
	/// <summary>
	/// フェード用の画像
	/// </summary>
	public Image fadeObj;

	/// <summary>
	/// 服を変えた事があるのかないのか
	/// </summary>
	private bool everClothesChange;

	/// <summary>
	/// 着せ替えシーンに戻る
	/// </summary>
	private bool closeToCustomize;
	
	/// <summary>
	/// 背景用
	/// </summary>
	private Texture2D textureCache;

	/// <summary>
	/// カート退室確認メッセージタイトル
	/// </summary>
	private string exitNowCartMsgTitle = "確認";

	/// <summary>
	/// カート退室確認メッセージテキスト
	/// </summary>
	private string exitNowCartExitMsgText = "カートに商品が入ったままです。\n購入せずに出ますか？";

	/// <summary>
	/// カート切り替え確認メッセージテキスト
	/// </summary>
	private string exitNowCartSwitchMsgText = "カートに商品が入ったままです。\nカートを空にしますか？";
	
	/// <summary>
	/// キャラオブジェクトをアクセシボー
	/// </summary>
	/// <value>The player avatar.</value>
	public PlayerAvatarController PlayerAvatar
	{
		get
		{
			return playerAvatar;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		// 画面切り替えのフェードinを行う
		FadeInNoCallBack(0.01f);

		// 背景をロードする
		pellaNo.Manager.gtFileManager.LoadExternalTexture(
			"BG", "ui_background_02",
				texture => {
					// Runs when the "ui_background_02" JPG has loaded. The same texture feeds both
					// the material and the UI image, and it is kept in textureCache so OnDestroy
					// can release it.
					bgMaterial.mainTexture = texture;
					textureCache = texture;
					// The sprite takes a fixed 1136 by 640 pixel rectangle starting at the
					// texture's origin, with its pivot at the centre (0.5, 0.5).
					bgImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, 1136f, 640f), Vector2.one * 0.5f);
				},
				null, ".jpg");

		//プレイヤのキャラオブジェクト
		this.playerAvatar = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<PlayerAvatarController>();
		// Pauses the avatar's emotion component while the shop is set up.
		this.playerAvatar.GetComponent<EmotionController>().PauseEmotion();
		
		//もし退室する時に、キャラを昔の姿に戻す
		this.originAvatarData = this.playerAvatar.GetAvatarCustomizeData();
		
		//新アバターのデータを作る
		ReloadNewAvatarData();
		
		//ショップの購入リスト
		cartOrderList = new ShopOrderList();

		//種別は"avatar"とする
		cartOrderList.SetItemType("avatar");

		//「購入リスト」インスタンスは提供させ、後にシングルトンで参照どうぞ
		ShopManager.GetInstance().SetShopUIOrderList(cartOrderList);
		
		// The cache is replaced on every Initialize, so tab lists from an earlier visit are
		// rebuilt from master data the first time each tab is shown.
		dataDic = new Dictionary<string, List<KwShopItemData>>();
		
		contentListController.SetButtonPrefab(buttonPrefab);
		
		// カテゴリーコントロールを初期化する
		InitializeItemCategoryController();
		
		// ボタン群Dictionary
		buttonDic = new Dictionary<int, ShopContentButtonController>();
		
		//先に今のUIの位置は保存する
		this.defaultUIPosition = itemCategoryController.gameObject.transform.localPosition;

		// UIControlのTransformリセット
		itemCategoryController.transform.localScale = Vector3.one;

		// 商品数が少なくてカテゴリーバーにスペースを開ける例外ケースをここで申告する
		itemCategoryController.SetContentGridSpace(true);
		
		// ItemCategoryTabTypeのクリックコールバックを登録する
		itemCategoryController.SetOnClickItemTypeTabCallBack(OnClickItemTypeTab);
		
		// 閉じるボタンのクリックコールバックを登録する
		itemCategoryController.SetOnClickCloseButtonCallBack(this.OnClickDoneButton);
		
		// 商品リストのコールバックを登録する
		contentListController.SetGetItemDataCallBack(this.GetListData);
		// The list controller reads entries by index through these two callbacks. Both index
		// dataDic by the current tab, so that tab's list must already be built when the list asks.
		contentListController.SetGetItemDataLengthCallBack(this.GetListDataLength);
		// Called for each list button to attach the click, buy and lock handlers and set its check
		// mark from the cart.
		contentListController.SetInitButtonCallback(this.InitButtonItem);
		
		// チュートリアルクリアのセーブデータを参照して、終了してなくに広告を非表示する
		if (0 == gtVariableTable.GetValue("tutorial_end"))
			itemCategoryController.SetBannerView(false, false);
		else
			itemCategoryController.SetBannerView(true, true);
		
		// Both controllers are initialized only after every callback above has been registered, so
		// the handlers are in place from the start.
		itemCategoryController.Initialize();
		contentListController.Initialize();

		// The badge starts at 0 to match the new, empty cartOrderList.
		cartBuyNumberUI.SetNumber(0);

		// Resetting the exit flags lets a reopened screen close again. CloseMenu ignores calls
		// while doClosingMenu is true, and FadeInComplete reads closeToCustomize.
		doClosingMenu = false;
		everClothesChange = false;
		closeToCustomize = false;
		// The purchase confirmation stays inactive until ShowConfirmMsgUI turns it back on.
		shopConfirmMessage.gameObject.SetActive(false);

		HudController.GetInstance().HideBottomHud();

		//キャラ画面設置には裏ではやる（隠れモードで）
		StartCoroutine(HideSetUpAvatar());
	}

	/// <summary>
	/// Unity callback
	/// </summary>
	void OnDestroy()
	{
		if (textureCache != null)
		{
			Destroy(textureCache);
		}
	}
	
	/// <summary>
	/// キャラ画面設置には裏ではやる（隠れモードで）
	/// </summary>
	public IEnumerator HideSetUpAvatar()
	{
		// The avatar is kept inactive while it is unflipped and rescaled, and is shown again only
		// after the end of the frame. The black cover from FadeInNoCallBack is then faded away.
		this.playerAvatar.gameObject.SetActive(false);
		
		//真正面で表示する
		SetDefaultPlayerAvatar();
		
		yield return new WaitForEndOfFrame();
		
		this.playerAvatar.gameObject.SetActive(true);
		
		//ショップ画面を切り変えるのフェードout
		FadeOut(0.5f);
	}
	
	/// <summary>
	/// Makes the fade image visible as fully transparent black, then tweens alpha from 0 to 1
	/// through UpdateHandler with no completion callback. Initialize uses 0.01 seconds, so the
	/// cover is up almost at once.
	/// </summary>
	public void FadeInNoCallBack(float tweenDurtation = 0.5f)
	{
		this.fadeObj.gameObject.SetActive(true);
		this.fadeObj.color = new Color(0f,0f,0f,0f);
		
		//iTweenを使うのムービーを作る
		iTween.ValueTo(this.fadeObj.gameObject, iTween.Hash("from", 0f, "to", 1f, 
				"time", tweenDurtation, "onupdatetarget" , this.gameObject, "onupdate", "UpdateHandler") );
	}
	
	/// <summary>
	/// The oncomplete target of FadeOut. It deactivates the fade image once its alpha has reached
	/// 0.
	/// </summary>
	public void FadeOutComplete()
	{
		this.fadeObj.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Tweens alpha from 1 to 0, keeping the image's current rgb, then calls FadeOutComplete. The
	/// fade image has to be active already, as FadeInNoCallBack or FadeIn leave it.
	/// </summary>
	public void FadeOut(float tweenDurtation = 0.5f)
	{
		//iTweenを使うのムービーを作る
		iTween.ValueTo(this.fadeObj.gameObject, iTween.Hash("from", 1f, "to", 0f, 
			"time", tweenDurtation, "onupdatetarget" , this.gameObject, 
			"onupdate", "UpdateHandler" ,
			"oncompletetarget" , this.gameObject, "oncomplete", "FadeOutComplete" ) );
	}

	public void FadeIn(float tweenDurtation = 0.5f)
	{
		this.fadeObj.gameObject.SetActive(true);
		// Starting from transparent black each time gives the tween a known colour and alpha to
		// start from.
		this.fadeObj.color = new Color(0f,0f,0f,0f);
		// ↑なぜかシーン開ける時に、フェードが作動しない場合がある、ここで防止する
		
		iTween.ValueTo(this.fadeObj.gameObject, iTween.Hash("from", 0f, "to", 1f, 
			"time", tweenDurtation, "onupdatetarget" , this.gameObject, 
			"onupdate", "UpdateHandler" ,
			"oncompletetarget" , this.gameObject, "oncomplete", "FadeInComplete" ) );
	}
	
	/// <summary>
	/// フェード更新!!
	/// </summary>
	public void UpdateHandler(float alpha)
	{
		// The iTween onupdate receiver for all three fades. It keeps the image's rgb and only
		// replaces alpha with the tweened value.
		Color tempColor = this.fadeObj.color;
		this.fadeObj.color = new Color(tempColor.r ,tempColor.g ,tempColor.b ,alpha);
	}

	/// <summary>
	/// 見た目を戻る
	/// </summary>
	public void CheckReloadAvatar()
	{
		//もし退室する時に、キャラを昔の姿に戻す
		if (everClothesChange)
		{
			// Loads the snapshot taken in Initialize only if TryWearAvatarItem has changed
			// clothes. Clearing the flag stops a later call from loading it again.
			AvatarService.GetInstance().LoadAvatarData(GetPlayerAvatarScene(), this.originAvatarData, false);
			everClothesChange = false;
		}
	}
	
	/// <summary>
	/// フェード既に開始済み!!
	/// 退室シーン切り替え開始!!
	/// </summary>
	public void FadeInComplete()
	{
		//もし退室する時に、キャラを昔の姿に戻す
		CheckReloadAvatar();
		
		// Runs only once the screen is fully covered. closeToCustomize, set by
		// CloseMenuToCustomize, chooses the customization menu. Otherwise the shop scene is closed
		// and the previous location is loaded; when LoadPreviousLocation returns false, the scene
		// "Shibuya_Building_3" is started instead.
		if (closeToCustomize)
		{
			//着せ替えメニュに戻る
			HudController.GetInstance().OnClickCustomizationButton();
		}
		else
		{
			//一旦シーンから抜ける
			if (HudController.GetInstance())
			{
				// GetInstance() is tested as a Unity object, so this step is skipped when no HUD
				// instance exists.
				HudController.GetInstance().CloseCustomizeShopScene();
			}
			
			//前の街に戻る
			KwGameManager.GetInstance().InitPreSceneChangeAction(() =>
				{
					// This action is handed to the game manager with the scene change. It turns
					// the HUD overlay UI back on if a HUD exists at that point.
					if (HudController.GetInstance())
					{
						HudController.GetInstance().SetOverlayUIView(true);
					}
				});
			
			//キャラを出入り口達に戻す
			if (!KwGameManager.GetInstance().LoadPreviousLocation())
			{				
				//デフォルト設定にキャラを戻す
				pellaNo.Manager.gtGameManager.StartSceneTransition("Shibuya_Building_3", null, true);
			}
		}
	}

	/// <summary>
	/// デフォルトのアバターの姿勢
	/// </summary>
	private void SetDefaultPlayerAvatar()
	{
		FlashScene flashScene = this.GetPlayerAvatarScene();
		
		// 左右反転をもとに戻す
		flashScene.flipX = false;
		// Sent to the avatar scene's object and all its children. DontRequireReceiver keeps the
		// call from failing when nothing handles "RepositionShadow".
		flashScene.BroadcastMessage("RepositionShadow", SendMessageOptions.DontRequireReceiver);

		//画面の拡大比「X,Y,Z」の値はもっと違ったら、キャラの大きさもここで戻す
		Vector3 hudScale = HudController.GetInstance().gameObject.transform.localScale;
		// Each axis gets the reciprocal of the HUD's local scale. For example, a HUD scale of (2,
		// 2, 1) gives the avatar a scale of (0.5, 0.5, 1).
		this.playerAvatar.gameObject.transform.localScale = new Vector3(1/hudScale.x,1f/hudScale.y,1/hudScale.z);
	}

	/// <summary>
	/// ボタンを押された
	/// </summary>
	private void OnClickDoneButton()
	{
		// With items in the cart, a yes/no dialog asks first, and its yes answer calls CloseMenu.
		// An empty cart closes at once, with CloseMenu receiving null.
		if (cartOrderList.CheckBuyAnything())
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			HudController.GetInstance().ShowYesNoModalDialog(exitNowCartMsgTitle, exitNowCartExitMsgText, CloseMenu, null, null, "はい", "いいえ");
		}
		else
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_positive");
			CloseMenu(null);
		}
	}

	/// <summary>
	/// 着せ替えシーンで着せたアイテムのオブジェクトをこのシーンに移動してから着せ替えシーンに戻る
	/// </summary>
	public void CloseMenuToCustomize()
	{
		// FadeInComplete reads this flag only after the fade ends, so it has to be set before
		// CloseMenu starts the fade.
		closeToCustomize = true;
		CloseMenu(null);
	}

	/// <summary>
	/// クローズメニュ
	/// </summary>
	/// <param name="obj">Object.</param>
	private void CloseMenu(object obj)
	{
		// Guards against a double exit. The first call starts the covering fade and any later call
		// does nothing; in this class only Initialize clears the flag.
		if (doClosingMenu)
			return;
		
		doClosingMenu = true;
		
		//フェードアウト
		FadeIn(0.5f);
	}
	
	/// <summary>
	/// シーンオブジェクト
	/// </summary>
	/// <returns>The player avatar scene.</returns>
	private FlashScene GetPlayerAvatarScene()
	{
		return this.playerAvatar.GetComponent<FlashScene>();
	}
	
	/// <summary>
	/// 商品カテゴリーコントロールを初期化する
	/// </summary>
	public void InitializeItemCategoryController()
	{
		// 商品リストのコールバックを登録する
		ItemCategoryContentListController contentListCtrl = itemCategoryController.GetContentListController();
		// Hooks list building and button refreshing on the category controller's own content list
		// to ShopGenerateContentItem and ShopUpdateContentItem.
		contentListCtrl.SetGenerateContentItemCallBack(ShopGenerateContentItem);
		contentListCtrl.SetUpdateContentItemCallBack(ShopUpdateContentItem);
		}

	/// <summary>
	/// 送信する済み商品リストを提供する
	/// </summary>
	/// <returns>商品リストを返す</returns>
	public ShopOrderList GetShopOrderList()
	{
		// This is the same instance handed to ShopManager in Initialize, so both references see
		// the same cart.
		return cartOrderList;
	}

	/// <summary>
	/// 商品リストの購入した商品登録
	/// </summary>
	/// <param name="skuID">商品SKUのID</param>
	/// <param name="newCount">個数</param>
	public void SetShopOrderCount(int skuID, int newCount)
	{
		// Setting a count of 0 is how ClickNewItem takes an item out of the cart; it only ever
		// sets 1 or 0.
		cartOrderList.SetOrderCount(skuID, newCount);
	}

	/// <summary>
	/// 商品リストの購入した商品個数
	/// </summary>
	/// <param name="skuID">商品SKUのID</param>
	/// <returns>商品SKUのID、該当の商品は0個あれば、0返す</returns>
	public int GetShopOrderCount(int skuID)
	{
		return cartOrderList.GetOrderCount(skuID);
	}

	/// <summary>
	/// 商品適用ボタンをクリックして
	/// </summary>
	/// <param name="data">商品タイプ</param>
	public void OnClickConfirmChangeItemType(object data)
	{
		//空にしていく
		DoClearCartBuyList();
		
		//商品行き先は変える
		itemCategoryController.ChangeItemType((string)data);
		
		//商品リストにも行き先は変える
		cartOrderList.SetItemType(itemCategoryController.GetNowItemType());
	}
	
	/// <summary>
	/// 購入ボタンをクリックして
	/// </summary>
	public void OnClickCartBuyButton()
	{
		// An empty cart plays the negative sound, shows a notice and stops, so the confirmation
		// never opens with nothing to buy.
		if (!cartOrderList.CheckBuyAnything())
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			HudController.GetInstance().ShowModalDialog("確認", "カートの中に商品がありません", null, null, "はい");
			return;
		}
		
		// The confirmation opens with the Cart type and the whole cart list. Its item type is
		// first synced to the current tab, unlike the one-item order built in OnClickBuyButton.
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
		//確認UIを表示する
		ShowConfirmMsgUI();

		// 商品リストにも行き先を変える
		cartOrderList.SetItemType(itemCategoryController.GetNowItemType());
		
		//写真＋金額「リスト」
		shopConfirmMessage.Initialize(ShopConfirmMsgType.Cart,cartOrderList);
	}
	
	/// <summary>
	/// クリアボタンをクリックして
	/// </summary>
	public void OnClickClearCartBuyButton()
	{
		//「クリヤ」ボタン操作を防ぐため
		PopupHudBase.Instance.ShowShield();

		// The shield goes up first. The clear and refresh then run 0.2 seconds later, through the
		// HUD's wait coroutine started on this component.
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
		StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.2f, () =>
		{
			//空にしていく
			DoClearCartBuyList();
			
			//ショップ内容を更新する
			UpdateShopContent();
		}));
	}
	
	/// <summary>
	/// 空にしていく
	/// </summary>
	public void DoClearCartBuyList()
	{
		//元の番組に戻る(CHECKを解除させる)
		foreach(KeyValuePair<int,int> cartEntry in this.cartOrderList) 
		{
			// Only entries with a positive count whose id has a button in buttonDic are unchecked.
			// Other entries are simply dropped by ClearAllItem.
			if (cartEntry.Value > 0 && buttonDic.ContainsKey(cartEntry.Key))
			{
				buttonDic[cartEntry.Key].UpdateChecked(false);
			}
		}
		
		//リストも空にする
		cartOrderList.ClearAllItem();
		
		//安全のため「購入メニュー」起動した時に、一旦「昔のアバター見た目」に戻る
		if (everClothesChange)
		{
			// This is the same restore as in CheckReloadAvatar. newAvatarData is then read again
			// from the avatar, so later try-ons start from its current data.
			AvatarService.GetInstance().LoadAvatarData(GetPlayerAvatarScene(), originAvatarData, false);
			everClothesChange = false;
		}
		
		//新アバターのデータを作る
		ReloadNewAvatarData();
		
		// The badge shows the emptied list's total.
		UpdateCartCount();
	}
	
	/// <summary>
	/// 新アバターのデータをまた作る
	/// </summary>
	public void ReloadNewAvatarData()
	{
		// Takes the avatar's customization data as the working copy. TryWearAvatarItem merges
		// changes into it, and CheckTryWearAvatarItem reads the worn ids from it.
		this.newAvatarData = playerAvatar.GetAvatarCustomizeData();
	}
	
	/// <summary>
	/// 共通の初期化関数を使って
	/// </summary>
	void Start()
	{
		// Unity Start. It initializes the list, records the UI position that HideUI and ShowUI
		// move around, hides the bottom HUD and hides the purchase confirmation.
		contentListController.Initialize();
		
		//先に今のUIの位置は保存する
		this.defaultUIPosition = itemCategoryController.gameObject.transform.localPosition;
		
		HudController.GetInstance().HideBottomHud();
		
		//購入確認UIを隠して
		HideMsgUI();		
	}
	
	/// <summary>
	/// ショッピングカートのアイテム数を印象させる
	/// </summary>
	public void UpdateCartCount()
	{
		//カゴ個数を更新する
		int goodsTotalCount = cartOrderList.CalculateGoodsTotalCount();
		// The badge shows the total goods count from the order list, not the number of distinct
		// entries.
		cartBuyNumberUI.SetNumber(goodsTotalCount);
	}

	/// <summary>
	/// 購入確認メッセージを隠す
	/// </summary>
	public void HideMsgUI()
	{
		shopConfirmMessage.HideMenu();		
	}
	
	/// <summary>
	/// 購入確認メッセージを表示する
	/// </summary>
	public void ShowConfirmMsgUI()
	{
		// The object is activated before ShowMenu, because Initialize deactivated it.
		shopConfirmMessage.gameObject.SetActive(true);
		shopConfirmMessage.ShowMenu();
	}
	
	/// <summary>
	/// ショップ内容を更新する
	/// </summary>
	public void UpdateShopContent()
	{
		contentListController.UpdateContent();
	}

	/// <summary>
	/// 見えないポーに移動する
	/// </summary>
	/// <param name="tweenDuration">Tween duration.</param>
	public void HideUI(float tweenDuration = 1f)
	{
		//元はUIの現在位置を保存して、それから画面横に移動する
		iTween.MoveTo(itemCategoryController.gameObject, iTween.Hash(
			"islocal", true, 
			"position", defaultUIPosition + Vector3.right * 800,
			"time", tweenDuration));
	}
	
	/// <summary>
	/// デフォルト位置に移動する
	/// </summary>
	/// <param name="tweenDuration">Tween duration.</param>
	public void ShowUI(float tweenDuration = 1f)
	{
		//元はUIの現在位置時に移動する
		iTween.MoveTo(itemCategoryController.gameObject, iTween.Hash(
			"islocal", true, 
			"position", defaultUIPosition,
			"time", tweenDuration));
	}
	
	/// <summary>
	/// ショップの設置画面ボタン、
	/// </summary>
	/// <returns>The shop button.</returns>
	/// <param name="shopItemID">Shop item I.</param>
	public ShopContentButtonController GetShopButton(int shopItemID)
	{
		// Returns null for any id that has no registered button.
		if (buttonDic.ContainsKey(shopItemID))
		{
			return buttonDic[shopItemID];
		}
		
		return null;
	}

	/// <summary>
	/// カテゴリータブボタンをクリック
	/// </summary>
	/// <param name="categoryTabType">Category tab type.</param>
	public void OnClickCategoryTab(string categoryTabType)
	{
		itemCategoryController.OnClickCategoryTab(categoryTabType);
	}

	/// <summary>
	/// 商品カテゴリーのアイテムタブボタンをクリックして
	/// </summary>
	/// <param name="itemType">商品カテゴリーの商品タイプ</param>
	public void OnClickItemTypeTab(string itemType)
	{
		// Choosing the current item type does nothing. With a non-empty cart, the yes/no dialog
		// passes itemType as the callback argument, and "yes" runs OnClickConfirmChangeItemType,
		// which empties the cart before switching. With an empty cart the switch happens at once.
		if (this.itemCategoryController.GetNowItemType() != itemType)
		{
			//もしカートにアイテムがあったら、まず確認しましょう
			if (cartOrderList.CheckBuyAnything())
			{
				KwAudioManager.GetInstance().PlayAudioByName("button_negative");
				HudController.GetInstance().ShowYesNoModalDialog(exitNowCartMsgTitle ,exitNowCartSwitchMsgText, OnClickConfirmChangeItemType, itemType, null, "はい", "いいえ");
			}
			else
			{
				// 商品タイプを変える
				itemCategoryController.ChangeItemType(itemType);
				KwAudioManager.GetInstance().PlayAudioByName("button_positive");
			}
		}
	}
	
	/// <summary>
	/// アイテムブロックのボタンをクリックして
	/// </summary>
	/// <param name="contentButton">Content button.</param>
	public void OnClickItemButton(ItemCategoryContentButton contentButton)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
		KwShopItemData shopItem = (KwShopItemData)contentButton.GetItemObj();
		// Items above the player's level only show the lock message. For example, a level 3 player
		// clicking a level 5 item is told level 5 is needed.
		if (KwGameManager.Instance.PlayerInfo.Level < shopItem.Level)
		{
			//商品は解放済みではない人はレベル表示する
			ShowLevelLockMessage(shopItem.Level);
		}
		else
		{
			// Only avatar and interior items toggle. Other types just play the click sound.
			if (shopItem.Type == "avatar" || shopItem.Type == "interior")
			{
				
				bool newClickType = false;
				// A count of 0 means the item is not in the cart, so this click adds it; otherwise
				// the click removes it, so the same button toggles.
				if (GetShopOrderCount(shopItem.Id) == 0)
				{
					newClickType = true;
				}
				
				//新しい商品選出ボタンをクリックする
				ClickNewItem(shopItem, newClickType, contentButton);
			}
		}
	}
	
	/// <summary>
	/// 新しい商品選出ボタンをクリックする
	/// </summary>
	/// <param name="shopItem">Shop item.</param>
	public void ClickNewItem(KwShopItemData shopItem, bool clickNewItem, ItemCategoryContentButton contentButton)
	{
		// kwItem is used only for the name shown in the explanation when an item is added.
		KwItemData kwItem = KwMasterData.GetItemDataById(shopItem.Type, shopItem.ItemId);
		
		if (clickNewItem)
		{
			//ボタンチェックマークを追加する
			SetShopOrderCount(shopItem.Id, 1);
			
			//キャラ着せ替え
			TryWearAvatarItem(shopItem, true);
			
			//ボタンCheck状態更新する
			if (contentButton != null)
			{
				contentButton.UpdateChecked(true);
			}
			else
			{
				// Without a passed button, the list button is looked up by shop id. No button is
				// updated if none exists for that id.
				ItemCategoryContentButton listButton = contentListController.GetButton(shopItem.Id);
				if (listButton != null)
				{
					listButton.UpdateChecked(true);
				}
			}
			
			//ショップ向けのアイテムの説明を更新する
			itemCategoryController.UpdateItemExplain(kwItem.Name);
			
		}
		else
		{
			//ボタンチェック撤回する
			SetShopOrderCount(shopItem.Id, 0);
			
			//キャラ着せ替え
			TryWearAvatarItem(shopItem, false);
			
			if (contentButton != null)
			{
				//ボタンCheck状態更新する
				contentButton.UpdateChecked(false);
			}
			else
			{
				ItemCategoryContentButton listButton = contentListController.GetButton(shopItem.Id);
				if (listButton != null)
				{
					listButton.UpdateChecked(false);
				}
			}
			
			//ショップ向けのアイテムの説明を無くする
			itemCategoryController.UpdateItemExplain(string.Empty);
		}
		
		// The badge is updated after both adding and removing.
		UpdateCartCount();
	}

	/// <summary>
	/// アバターのアイテムを着ているかどうか
	/// </summary>
	/// <returns><c>true</c>, if avatar item was worn, <c>false</c> otherwise.</returns>
	/// <param name="itemData">Item data.</param>
	public bool CheckTryWearAvatarItem(KwItemData itemData)
	{
		// newAvatarData maps a category to a boxed id, and Convert.ToInt32 turns it into an int.
		// For example, if the entry for the item's category holds 12 and the item's Id is 12, this
		// returns true.
		return(System.Convert.ToInt32(this.newAvatarData[itemData.Category]) == itemData.Id);
	}

	/// <summary>
	/// アバターのアイテムを着せ替えする
	/// </summary>
	/// <param name="shopItem">Shop item.</param>
	/// <param name="toWear">If set to <c>true</c> to wear.</param>
	public void TryWearAvatarItem(KwShopItemData shopItem, bool toWear)
	{
		KwItemData kwItem = KwMasterData.GetItemDataById(shopItem.Type, shopItem.ItemId);
		
		//もし「アバター」なら、着せ替えする
		if (shopItem.Type == "avatar")
		{
			// The flag is set for any avatar item, even on removal, so leaving or clearing loads
			// originAvatarData back. Interior items change neither the avatar nor the flag.
			everClothesChange = true;
			// Removing an item that newAvatarData no longer shows as worn changes nothing.
			// Otherwise AvatarWearManager returns the changed entries, which are merged into
			// newAvatarData; SetMinNeedAvatarData is then called with the full data, and only the
			// changed entries are loaded onto the avatar.
			if (toWear || CheckTryWearAvatarItem(kwItem)) {
				Dictionary<string, object> checkAllDict = AvatarWearManager.Instance.GetChangeAvatar(kwItem.Category, kwItem.Id, this.newAvatarData, false, toWear);
				
				//New Avatarのデータを作る
				foreach(KeyValuePair<string, object> change in checkAllDict) 
				{
					this.newAvatarData[change.Key] = change.Value;
				}
				
				AvatarService.GetInstance().SetMinNeedAvatarData(checkAllDict, this.newAvatarData);
				AvatarService.GetInstance().LoadAvatarData(GetPlayerAvatarScene(), checkAllDict, true);
			}
		}
	}
	
	/// <summary>
	/// 購入ボタンをクリックして
	/// </summary>
	/// <param name="contentButton">Content button.</param>
	public void OnClickBuyButton(ItemCategoryContentButton contentButton)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
		KwShopItemData shopItem = (KwShopItemData)contentButton.GetItemObj();
		
		//確認UIを表示する
		ShowConfirmMsgUI();

		//「ショッピングブロック」で「購入」ボタンをやったら、カゴのデータは既存のデータがあったら、それはチェック済み扱いする
		ShopOrderList buyOneOrder = new ShopOrderList();

		//種別は「ショッピングブロック」から来る、行き先を渡す
		buyOneOrder.SetItemType(shopItem.Type);

		// Builds a separate one-item order of count 1, typed from the item itself. The cart and
		// its check marks stay untouched.
		buyOneOrder.Add(shopItem.Id, 1);

		shopConfirmMessage.Initialize(ShopConfirmMsgType.BuyOne, buyOneOrder);
	}
	
	
	/// <summary>
	/// ロックボタンをクリックして
	/// </summary>
	/// <param name="contentButton">Content button.</param>
	public void OnClickLockButton(ItemCategoryContentButton contentButton)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		
		KwShopItemData shopItem = (KwShopItemData)contentButton.GetItemObj();
		
		ShowLevelLockMessage(shopItem.Level);
	}
	
	/// <summary>
	/// 商品レベルが足りないメッセージを表示する
	/// </summary>
	/// <param name="level">購入できるレベル</param>
	public void ShowLevelLockMessage(int level)
	{
		// For level 5, the message reads "この商品はレベル 5 で購入できます。".
		HudController.GetInstance().ShowModalDialog("確認", "この商品はレベル " + level.ToString() + " で購入できます。", null, null, "はい");
	}
	
	/// <summary>
	/// 商品データを区別してからギトデータを提供させる
	/// </summary>
	/// <returns>The master data.</returns>
	/// <param name="category">商品タイプ</param>
	/// <param name="id">id</param>
	public KwItemData GetKwItemDataByID(string category, int id)
	{
		return KwMasterData.GetItemDataById(category, id);
	}
	
	
	/// <summary>
	/// panelの商品リストを入りましょう
	/// </summary>
	/// <param name="contentList"></param>
	/// <param name="itemType"></param>
	/// <param name="categoryTabType"></param>
	public void ShopGenerateContentItem(ItemCategoryContentListController contentList, string itemType, string categoryTabType)
	{
		// カテゴリーボタンをロック
		itemCategoryController.SetCategoryIsUpdating(true);
		
		// 商品リストを作ります
		GenerateContentProcess(contentList, itemType, categoryTabType);
	}
	
	/// <summary>
	/// panelの商品リストを生成
	/// </summary>
	/// <param name="contentList"></param>
	/// <param name="itemType"></param>
	/// <param name="categoryTabType"></param>
	private void GenerateContentProcess(ItemCategoryContentListController contentList, string itemType, string categoryTabType)
	{
		// buttonDic is emptied on each generation, so GetShopButton and DoClearCartBuyList only
		// see buttons registered after this point.
		buttonDic.Clear();
		
		// master dataの商品リスト
		Dictionary<int, KwShopItemData> lstShopData = KwMasterData.GetLstShopData(itemType);
		
		// ショップでカテゴリーのタブ一覧を取る
		ItemCategoryTabTypeList categoryTypeList = ItemCategoryTabTypeManager.Instance.GetTabTypeList(itemType, categoryTabType);
		
		// カテゴリーのデータが存在しません
		if (!dataDic.ContainsKey(categoryTabType))
		{
			// 広告remainderの為に、line数を記録します
			int numberItemInLine = contentListController.numberItemInLine;
			
			// Each tab list is built only the first time its categoryTabType is seen. The cache
			// key is the tab type alone, not itemType. The layout is: an optional blank leading
			// row, then the items category by category, then optional padding at the end.
			List<KwShopItemData> lstPathItem = new List<KwShopItemData>();
			
			//広告枠がある場合、先頭に1行分の空データを追加する
			if (itemCategoryController.IsToSetBannerAD()) {
				// Fills one whole row with blank entries. For example, with 4 items per line, 4
				// blank entries sit at the front of the list.
				for (int i = 0; i < numberItemInLine; i++) {
					lstPathItem.Add(new KwShopItemData());
				}
			}
			
			Dictionary<string, List<KwShopItemData>> typeIdListDict = new Dictionary<string, List<KwShopItemData>>();
			
			//商品をカテゴリー毎に振り分ける
			foreach(KeyValuePair<int, KwShopItemData> valPair in lstShopData) 
			{
				KwShopItemData shopItem = valPair.Value;
				
				// Shop entries of another type are skipped before any master data lookup.
				if (shopItem.Type != itemType)
				{
					continue;
				}
				
				KwItemData itemData = KwMasterData.GetItemDataById(itemType, shopItem.ItemId);
				
				//もしカテゴリーが今のカテゴリーではないなら、次のループへ
				foreach(string categoryType in categoryTypeList)
				{
					// Each item joins only the first category in categoryTypeList that matches
					// (the loop breaks after adding it). Items whose category is not in the list
					// never appear in this tab.
					if (itemData.Category != categoryType)
						continue;
					
					List<KwShopItemData> lstItem;
					if (!typeIdListDict.ContainsKey(categoryType))
					{
						lstItem = new List<KwShopItemData>();
						typeIdListDict.Add(categoryType, lstItem);
					}
					else
					{
						lstItem = typeIdListDict[categoryType];
					}
					
					lstItem.Add(shopItem);
					
					break;
				}
			}
			
			//カテゴリー順に並べ替えてリストに追加する
			foreach(string categoryType in categoryTypeList)
			{
				if (typeIdListDict.ContainsKey(categoryType))
				{
					List<KwShopItemData> lstItem = typeIdListDict[categoryType];
					
					// Sorts by ascending Order. List.Sort is not stable, so items with equal Order
					// may come out in any order.
					lstItem.Sort(delegate(KwShopItemData a, KwShopItemData b)
					             {
						return a.Order - b.Order;
					});
					
					foreach (KwShopItemData item in lstItem) {
						lstPathItem.Add(item);
					}

					// Only the "face" tab pads after each category, adding blank entries until the
					// row is filled according to GetListAlignmentExtraAdd for the current length.
					if (categoryTabType == "face") {
						//行に満たさなかったら、空データを追加する
						int alignmentExtra = this.contentListController.GetListAlignmentExtraAdd(lstPathItem.Count);
						for (int i = 0; i < alignmentExtra; i ++) {
							lstPathItem.Add(new KwShopItemData());
						}
					}
				}
			}
			
			//広告枠がある場合、末尾に空データを追加する
			if (itemCategoryController.IsToSetBannerAD()) {
				//行に満たさなかったら、空データを追加する
				int alignmentExtra = this.contentListController.GetListAlignmentExtraAdd(lstPathItem.Count);
				// With a banner, one full blank row plus the alignment padding is added at the
				// end. For example, with 4 per line, 10 entries and an alignmentExtra of 2, 6
				// blanks are added, giving 16 entries.
				for (int i = 0; i < numberItemInLine + alignmentExtra; i ++) {
					lstPathItem.Add(new KwShopItemData());
				}
			}
			
			// Later visits to this tab reuse this list without reading master data again.
			dataDic.Add(categoryTabType, lstPathItem);
		}

		List<KwShopItemData> tabItems = dataDic[categoryTabType];
		
		//注文データ処理
		InitListData(tabItems);
		
		//もし「広告remainder欄」あったら、位置を更新します。
		if (itemCategoryController.IsToSetBannerAD()) {
			// The banner position is updated after the list data is set.
			itemCategoryController.SetBannerPos();
		}
		
		// 載せた、大丈夫です
		itemCategoryController.SetCategoryIsUpdating(false);
	}
	
	/// <summary>
	/// ショッピングブロックのデータ型とデータ個数を取得します。
	/// </summary>
	/// <returns></returns>
	private int GetListDataLength()
	{
		// Both readers index dataDic by the current tab type, so that tab's list must already have
		// been built by GenerateContentProcess.
		return dataDic[itemCategoryController.GetNowCategoryTabType()].Count;
	}
	
	/// <summary>
	/// ショッピングブロックのデータ型取得。
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private object GetListData(int index)
	{
		return dataDic[itemCategoryController.GetNowCategoryTabType()][index];
	}
	
	/// <summary>
	/// ショッピングブロックの注文データを書く、これで購入する操作も書く		
	/// </summary>
	/// <param name="button"></param>
	private void InitButtonItem(ItemCategoryContentButton button)
	{
		// The button is cast with "as" and its shop item is read straight away, so every button
		// built here must be a ShopContentButtonController.
		ShopContentButtonController shopButton = button as ShopContentButtonController; 

		KwShopItemData shopItem = shopButton.GetShopItem();
		
		// Entries with a null item or an Id of 0 stop here, before any callback or check state is
		// set.
		if (shopItem == null)
			return;
		
		if (shopItem.Id == 0)
			return;
		
		//ボタンのクリック購入の時に、そっち購入の(メッセージを発生する)
		shopButton.SetItemBtnCallBack(this.OnClickItemButton);
		
		// ボタンのデータを一時に保存しておく、メッセージのコールバックで使える
		shopButton.SethopContentBuyBtnCallBack(this.OnClickBuyButton);
		
		// ボタンのデータを一時に保存しておく、メッセージのコールバックで使える
		shopButton.SethopContentLockBtnCallBack(this.OnClickLockButton);

		// The check mark follows the cart, so rebuilt buttons keep their selection.
		if (GetShopOrderList().GetOrderCount(shopItem.Id) == 0)
		{
			button.UpdateChecked(false);
		}
		else
		{
			button.UpdateChecked(true);
		}
		
	}
	
	/// <summary>
	/// リストデーターを作る	
	/// </summary>
	/// <param name="lstItem"></param>
	private void InitListData(List<KwShopItemData> lstItem)
	{
		contentListController.SetListData();
	}
	
	/// <summary>
	/// panelの商品リストを更新
	/// </summary>
	/// <param name="contentList"></param>
	public void ShopUpdateContentItem(ItemCategoryContentListController contentList)
	{
		ShopContentButtonController shopButton;
		
		// GetComponentsInChildren returns only active objects, including contentList itself.
		// Entries without a ShopContentButtonController are ignored.
		foreach(Transform child in contentList.GetComponentsInChildren<Transform>()) {
			//もし自分のときに、ショップ向けのボタンではなくて、ContentListController向けのボタンですけど、スキップする
			if (this.transform == child)
			{
				continue;
			}
			
			shopButton = child.gameObject.GetComponent<ShopContentButtonController>();
			if (shopButton != null)
			{
				// Each shop button redraws its UI, then its check mark is set from the cart count
				// for its item id.
				shopButton.UpdateUI();
				
				//もしこの商品がショッピングブロックのに存在するなら、チェックボックス出る
				if (cartOrderList.GetOrderCount(shopButton.GetShopItem().Id) == 0)
				{
					shopButton.UpdateChecked(false);
				}
				else
				{
					shopButton.UpdateChecked(true);
				}
			}
		}
	}
}
