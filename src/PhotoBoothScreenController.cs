/*
 * Runs the photo booth screen, where the player picks a background, a pose and an optional partner
 * from category tabs and then shoots a photo that is saved to the device camera roll. The choices
 * live in photoBoothDataSet, which has three slots: background, pose and partner. Every list
 * click, purchase and reset reads or writes those slots, and lastClickButton tracks which list
 * button shows as checked. Initialize must run before InitUI or ResetUI, because it caches the
 * player avatar and allocates the slot array. Shooting first totals the unowned choices and shows
 * a buy dialog if any cost money; otherwise a white flash tween runs, the picture is taken, and
 * camera-roll access is checked before saving.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using pellaNo.Rendering;
using pellaNo.Manager;
using pellaNo.Objects;
using System.Linq;


/// <summary>
/// SerializeField members are scene references set in the inspector; the other private fields are
/// runtime state filled by Initialize, InitUI and the click handlers.
/// </summary>
public class PhotoBoothScreenController : MonoBehaviour {
	public CustomizationSceneController customizationSceneController;
	/// <summary>
	/// Full-screen image whose alpha is tweened from 0 to 1 and back to make the shutter flash; it
	/// is active only while the flash runs.
	/// </summary>
	public Image fadeObj;

	[SerializeField]
	private GameObject photoBG;

	[SerializeField]
	private GameObject photoCustomizeUI;

	[SerializeField]
	private GameObject[] tabs;

	[SerializeField]
	private GameObject defaultTab;

	[SerializeField]
	private GameObject twitterPrefab;

	[SerializeField]
	private Transform playerParent;

	/// <summary>
	/// Partner avatar object, taken from the game manager's NPC or friend cache in
	/// UpdatePartnerView; it is hidden, never destroyed here, when the partner is cleared or
	/// replaced.
	/// </summary>
	private UnityEngine.GameObject partnerObj;
	private pellaNo.Rendering.FlashScene partnerFlashScene;

	/// <summary>
	/// Anchors the avatars are reparented under: the single anchor for solo photos, and the left
	/// (player) and right (partner) anchors for a pair.
	/// </summary>
	[SerializeField]
	private Transform singleAvatarPos, coupleLeftAvatarPos, coupleRightAvatarPos;

	/// <summary>
	/// Category currently shown in the list: "background", "pose", "character" or "friend". It
	/// starts null, so the first SetCategory call always builds a list.
	/// </summary>
	private string nowCategory;

	[SerializeField]
	private PhotoBoothListButtonController listButtonController;

	[SerializeField]
	private PhotoBoothContentListConController contentListController;

	[SerializeField]
	private PhotoBGController photoBGController;

	/// <summary>
	/// Large background preview; its alpha also shows whether the chosen background is locked.
	/// </summary>
	[SerializeField]
	private Image bgImage;

	/// <summary>
	/// Current choices indexed by PhotoBoothDataIndex (BG, Pose, Partner). Initialize allocates it
	/// with photoBoothDataLength entries, so those index constants must stay below that length. A
	/// null Partner slot means a solo photo.
	/// </summary>
	private PhotoBoothData[] photoBoothDataSet;
	/// <summary>
	/// A focused tab gets the green background and a white child icon; an unfocused tab gets a
	/// white background and a gray icon (see SetTabFcousSetting).
	/// </summary>
	private Color tabGreenColor = new Color (0.49f, 0.8f, 0.76f);
	private Color tabNotFocusColor = new Color (1.0f, 1.0f, 1.0f);
	private Color tabGrayColor = new Color (0.65f, 0.65f, 0.65f);

	/// <summary>
	/// Size of the choice array, and the loop bound of every price total and purchase loop.
	/// </summary>
	private int photoBoothDataLength = 3;

	// ******** 必要な変数 *********
	private bool isBuyOne;
	/// <summary>
	/// Button currently shown checked in the visible list. It is null after a list rebuild until
	/// the stored choice is replayed, and after a partner is deselected.
	/// </summary>
	private PhotoBoothListButtonController lastClickButton;
	/// <summary>
	/// Set only when coins fall short in OnClickBuyItem: the coin shortfall, and the diamond price
	/// the shop gives for it.
	/// </summary>
	private int needMoreCoin;
	private int needExchangeDiamond;
	/// <summary>
	/// Epoch seconds of the last accepted shoot or close click. Both handlers ignore clicks that
	/// come less than 2 seconds later.
	/// </summary>
	private uint lastClickButtonTime = 0;
	/// <summary>
	/// True from FlashFadeIn until FlashFadeOutComplete. Background, pose and partner clicks are
	/// ignored meanwhile, so the choices can't change during the shot.
	/// </summary>
	private bool fading = false;

	public CameraRollAccessObject cameraRollAccessObject;
	public Text messageText;
	private PlayerAvatarController currentPlayerController;
	/// <summary>
	/// Whether owned items have been fetched from the server since the last InitUI. The background
	/// and pose lists fetch once, then reuse the local copy.
	/// </summary>
	private bool updateServerData;
	/// <summary>
	/// The one open access-request dialog, if any; it stays null while none is open.
	/// </summary>
	private PhoneRequestAccessDialogController phoneRequestAccessDialog;

	[SerializeField]
	private GameObject phoneRequestAccessDialogPrefab;

	[SerializeField]
	private GameObject bgLock;

	/// <summary>
	/// Named views onto the three slots of photoBoothDataSet; they throw if used before Initialize
	/// allocates the array.
	/// </summary>
	private PhotoBoothData BgData {
		get { return photoBoothDataSet[PhotoBoothDataIndex.BG]; }
		set { photoBoothDataSet[PhotoBoothDataIndex.BG] = value; }
	}

	private PhotoBoothData PoseData {
		get { return photoBoothDataSet[PhotoBoothDataIndex.Pose]; }
		set { photoBoothDataSet[PhotoBoothDataIndex.Pose] = value; }
	}
	private PhotoBoothData PartnerData {
		get { return photoBoothDataSet[PhotoBoothDataIndex.Partner]; }
		set { photoBoothDataSet[PhotoBoothDataIndex.Partner] = value; }
	}


	// ********  Twitter *********
	private TwitterUIController _twitterUIController;

	/// <summary>
	/// Dialog texts for the shoot confirmation, for the lock message built in OnClickStootButton,
	/// and for the buy dialogs.
	/// </summary>
	private string msgTitle = "撮影確認";
	private string msgPose = "ポース";
	private string msgPartner = "キャラクター";
	private string msgBackground = "背景";
	private string msgLockItem1 = "この";
	private string msgLockItem2 = "はロックされています";
	private string msgLockLv1 = "ユーザーレベル";
	private string msgLockLv2 = "になると開放されます";
	private string msgRemoveAndShoot = "購入せずに撮影";
	private string msgStop = "やめる";
	private string msgBuyAnsShoot = "購入して撮影";
	private string msgSelectNotBuy = "未購入の商品が選択されています";
	private string msgAskBuyItem = "購入しますか？";

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Caches the player's avatar controller, allocates an empty choice array, hooks the
	/// camera-roll log and save-result callbacks, clears the flash flag and has the data manager
	/// reset its contact data.
	/// </summary>
	public void Initialize() {
		currentPlayerController = KwGameManager.GetInstance().PlayerAvatarObject.GetComponent<PlayerAvatarController>();

		photoBoothDataSet = new PhotoBoothData[photoBoothDataLength];

		cameraRollAccessObject.SetCameraRollAddLogCallback(CameraRollAddLog);
		cameraRollAccessObject.SetCameraRollSavePhotoCallback(CameraRollSavePhoto);

		fading = false;

		PhotoBoothDataManager.Instance.ResetContactData();
	}

	private void CameraRollAddLog(string newLog){
		gtLogger.Log(newLog);
	}

	/// <summary>
	/// Result callback of the camera-roll save. A null or empty errorDescription counts as success,
	/// and closing the success dialog opens the SNS UI. Any other text is shown together with
	/// everSaved in an error dialog. Nothing is shown when no HUD instance exists.
	/// </summary>
	private void CameraRollSavePhoto(bool everSaved, string errorDescription){

		gtLogger.Log(" CameraRollSavePhoto everSaved:" + everSaved.ToString() + "\nerror : " + errorDescription);
		
		if (HudController.GetInstance () != null)
		{
			if (string.IsNullOrEmpty (errorDescription))
			{
				HudController.GetInstance ().ShowModalDialog ("確認", "撮影が完了しました", (dt) => {
					
					gtSingleton<SnsUIManager>.Instance.Show (null); },
					null, "はい");
			
			} else {

				HudController.GetInstance ().ShowModalDialog ("確認", "保存エラーがあり:" + everSaved.ToString()+"\nerror : " + errorDescription, null, null, "はい");
			}
		}
	}

	/// <summary>
	/// Marks server data as stale, so the next background or pose list fetches again. Resets the
	/// choices to the first background, the first pose and no partner, then selects the background
	/// list. SetCategory returns early when nowCategory is already "background", so in that case
	/// the list is not rebuilt here.
	/// </summary>
	public void InitUI() {
		this.updateServerData = false;
		SetDefaultPhotoBoothData ();
		SetCategory ("background");
		SetBGLock (false);
		ToggleTab (defaultTab);
		messageText.gameObject.SetActive (false);
	}

	/// <summary>
	/// Unlike InitUI, this also moves the player avatar back to the single-avatar anchor and shows
	/// both booth views.
	/// </summary>
	public void ResetUI() {
		this.InitUI ();
		SetDefaultAvatarPos ();
		photoBG.SetActive (true);
		photoCustomizeUI.SetActive (true);

	}

	/// <summary>
	/// Each call fills only its own slot, so their order does not matter; the partner default is
	/// null, meaning no partner.
	/// </summary>
	public void SetDefaultPhotoBoothData() {
		SetDefaultBGData ();
		SetDefaultPoseData ();
		SetDefaultPartnerData ();
	}

	public void SetDefaultBGData() {
		BgData = GetDefaultBGData ();
	}

	// カテゴリ別の初期化データを取得
	public PhotoBoothData GetDefaultData(string category) {
		// Only background and pose have defaults. Partner categories and unknown names give null,
		// which the level-lock revert in ClickSetBGPoseButton then stores as the choice.
		if (category == "background") {
			return GetDefaultBGData ();
		} else if (category == "pose") {
			return GetDefaultPoseData ();
		}
		return null;
	}

	// 背景Defaultデータを取得
	public PhotoBoothData GetDefaultBGData() {
		// Index 0 of the background list is the default; unlike the pose default, there is no
		// empty-list check here.
		return PhotoBoothDataManager.Instance.GetDataList ("background") [0];
	}

	// ポースDefaultデータをセット
	public void SetDefaultPoseData() {
		PoseData = GetDefaultPoseData ();
	}

	// パートナーDefaultデータをセット
	public void SetDefaultPartnerData() {
		PartnerData = null;
	}

	// ポースDefaultデータを取得
	public PhotoBoothData GetDefaultPoseData() {
		if (PhotoBoothDataManager.Instance.GetDataList ("pose").Count > 0) {
			return PhotoBoothDataManager.Instance.GetDataList ("pose") [0];
		}
		return null;
	}

	// 現在設定中の撮影データを取得
	private PhotoBoothData GetPhotoBoothData(string category) {
		// Maps a category to its slot. Character and friend share the Partner slot, so choosing a
		// friend replaces a chosen NPC and the other way round.
		switch (category) {
		case "background":
			return photoBoothDataSet[PhotoBoothDataIndex.BG];
		case "character":
		case "friend":
			return photoBoothDataSet[PhotoBoothDataIndex.Partner];
		case "pose":
			return photoBoothDataSet[PhotoBoothDataIndex.Pose];
		default: 
			return null;
		}
	}

	/// <summary>
	/// 撮影したデータを保存
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="data">Data.</param>
	private void SetPhotoBoothData(string category, PhotoBoothData data) {
		// Unknown categories are ignored without error.
		switch (category) {
		case "background":
			photoBoothDataSet [PhotoBoothDataIndex.BG] = data;
			break;
		case "character":
		case "friend":
			photoBoothDataSet [PhotoBoothDataIndex.Partner] = data;
			break;
		case "pose":
			photoBoothDataSet [PhotoBoothDataIndex.Pose] = data;
			break;
		}
	}

	private Transform GetSingleAvatarPos() {
		return singleAvatarPos;
	}

	private Transform GetCoupleLeftAvatarPos() {
		return coupleLeftAvatarPos;
	}

	private Transform GetCoupleRightAvatarPos() {
		return coupleRightAvatarPos;
	}

	/// <summary>
	/// Reparents the player avatar under the single anchor, keeping its local values, then resets
	/// scale, world position and anchored position so it sits exactly on the anchor.
	/// </summary>
	private void SetDefaultAvatarPos()
	{
		// 1人用の位置
		currentPlayerController.transform.SetParent(singleAvatarPos, false);
		currentPlayerController.transform.localScale = Vector3.one;
		currentPlayerController.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		currentPlayerController.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
	}

	private FlashScene GetPlayerAvatarScene()
	{
		return currentPlayerController.GetComponent<FlashScene>();
	}

	/// <summary>
	/// Same placement as SetDefaultAvatarPos, but the player goes under the left anchor and, when a
	/// partner object exists, the partner goes under the right anchor.
	/// </summary>
	private void SetCoupleAvatarPos() // ペア用の左側に戻す
	{
		// 左側の表示位置にして
		currentPlayerController.transform.SetParent(coupleLeftAvatarPos, false);
		currentPlayerController.transform.localScale = Vector3.one;
		currentPlayerController.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		currentPlayerController.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
		
		if (partnerObj != null)
		{
			partnerObj.transform.SetParent(coupleRightAvatarPos, false);
			partnerObj.transform.localScale = Vector3.one;
			partnerObj.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
			partnerObj.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// Focuses the tab equal to obj and unfocuses every other one; an object not in tabs leaves all
	/// of them unfocused.
	/// </summary>
	public void ToggleTab(GameObject obj){
		foreach (GameObject tab in tabs) {
			if (tab == obj) {
				SetTabFcousSetting (true, tab);
			} else {
				SetTabFcousSetting (false, tab);
			}
		}
	}

	/// <summary>
	/// 分類Tabがクリックされた場合
	/// </summary>
	/// <param name="category">Category.</param>
	public void OnClickTab(String category) {
		// Clicking the tab that is already shown does nothing, not even play the click sound.
		if (nowCategory == category) {
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");	
		SetCategory (category);
	}

	/// <summary>
	/// 分類をセットする
	/// </summary>
	/// <param name="category">Category.</param>
	public void SetCategory(String category) {
		// Scrolls the content list back to the top before rebuilding it; tab colors are not
		// changed here, only by ToggleTab.
		if (nowCategory == category) {
			return;
		}
		nowCategory = category;
		contentListController.gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (0, 0, 0);
		PhotoBoothGenerateContentItem ();
	}

	/// <summary>
	/// Expects the tab's first child to carry an Image, the icon; GetChild(0) throws for a tab with
	/// no children.
	/// </summary>
	private void SetTabFcousSetting(bool isFocus, GameObject tab){
		
		if (tab == null) {
			return;
		}
		
		if (isFocus) {
			tab.GetComponent<Image> ().color = tabGreenColor;
			tab.gameObject.transform.GetChild(0).GetComponent<Image> ().color = tabNotFocusColor;
		} else {
			tab.GetComponent<Image> ().color = tabNotFocusColor;
			tab.gameObject.transform.GetChild(0).GetComponent<Image> ().color = tabGrayColor;
		}
	}

	/// <summary>
	/// 分類に対応したコンテンツを生成
	/// </summary>
	public void PhotoBoothGenerateContentItem() {
		// 先に空白を表示し、サーバーのデータを取得
		contentListController.InitalizeContent(nowCategory);

		// Background and pose ownership comes from the server once per InitUI. The local owned
		// list is cleared before the request, and buttons are built only in the success callback.
		// A failed request leaves the list empty and updateServerData false, so the next visit to
		// either tab asks again.
		if (nowCategory == "background" || nowCategory == "pose") {
			messageText.gameObject.SetActive (false);
			if (!updateServerData) {
				// サーバーからデータ取得してローカルのデータへ更新
				PlayerPhotoBoothDataManager.Instance.ClearData ();
				HudController.GetInstance().LoadingObj.gameObject.SetActive (true);
				KwSystemManager.Instance.GetPhotoBoothData (
					(List<KwMyPhotoBoothData> photoBoothItems) => {
						HudController.GetInstance().LoadingObj.gameObject.SetActive (false);
						updateServerData = true;
						foreach (KwMyPhotoBoothData serverData in photoBoothItems) {
							PlayerPhotoBoothDataManager.Instance.AddItem (serverData);
						}
						InitBGPoseAllButton ();
					},
					(KwServerResponse response) => {
						HudController.GetInstance().LoadingObj.gameObject.SetActive (false);
						HudController.GetInstance ().ShowErrorMsgDialog (response);
					},
					(System.Exception exception) => {
						HudController.GetInstance().LoadingObj.gameObject.SetActive (false);
						HudController.GetInstance ().ShowExceptionMsgDialog (exception);
				});
			} else {
				InitBGPoseAllButton ();
			}
		} else if (nowCategory == "character" ||
			nowCategory == "friend") {
			// Partner lists are fetched once per contact type, NPC contacts for "character" and
			// users the player follows for "friend". Later visits rebuild the buttons from the
			// cached list.
			if (!PhotoBoothDataManager.Instance.CheckEverInitContactList(nowCategory)) {
				//パートナーデータ取得
				HudController.GetInstance().LoadingObj.SetActive (true);
				if (nowCategory == "character") {
					KwSystemManager.Instance.GetNPCContact (KwGameManager.Instance.PlayerInfo.UId,
						(List<KwPlayerRelationDataModel> contacts) => {
							HudController.GetInstance().LoadingObj.SetActive (false);
							PhotoBoothDataManager.Instance.InitContactsList (contacts, nowCategory);
							InitPartnerAllButton ();
							UpdatePartnerView ();
						}, 
						(KwServerResponse err) => {
							HudController.GetInstance ().LoadingObj.SetActive (false);
							HudController.GetInstance ().ShowErrorMsgDialog (err);
						},
						(System.Exception e) => {
							HudController.GetInstance().LoadingObj.SetActive (false);
							HudController.GetInstance ().ShowExceptionMsgDialog (e);
						});
				} else {
					KwSystemManager.Instance.GetFollowingOfUserId (KwGameManager.Instance.PlayerInfo.UId, 
						(List<KwPlayerRelationDataModel> contacts) => {
							HudController.GetInstance().LoadingObj.SetActive (false);
							PhotoBoothDataManager.Instance.InitContactsList (contacts, nowCategory);
							InitPartnerAllButton ();
							UpdatePartnerView ();
						},
						(KwServerResponse err) => {
							HudController.GetInstance ().LoadingObj.SetActive (false);
							HudController.GetInstance ().ShowErrorMsgDialog (err);
						},
						(System.Exception e) => {
							HudController.GetInstance().LoadingObj.SetActive (false);
							HudController.GetInstance ().ShowExceptionMsgDialog (e);
						});
				}
			}	else {
				InitPartnerAllButton ();
				UpdatePartnerView ();
			}
		}
	}

	/// <summary>
	/// Builds one button per entry of the current category, in list order, under the content list.
	/// The click is replayed on the button whose DataID matches the stored choice. Because
	/// lastClickButton is cleared first, that replay takes the first-click path of
	/// ClickSetBGPoseButton and only checks the button. A replayed background click also reloads
	/// the large background and its lock tint.
	/// </summary>
	private void InitBGPoseAllButton() {
		lastClickButton = null;

		// コールバックを作成
		PhotoBoothListButtonController.PhotoBoothItemClickCallBack callback = GetButtonOnClickCallback ();

		// 保存中のデータを取得
		PhotoBoothData curData = GetPhotoBoothData(nowCategory);

		//撮影データを取得
		PhotoBoothDataList photoBoothDataList = PhotoBoothDataManager.Instance.GetDataList(nowCategory);
		if (photoBoothDataList == null) {
			return;
		}
		for (int i = 0; i < photoBoothDataList.Count; i++) {
			PhotoBoothData data = photoBoothDataList[i];

			//ボタンインスタンスを生成
			PhotoBoothListButtonController button = GameObject.Instantiate(listButtonController);
			button.name = data.FileName; //ボタン名にファイル名を設定
			button.transform.SetParent (contentListController.transform);
			button.transform.localScale = Vector3.one;

			// ボタンを初期化
			button.Initialize (data);
			if (nowCategory == "background") {
				button.ClearImage ();
				// Thumbnails are loaded by 1-based list position, not by FileName: for the third
				// entry (i = 2) the name asked for is "3", with the .jpg extension argument. The
				// texture then replaces the cleared image.
				gtFileManager.LoadExternalTexture ("PhotoBooth", (i + 1).ToString (), (texture) => {
					button.SetImage (texture);
				}, null, ".jpg");
			}
			button.SetCallBack (callback);

			// Replaying the click is how the stored choice becomes lastClickButton; if no entry
			// matches, lastClickButton stays null.
			if (curData != null && curData.DataID == data.DataID) {
				// ClickButton
				callback (button, data);
			}
		}
	}

	/// <summary>
	/// Builds partner buttons. The relation list and the data list are read in step by index, so
	/// both must have the same order and length; a shorter data list throws. lastClickButton is
	/// cleared first, as in InitBGPoseAllButton, so the replay of the stored partner selects it.
	/// </summary>
	private void InitPartnerAllButton() {
		lastClickButton = null;
		UpdateMessage ();
		//パートナーデータを取得
		PhotoBoothDataList photoBoothDataList = PhotoBoothDataManager.Instance.GetDataList(nowCategory);
	
		if (photoBoothDataList == null) {
			return;
		}

		// 保存中のデータを取得
		PhotoBoothData curData = GetPhotoBoothData(nowCategory);

		// コールバックを作成
		PhotoBoothListButtonController.PhotoBoothItemClickCallBack callback = GetButtonOnClickCallback ();

		//データを表示
		List<KwPlayerRelationDataModel> playerDataModelList = PhotoBoothDataManager.Instance.GetKwPlayerRelationDataModelList (nowCategory);
		int i = 0;
		foreach (KwPlayerRelationDataModel relation in playerDataModelList) {
			PhotoBoothData data = photoBoothDataList [i];

			//ボタンインスタンスを生成
			PhotoBoothListButtonController button = GameObject.Instantiate (listButtonController);
			button.name = relation.UId.ToString(); //ボタン名にユーザーIDを設定
			button.transform.SetParent (contentListController.transform);
			button.transform.localScale = Vector3.one;

			// ボタンを初期化
			button.Initialize (data);
			if (nowCategory == "friend") {
				button.ClearImage ();
				// Friend thumbnails come from a coroutine keyed by user id and the last-thumbnail
				// value, and NPC thumbnails come from a callback keyed by NPC id; both start from
				// a cleared image.
				InitFriendButtonSprite (button, relation.UId, relation.ThumbLast);
			} else if (nowCategory == "character") {
				button.ClearImage ();
				PlayerThumbnailManager.Instance.GetNPCThumbnail (relation.UId, (playerThumbnail) => {
					button.SetImage (playerThumbnail);
				});
			}
			button.SetCallBack (callback);

			if (curData != null && curData.DataID == data.DataID) {
				// ClickButton
				callback (button, data);
			}
			i++;
		}
	}

	/// <summary>
	/// Picks the click handler for the shown category; any other category yields null.
	/// </summary>
	private PhotoBoothListButtonController.PhotoBoothItemClickCallBack GetButtonOnClickCallback() {
		PhotoBoothListButtonController.PhotoBoothItemClickCallBack callback = null;

		switch (nowCategory) {
		case "background":
			callback = OnClickBackgroundItem;
			break;
		case "pose":
			callback = OnClickPoseItem;
			break;
		case "character":
			callback = OnClickNpcItem;
			break;
		case "friend":
			callback = OnClickFriendItem;
			break;
		}

		return callback;
	}

	/// <summary>
	/// Shows a hint when the partner list for the shown tab is empty and hides it otherwise; a
	/// missing list leaves the message as it was. Background and pose return at once, and
	/// PhotoBoothGenerateContentItem hides the message for them.
	/// </summary>
	private void UpdateMessage() {
		if (nowCategory != "character" && nowCategory != "friend") {
			return;
		}
		List<KwPlayerRelationDataModel> playerDataModelList = PhotoBoothDataManager.Instance.GetKwPlayerRelationDataModelList (nowCategory);
		if (playerDataModelList == null) {
			return;
		}
		if (playerDataModelList.Count == 0) {
			messageText.gameObject.SetActive (true);
			if (nowCategory == "character") {
				messageText.text = "男性キャラクターと仲良くなれば一緒に写真が撮れます";
			} else if (nowCategory == "friend") {
				messageText.text = "相互状態のフレンドを作れば一緒に写真が撮れます";
			}
		} else {
			messageText.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// A null sprite from the thumbnail lookup leaves the button blank.
	/// </summary>
	private void InitFriendButtonSprite(PhotoBoothListButtonController button, int uid, uint thumbLast) {
		button.ClearImage ();

		StartCoroutine(PlayerThumbnailManager.Instance.GetThumbnail (
			uid.ToString (),
			thumbLast,
			sprite => {
				if(sprite != null){
					button.SetImage (sprite);
				}
			}));
	}

	/// <summary>
	/// True only for the categories that have a default entry, background and pose.
	/// </summary>
	private bool CheckNeedSetDefaultData() {
		if (nowCategory == "background" || nowCategory == "pose") {
			return true;
		}
		return false;
	}

	// 暫定的に、サムネイルパスを返す
	public string GetThumbNailPath()
	{
		// Returns a fixed thumbnail path stem for each category and an empty string for unknown
		// ones.
		switch( nowCategory )
		{
		case "background":
			return "Thumbs/PhotoBooth/Background/background_thumbnail_";
		case "pose":
			return "Thumbs/PhotoBooth/Pose/pose_thumbnail_";
		case "character":
			return "NPC/";
		case "friend":
			return "NPC/npc_thumbnail_";
		default:
			return string.Empty;
		}
	}



	/// <summary>
	/// 背景ボタンをクリックした場合、呼ばれるメソッド
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="photoBoothdata">Photo booth data.</param>
	private void OnClickBackgroundItem(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata) {
		// Unlike pose clicks, this plays no sound itself; ClickSetBGPoseButton plays one except on
		// a first click. BgData is passed as it was before the click, and the view is then
		// reloaded from BgData, which may now be the default.
		if (fading) {
			return;
		}
		ClickSetBGPoseButton(button, photoBoothdata, BgData);
		UpdateViewByCategory ("background");
	}

	/// <summary>
	/// Loads "photobooth_" plus the chosen FileName as a .jpg from the PhotoBooth folder and wraps
	/// it in a sprite with a centered pivot that covers the whole texture.
	/// </summary>
	private void LoadBG()
	{
		gtFileManager.LoadExternalTexture("PhotoBooth", "photobooth_" + BgData.FileName, (texture) => {
			bgImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f);
		},null,".jpg");
	}

	/// <summary>
	/// A locked background is dimmed to 0.6 alpha and shows the lock overlay; unlocking restores
	/// full alpha. RGB is kept in both cases.
	/// </summary>
	private void SetBGLock(bool isLock)
	{
		Color orignColor = bgImage.color;
		if (isLock) {
			bgImage.color = new Color (
				orignColor.r,
				orignColor.g,
				orignColor.b,
				0.6f);
			bgLock.SetActive (true);
		} else {
			bgImage.color = new Color (
				orignColor.r,
				orignColor.g,
				orignColor.b,
				1f);
			bgLock.SetActive (false);
		}
	}

	/// <summary>
	/// ポースをクリックした場合、呼ばれるメソッド
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="photoBoothdata">Photo booth data.</param>
	private void OnClickPoseItem(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata) {
		// PoseData is passed as it was before this click; ClickSetBGPoseButton compares against
		// it.
		if (fading) {
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		ClickSetBGPoseButton(button, photoBoothdata, PoseData);
		UpdateViewByCategory ("pose");
	}

	/// <summary>
	/// 背景画面ボタンクリック内容
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="photoBoothdata">Photo booth data.</param>
	public void ClickSetBGPoseButton(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata, PhotoBoothData saveData) {
		// Handles a click in the background or pose list; saveData is the choice before the click.
		// A first click after a rebuild, with lastClickButton null, just checks and stores. A
		// different button moves the check and stores the new item, so a locked item can still be
		// chosen here. A second tap on the chosen item changes nothing if it is usable. If it is
		// level-locked, the choice reverts to the default. If it can be bought, a single-item buy
		// dialog opens.
		if (lastClickButton == null) {
			// 最初の場合
		} else {
			if (saveData.DataID == photoBoothdata.DataID) {
				// 今回選択したボタンをクリックした場合

				// 遊べるかどうか
				if (!PlayerPhotoBoothDataManager.Instance.CheckCanUse(photoBoothdata)) {
					// 権限がなければ、遊べないパターン
					if (photoBoothdata.CheckUseableByLevel() && 
						!PlayerPhotoBoothDataManager.Instance.CheckLvEnough(photoBoothdata)) {
						// レベルが足りません
						lastClickButton.UpdateChecked (false); // 前回のボタン！
						// The revert assumes the default entry is the first child of the content
						// list, as InitBGPoseAllButton builds buttons in list order and the
						// default is index 0.
						PhotoBoothData defaultData = GetDefaultData (photoBoothdata.Category);
						SetPhotoBoothData (photoBoothdata.Category, defaultData); 
						PhotoBoothListButtonController firstButton = GetNowCategoryFirstButton ();
						lastClickButton = firstButton; // 前回のボタン。
						lastClickButton.UpdateChecked (true);
						KwAudioManager.GetInstance().PlayAudioByName("button_negative");	
						return;
					} else if (PlayerPhotoBoothDataManager.Instance.CheckCanToBuy (photoBoothdata)) {
						// 購入できます
						lastClickButton = button;
						ShowBuyOneMessage (photoBoothdata);
						KwAudioManager.GetInstance().PlayAudioByName("button_negative");	
					} 
				} else {
					KwAudioManager.GetInstance().PlayAudioByName("button_positive");	
				}
				// Reached on every second tap except the level-lock case, including a locked item
				// that is neither level-limited nor buyable, which simply stays chosen.
				lastClickButton = button;
				return;
			} else {
				KwAudioManager.GetInstance().PlayAudioByName("button_positive");	
				lastClickButton.UpdateChecked (false); // 前回のボタンをfalseにして
			}
		}
		//今回選択したボタンは、オンにして保存
		lastClickButton = button; // 前回のボタン。
		lastClickButton.UpdateChecked (true);
		SetPhotoBoothData (photoBoothdata.Category, photoBoothdata); // 背景を保存

	}

	/// <summary>
	/// Reads child 0 of the content list; GetChild throws if the list has no children.
	/// </summary>
	private PhotoBoothListButtonController GetNowCategoryFirstButton() {
		return contentListController.transform.GetChild (0).GetComponent<PhotoBoothListButtonController> ();
	}

	/// <summary>
	/// Npcをクリックした場合
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="photoBoothdata">Photo booth data.</param>
	private void OnClickNpcItem(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata) {
		// Both partner types share ClickSetPartnerButton, and the category travels in the data.
		ClickSetPartnerButton (button, photoBoothdata);
	}

	/// <summary>
	/// Friendをクリックした場合
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="photoBoothdata">Photo booth data.</param>
	private void OnClickFriendItem(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata) {
		ClickSetPartnerButton (button, photoBoothdata);
	}

	private void OnClickShootButton() {
	}
		
	/// <summary>
	/// 分類による表示を更新
	/// </summary>
	/// <param name="category">Category.</param>
	private void UpdateViewByCategory(string category) {
		// Only background and character change the view. Background reloads the image and sets the
		// lock tint from ownership, and character refreshes the partner avatar. Pose and friend do
		// nothing here.
		if (category == "background") {
			LoadBG ();

			if (PlayerPhotoBoothDataManager.Instance.CheckCanUse (BgData)) {
				SetBGLock (false);
			} else {
				SetBGLock (true);
			}
		} else  if (category == "pose") {
		} else if (category == "character") {
			UpdatePartnerView ();
		}
	}

	// カテゴリを変更し、コンテンツリストが変わっても、アイコン表示を切り替えないように
	private void SetDefalutLastClickButton() {
		// After the choices are reset, moves the check mark to match. If the shown category has a
		// default, the first button is checked (default at index 0). For partner tabs the choice
		// is now null, so the check is cleared.
		PhotoBoothData curData = GetPhotoBoothData(nowCategory);

		if (curData == null) {
			if (lastClickButton != null) {
				lastClickButton.UpdateChecked (false);
			}
			lastClickButton = null;
		} else {
			if (lastClickButton != null) {
				lastClickButton.UpdateChecked (false);
			}

			lastClickButton = GetNowCategoryFirstButton ();
			lastClickButton.UpdateChecked (true);
		}
	}

	/// <summary>
	/// Called after a purchase so the checked button can refresh its look.
	/// </summary>
	private void UpdateLastClickButton() {
		if (lastClickButton != null) {
			lastClickButton.UpdateButton ();
		}
	}

	/// <summary>
	/// Sums the prices of chosen items that can still be bought and are priced in amountType. With
	/// isBuyOne set, only the slot whose category equals nowCategory counts. Example: with a
	/// 100-coin background and a 50-diamond pose, "cash" gives 100 and "diamond" gives 50, or 100
	/// and 0 with isBuyOne on the background tab.
	/// </summary>
	private int GetBuyNeedMoney(string amountType) {
		int result = 0;
		for (int i = 0; i < photoBoothDataLength; i++){
			PhotoBoothData data = photoBoothDataSet [i];
			if (data == null) {
				continue;
			}
			if (isBuyOne) {
				if (nowCategory != data.Category) {
					continue;
				}
			}
			if (PlayerPhotoBoothDataManager.Instance.CheckCanToBuy (data) &&
				data.AmountType == amountType) {
				result += data.Price;
			}
		}
		return result;
	}


	/// <summary>
	/// Shoot handler with a 2-second debounce. It clears isBuyOne, so a later buy charges and
	/// grants every choice, not just the shown category. For each unowned choice, a level lock
	/// stops with a dialog naming the category and unlock level, and a buyable item adds its price
	/// to the coin or diamond total. Any nonzero total opens a three-way dialog: buy and shoot,
	/// stop, or shoot without the items. With nothing to pay, it shoots at once.
	/// </summary>
	public void OnClickStootButton() {
		if (gtHelpers.SecondsSince1970 (false) - lastClickButtonTime < 2) {
			return;
		}
		lastClickButtonTime = gtHelpers.SecondsSince1970 (false);
		// 今回選択した物を全部足したお金
		isBuyOne = false;

		PhotoBoothData data;
		int moneyNumber = 0;
		int diamondNumber = 0;
		for (int i = 0; i < photoBoothDataLength; i++){
			data = photoBoothDataSet [i];
			if (data == null) {
				continue;
			}
			if (PlayerPhotoBoothDataManager.Instance.CheckIsOwn (data.DataID) == false) {
				if (data.CheckUseableByLevel () && !PlayerPhotoBoothDataManager.Instance.CheckLvEnough(data)) {
					KwAudioManager.GetInstance().PlayAudioByName("button_negative");	
					HudController.GetInstance ().ShowModalDialog (msgTitle,
						msgLockItem1 + GetItemName(data.Category) +
						msgLockItem2  + "\n" +
						msgLockLv1 + data.UnlockLevel.ToString () +
						msgLockLv2,
						null, null, "はい");
					return;
				} else if (data.CheckUseableByBuy ()) {
					if (data.AmountType == "cash") {
						moneyNumber += data.Price;
					} else if (data.AmountType == "diamond") {
						diamondNumber += data.Price;
					}
				}
			}
		}
		if (moneyNumber > 0 || diamondNumber > 0) {
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			HudController.GetInstance ().ShowMoneyThreeSelectModalDialog (moneyNumber, diamondNumber,
				msgTitle,
				msgSelectNotBuy,
				ModalDialogButtonType.OKCancelOther,
				OnClickBuyItem,
				null,
				null,
				OnClickRemoveItemShoot,
				msgBuyAnsShoot,
				msgStop,
				msgRemoveAndShoot);
		} else {
			KwAudioManager.GetInstance().PlayAudioByName("photo_shoot");
			TakePhotoProcess ();

		}
	}

	/// <summary>
	/// Starts with the flash. The capture and save happen in FlashFadeOutComplete, after the 0.3 s
	/// fade-in and the 0.1 s fade-out.
	/// </summary>
	public void TakePhotoProcess() {
		FlashFadeIn (0.3f);
	}

	/// <summary>
	/// Runs after the photo file is written. Undetermined access opens the request dialog, whose OK
	/// saves the photo. Denied or restricted access shows a help dialog and does not save. Any
	/// other status saves at once.
	/// </summary>
	public void CheckCameraAccess(){
		
		string status = cameraRollAccessObject.GetAccessStatus ();
		
		gtLogger.Log("CheckCameraAccess:"+ status);

		if (status == CameraRollAuthorizationStatus.ALAuthorizationStatusNotDetermined) {
			
			OpenPhoneRequestAccessDialog ();
			
		} else if (status == CameraRollAuthorizationStatus.ALAuthorizationStatusDenied) {
			
			HudController.GetInstance ().ShowModalDialog ("確認", "カメラロールへのアクセス権限がありません。 \n設定からMIRAMIRAを選択し、アクセスを許可してください", null, null, "はい");
				
		} else if (status == CameraRollAuthorizationStatus.ALAuthorizationStatusRestricted) {
			
			HudController.GetInstance ().ShowModalDialog ("確認", "機能制限があります。\n設定から一般で、アクセスを許可してください", null, null, "はい");
			return;
		} else {
			
			DoSavePhotoInAlbum ();
		}

	}

	/// <summary>
	/// Creates the dialog under the popup HUD only when none is open. Its close callback destroys
	/// it and clears the field, so a later call can create it again.
	/// </summary>
	public void OpenPhoneRequestAccessDialog(){
		
		if (phoneRequestAccessDialog == null) {
			GameObject phoneRequestAccessDialogInstance =  HudController.GetInstance()
				.CreateObject (phoneRequestAccessDialogPrefab, PopupHudBase.Instance.gameObject, Vector3.zero);
			phoneRequestAccessDialogInstance.name = "PhoneRequestAccessDialog";
			phoneRequestAccessDialogInstance.gameObject.SetActive (true);
			phoneRequestAccessDialog = phoneRequestAccessDialogInstance.GetComponent<PhoneRequestAccessDialogController> ();
		
			
			phoneRequestAccessDialog.SetClickOKCallback (OnClickRequestAccessOK);
			phoneRequestAccessDialog.SetClickCancelCallback (OnClickRequestAccessCancel);
		
			phoneRequestAccessDialog.Initialize (() => {
				GameObject.Destroy (phoneRequestAccessDialog.gameObject);
				phoneRequestAccessDialog = null;
			});
		}
	}

	/// <summary>
	/// Saves the file path reported by the background controller; the result comes back through
	/// CameraRollSavePhoto.
	/// </summary>
	public void DoSavePhotoInAlbum(){
		cameraRollAccessObject.SavePhotoInAlbum(photoBGController.GetFilePath ());
	}

	public void OnClickRequestAccessOK(){
		DoSavePhotoInAlbum ();
	}

	public void OnClickRequestAccessCancel(){

	}

	public void DidImageWriteToAlbum(string errorDescription){

	}

	// ******** MSG ************
	public void ShowBuyOneMessage(PhotoBoothData data) {
		// Sets isBuyOne, so the dialog's OK (OnClickBuyItem) charges and grants only the item in
		// the shown category and does not shoot. The price goes to coins or diamonds by
		// AmountType; any other type shows zero for both.
		isBuyOne = true;
		// 一つだけ購入するためのメッセージを出す
		int moneyNumber = 0;
		int diamondNumber = 0;
		if (data.AmountType == "cash") {
			moneyNumber = data.Price;
		} else if (data.AmountType == "diamond") {
			diamondNumber = data.Price;
		}
		HudController.GetInstance ().ShowMoneyThreeSelectModalDialog (
			moneyNumber, diamondNumber,
			msgTitle,
			msgAskBuyItem,
			ModalDialogButtonType.OKCancel,
			OnClickBuyItem, null, null, null,
			"はい", "いいえ", "いいえ");
	}
		
	/// <summary>
	/// お金足りるかどうかチェックして、お金の種類によって、お金足りない時引き続く処理
	/// </summary>
	public void OnClickBuyItem(object data) {
		// Recomputes both totals and deducts them locally only when coins and diamonds both
		// suffice. It then marks the items owned through AddItemCount and refreshes the view. A
		// single buy stays on screen, while buying everything goes on to shoot. Coins are checked
		// before diamonds, so a player short of both sees only the coin-exchange dialog, whose OK
		// calls this method again.
		int moneyNumber = 0;
		int diamondNumber = 0;
		moneyNumber = GetBuyNeedMoney ("cash");
		diamondNumber = GetBuyNeedMoney ("diamond");
		if (KwGameManager.Instance.PlayerInfo.Coin >= moneyNumber && 
			KwGameManager.Instance.PlayerInfo.Diamond >= diamondNumber) {
			// 買う

			if (moneyNumber > 0) {
				KwGameManager.Instance.PlayerInfo.Coin -= moneyNumber;
			}
			if (diamondNumber > 0) {
				KwGameManager.Instance.PlayerInfo.Diamond -= diamondNumber;
			}

			// お金足りるとき、データ購入
			PhotoBoothData buyData;

			if (isBuyOne) {
				// 一つだけ購入
				buyData = GetPhotoBoothData (nowCategory);
				PlayerPhotoBoothDataManager.Instance.AddItemCount (buyData.DataID);
				UpdateViewByCategory (buyData.Category);
				UpdateLastClickButton ();
			} else {
				// すべて購入
				for (int i = 0; i < photoBoothDataLength; i++) {
					buyData = photoBoothDataSet [i];
					if (buyData == null) {
						continue;
					}
					if (PlayerPhotoBoothDataManager.Instance.CheckIsOwn (buyData.DataID)) {
						continue;
					}
					// Items above the player's level are not granted, as GetBuyNeedMoney does not
					// charge for them.
					if (buyData.UnlockLevel > KwGameManager.Instance.PlayerInfo.Level) {
						continue;
					}
					PlayerPhotoBoothDataManager.Instance.AddItemCount (buyData.DataID);
					UpdateViewByCategory (buyData.Category);
					if (buyData.Category == nowCategory) {
						UpdateLastClickButton();
					}
				}
				TakePhotoProcess ();
			}
		} else {
			// お金足りないときMSG
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");	
			if (KwGameManager.Instance.PlayerInfo.Coin < moneyNumber) {
				// Example: 80 coins against a 100-coin total gives needMoreCoin 20, and the shop
				// converts that to its diamond price; the current diamond total is passed as well.
				needMoreCoin = moneyNumber - KwGameManager.Instance.PlayerInfo.Coin;
				needExchangeDiamond = ShopManager.GetInstance().CoinCalculateExchangeDiamond(needMoreCoin);
				HudController.GetInstance().ShowCoinExchangeModalDialog(needMoreCoin, needExchangeDiamond, GetBuyNeedMoney("diamond"), OnClickBuyItem, null, null, null, "はい", "いいえ");
			} else if (KwGameManager.Instance.PlayerInfo.Diamond < diamondNumber) {
				// たりない
				int diamondLackNumber = diamondNumber - KwGameManager.Instance.PlayerInfo.Diamond;
				ShowDiamondLackMessage (diamondLackNumber);
			}
		}
	}

	/// <summary>
	/// The OK button opens the diamond purchase from the HUD; nothing here retries the buy
	/// afterwards.
	/// </summary>
	public void ShowDiamondLackMessage(int diamondNumber) {
		string newMsgText = "購入にはダイヤが必要です。\nダイヤを購入しますか？";
		HudController.GetInstance().ShowDiamondLackModalDialog(diamondNumber, newMsgText, OnClickBuyDaimond, null, null, "はい", "いいえ");
	}

	/// <summary>
	/// The dialog argument is ignored; the HUD's add-diamond flow is opened with true.
	/// </summary>
	public void OnClickBuyDaimond(object data) {
		HudController.GetInstance ().OnClickAddDiamondButton (true);
	}

	/// <summary>
	/// Shoot without buying: resets all three choices to their defaults, including owned ones that
	/// are not the default. It then refreshes the background and partner views, moves the check
	/// mark and shoots.
	/// </summary>
	public void OnClickRemoveItemShoot(object data) {
		SetDefaultPhotoBoothData ();
		UpdateViewByCategory ("background");
		UpdateViewByCategory ("pose");
		UpdateViewByCategory ("character");
		SetDefalutLastClickButton ();
		TakePhotoProcess ();
	}

	public void OnClickToBuyItem(object data) {
		
	}

	/// <summary>
	/// Captures directly, with no flash and no camera-roll save.
	/// </summary>
	public void OnClickToShoot(object data) {
		photoBGController.ToTakePictute ();
	}

	/// <summary>
	/// Category label used in the lock dialog; both partner tabs share one label.
	/// </summary>
	public string GetItemName(string photoBoothCategory) {
		switch (photoBoothCategory) {
		case "background":
			return msgBackground;
		case "pose":
			return msgPose;
		case "character":
		case "friend":
			return msgPartner;
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Partner buttons act as toggles. With no previous choice, the clicked one is chosen. Clicking
	/// the chosen partner again deselects it, which means a solo photo. Clicking another partner
	/// moves the check. When the stored partner has no checked button in this list, for example one
	/// picked on the other partner tab, a click simply selects the new one.
	/// </summary>
	public void ClickSetPartnerButton(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata) {
		if (fading) {
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		if (lastClickButton == null || PartnerData == null) {
			// 最初の場合
			// 今回選択したボタンをクリックした場合
			// それ以外
			lastClickButton = button;
			PartnerData = photoBoothdata;
			button.UpdateChecked (true);

		} else {
			if (PartnerData.DataID == photoBoothdata.DataID) {
				// NONEボタンをクリックした場合
				lastClickButton.UpdateChecked (false); // 前回のボタンをfalseにして
				lastClickButton = null; // 前回のボタン、押せない
				PartnerData = null; // NONEボタンをクリックした場合
			} else {
				//今回選択したボタンは、オンにして保存
				lastClickButton.UpdateChecked (false); // 前回のボタンをfalseにして
				lastClickButton = button; // 前回のボタン。
				button.UpdateChecked (true);
				PartnerData = photoBoothdata;
			}
		}

		if (PhotoBoothDataManager.Instance.CheckEverInitContactList (nowCategory)) {
			UpdatePartnerView ();
		}
	}

	/// <summary>
	/// パートナーデータにより、アバターを更新
	/// </summary>
	private void UpdatePartnerView() {
		// With no partner, hides the partner avatar and recenters the player. Otherwise it reads
		// the avatar JSON from NPC master data or the cached friend contact, and friends always
		// count as female. It swaps in a cached NPC or friend avatar object, places both avatars
		// as a pair, and loads the JSON into the partner's scene. Missing NPC or friend data logs
		// and returns, leaving the previous view.
		if (PartnerData == null) {
			SetEmptyPartnerView ();
			// Playerのアバターを中心表示にもどす
			SetDefaultAvatarPos ();
			return;
		}
		// Avatar生成
		// NPCの場合は、個別クラスのメソッドに合わせる
		string avatarJson;
		bool isFemale = false;
		if (PartnerData.Category == "character") {
			KwNPCData data = KwMasterData.GetNPCDataById (PartnerData.DataID);
			if (data == null) {
				gtLogger.Log("NPC avatar data is null, id = " + PartnerData.DataID.ToString());
				return;
			}
			isFemale = data.IsFemale;
			avatarJson = data.AvatarData;
		} else {
			isFemale = true;
			KwPlayerRelationDataModel playerModel = PhotoBoothDataManager.Instance.GetKwPlayerRelationDataModel("friend", PartnerData.DataID);
			if (playerModel == null) {
				gtLogger.Log("Friend contact data is null, id = " + PartnerData.DataID.ToString());
				return;
			}
			avatarJson = playerModel.AvatarJson;
		}
			

		// The old partner is hidden first, so switching from an NPC to a friend, which come from
		// different caches, does not leave two partners visible.
		if (partnerObj != null) {
			partnerObj.SetActive (false);
		}

		if (PartnerData.Category == "character") {
			partnerObj = KwGameManager.Instance.GetNPCCache (isFemale);
		} else {
			partnerObj = KwGameManager.Instance.GetFriendAvatarCache ();
			partnerObj.GetComponent<PlayerAvatarController> ().HideNameLabel ();
		}

		partnerObj.gameObject.SetActive (true);
		partnerObj.transform.localScale = Vector3.one;

		// Avatar位置変更
		SetCoupleAvatarPos (); 

		// The partner is flipped horizontally and given sorting order 0.
		partnerFlashScene = GetPartnerFlashScene();
		// 反転
		partnerFlashScene.flipX = true;
		// Sorting
		partnerFlashScene.SetSortingOrder(0);  

		// 重ねて表示しているアバターは、更新しないので、ここで規定値を設定する
		partnerFlashScene.isPlayer = false; // 名前を表示しない
		partnerFlashScene.isReleaseMap = true;
		
		AvatarService.GetInstance().LoadAvatarData(partnerFlashScene, avatarJson, false);
	}

	private FlashScene GetPartnerFlashScene()
	{
		return partnerObj.GetComponent<pellaNo.Rendering.FlashScene> ();
	}

	private void SetEmptyPartnerView() {
		if (partnerObj != null) {
			partnerObj.gameObject.SetActive (false);
		}
	}

	public void HideMenu () {
		SetEmptyPartnerView ();
	}
		
	/// <summary>
	/// Sets fading, shows the white overlay fully transparent and tweens alpha from 0 to 1 over
	/// tweenDurtation seconds. iTween calls FlashUpdateHandler and FlashFadeInComplete on this
	/// object by name, so those method names must not change.
	/// </summary>
	public void FlashFadeIn(float tweenDurtation = 0.3f) {
		fading = true;
		fadeObj.gameObject.SetActive (true);
		fadeObj.color = new Color (1, 1, 1, 0); // 透明な白
		iTween.ValueTo(fadeObj.gameObject, iTween.Hash("from", 0f, "to", 1.0f, "time",  tweenDurtation, "onupdatetarget", this.gameObject, "onupdate", "FlashUpdateHandler", "oncompletetarget", this.gameObject , "oncomplete", "FlashFadeInComplete"));
	}

	/// <summary>
	/// Only alpha changes; the overlay keeps its white color.
	/// </summary>
	public void FlashUpdateHandler(float alpha)
	{
		Color originColor = fadeObj.color;
		fadeObj.color = new Color (
			originColor.r,
			originColor.g,
			originColor.b,
			alpha
		);
	}

	/// <summary>
	/// Starts the short fade-out right after the fade-in peaks.
	/// </summary>
	public void FlashFadeInComplete() {
		FlashFadeOut (0.1f);
	}

	/// <summary>
	/// Takes the picture, then waits for the file to be written before checking camera-roll access
	/// and saving. The overlay is hidden and fading is cleared at once, without waiting for the
	/// write, so list clicks work again while the save is pending.
	/// </summary>
	public void FlashFadeOutComplete() {
		photoBGController.ToTakePictute ();

		StartCoroutine(photoBGController.WaitUntilFinishedWriting(() => {
			// 保存していいかどうかチェック
			CheckCameraAccess();
		}));

		fadeObj.gameObject.SetActive (false);
		fading = false;
	}

	/// <summary>
	/// The same tween run in reverse, from 1 to 0, ending in FlashFadeOutComplete.
	/// </summary>
	public void FlashFadeOut(float tweenDurtation = 0.1f) {
		iTween.ValueTo(fadeObj.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", tweenDurtation, "onupdatetarget", this.gameObject, "onupdate", "FlashUpdateHandler", "oncompletetarget", this.gameObject, "oncomplete", "FlashFadeOutComplete"));
	}

	/// <summary>
	/// Shows the booth background and the customize panel together; the partner avatar is handled
	/// separately by HideMenu.
	/// </summary>
	public void ShowUI() {
		photoBG.gameObject.SetActive (true);
		photoCustomizeUI.gameObject.SetActive (true);
	}

	public void HideUI() {
		photoBG.gameObject.SetActive (false);
		photoCustomizeUI.gameObject.SetActive (false);
	}

	/// <summary>
	/// Shares the 2-second debounce with the shoot button through lastClickButtonTime, so a close
	/// click right after shooting is ignored. It closes the customization scene, marks customize
	/// mode as left, then shows any pending system notification.
	/// </summary>
	public void OnClickCloseButton() {
		if (gtHelpers.SecondsSince1970 (false) - lastClickButtonTime < 2) {
			return;
		}
		lastClickButtonTime = gtHelpers.SecondsSince1970 (false);
		customizationSceneController.CloseScene ();
		SystemNotificationController.Instance.isInCustomize = false;

		if (SystemNotificationController.Instance != null && SystemNotificationController.Instance.CheckShowNotifi())
		{
			SystemNotificationController.Instance.ShowNotification();
		}
	}
}
