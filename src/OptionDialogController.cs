using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using gtSystem;
using pellaNo;
using UnityEngine.UI;
using System;
using System.IO;
using Sollevik;
using System.Threading;

/// <summary>
/// Options popup. Each sub-screen controller is created on first click and reused while it exists.
/// Its close callback destroys it and clears the field, so the next click builds a new one.
/// </summary>
public class OptionDialogController : PopupBase {

	[SerializeField]
	private NoticeNumberUIControoler newsNumberUI;		//Số lượng tin tức chưa đọc

	[SerializeField]
	private NoticeNumberUIControoler giftBoxNumberUI;	//Số lượng phần thưởng chưa nhận
	
	[SerializeField]
	private Image[] buttonImages;						//Mảng các image background của button

	[SerializeField]
	private GameObject serialButton;					//Button nhập mã Serial để nhận thưởng
	[SerializeField]
	private GameObject refundButton;					//Button nhập mã hoàn tiền Đá quý 
	
	public Text versionText;							//Hiển thị phiên bản game
	public Text uidText;								//Hiển thị mã người chơi

	private GiftBoxDialogController giftBoxDialogController;	//Class CTX get/set
	private NewsDialogController newsDialogController;		//Class CTX get/set
	[SerializeField]
	private GameObject newsDialogPrefab;					//Popup Tin tức

	private HelpDialogController helpDialogController;		//Class CTX get/set
	[SerializeField]
	private GameObject helpDialogPrefab;					//Popup Hướng dẫn

	private CreaditDialogController creaditDialogController;			//Class CTX get/set
	[SerializeField]
	private GameObject creaditDialogPrefab;				//Popup Credit

	private InheritDialogController inheritanceDialogController;	//Class CTX get/set
	[SerializeField]
	private GameObject inheritDialogPrefab;					//Popup Ủy thác nhân vật

	private InputSerialCodeDialogController inputSerialCodeController;	//Class CTX get/set
	[SerializeField]
	private GameObject inputSerialCodePrefab;						//Popup Nhập mã nhận thưởng

	private PushDialogController pushDialogCtrl;				//Class CTX get/set
	[SerializeField]
	private GameObject pushDialogPrefab;						//Popup cho phép/không cho phép send thông báo push qua điện thoại

	private TokushoDialogController tokushoDialogController;	//Class CTX get/set
	[SerializeField]
	private GameObject tokushoDialogPrefab;						//Popup Tokusho

	private DiamondAmountDialogController diamondAmoundDialogController;	//Class CTx get/set
	[SerializeField]
	private GameObject diamondAmountPrefab;							//Popup Số lượng đá quý sở hữu

	[SerializeField]
	private CommonSwichButton audioSwitch;				//Condition sound effect on/off

	[SerializeField]
	private CommonSwichButton pushSwitch;				//Condition push notification on/off

	[SerializeField]
	private CommonSwichButton safeEnergySwitch;			//Condition battery saving mode on/off

	/// <summary>
	/// Holds the columns of the asset-list line being parsed. It is overwritten on every line.
	/// </summary>
	private string[] contents;		
	List<string> pathList = new List<string>();
	private bool assetListFailed;
	/// <summary>
	/// The asset list is split into lines on '\n' and each line into columns on ','.
	/// </summary>
	char[] lineend = new char[] { '\n' };
	char[] split = new char[] { ',' };


	/// <summary>
	/// Sự kiện khi Bật màn hình
	/// </summary>
	private void Awake ()
	{
		//Setup sự kiện button toggle Sound Effect
		audioSwitch.OnToggleEvent = KwConfigManager.GetInstance ().ToggleAudio;
		// Each switch starts from the value stored in KwConfigManager, not from its own serialized
		// state.
		audioSwitch.SetState (KwConfigManager.GetInstance ().AudioSetting);
		
		//Setup sự kiện button toggle Tiết kiệm năng lượng
		safeEnergySwitch.OnToggleEvent = KwConfigManager.GetInstance ().ToggleBatterySafeMode;
		safeEnergySwitch.SetState (KwConfigManager.GetInstance ().BatterySafeMode);
		
		//Setup sự kiện button toggle Push Notification
		pushSwitch.SetButtonCallBack (OnClickPushNotification);
		// The button callback goes to OnClickPushNotification, which opens the push dialog. The
		// switch itself is flipped only in that dialog's callback.
		pushSwitch.OnToggleEvent = KwConfigManager.GetInstance ().TogglePushAlert;
		pushSwitch.SetState (KwConfigManager.GetInstance ().PushAlertSetting);
		
		//Hiển thị phiên bản
		versionText.text = "ver：" + gtApplication.GetAppVersion (); 
		//Hiển thị mã người chơi
		uidText.text = "UID :" + KwGameManager.Instance.PlayerInfo.UId.ToString ();
	}

	/// <summary>
	/// Hiển thị Menu khi nhấn Icon Setting
	/// </summary>
	public void ShowMenu ()
	{
		// Refund visibility is read again every time the menu opens, so a change to enable_refund
		// shows up on the next open.
		refundButton.SetActive (KwGameManager.closeStatus.enable_refund);
		//Hiệu ứng xuất hiện Popup
		ShowPopup (0.3f, () => {
			//Cập nhât số thông báo
			HudController.GetInstance ().topHudController.UpdateNotice ();
		});		
	}

	/// <summary>
	/// Thay đổi Background của button
	/// </summary>
	/// <param name="btnType">Loại button được chuyển đổi</param>
	private void SetButtonClick (OptionButtonType btnType)
	{
		for (int i = 0; i < buttonImages.Length; i++) {
			// buttonImages must be ordered by OptionButtonType value. For example, the image at
			// index (int)ButtonNews is the news button.
			if (i == (int)btnType) {
				buttonImages [i].color = Color.white;
			} else {
				// Every button except the active one is dimmed to half alpha.
				buttonImages [i].color = new Color (1f, 1f, 1f, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// Chuyển đổi về lại màu cũ các button
	/// </summary>
	private void ResetAllButton ()
	{
		for (int i = 0; i < buttonImages.Length; i++) {
			// Full opacity on every button means no sub-screen is marked active.
			buttonImages [i].color = new Color (1f, 1f, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Sự kiện click nút X ở góc phải Popup
	/// </summary>
	public void OnClickCloseButton ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");

		//Hiệu ứng ẩn Popup
		HidePopup (0.3f, () => {
		});
	}

	#region Show popup
	/// <summary>
	/// Hiển thị Popup Thưởng
	/// </summary>
	public void OnClickShowGiftBox ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (giftBoxDialogController == null) {
			//Hiển thị Popup -> Get Component điều khiển Popup
			giftBoxDialogController = HudController.GetInstance ().ShowGiftBoxPopup (() => {
				//Đóng kết nối Component
				Destroy (giftBoxDialogController.gameObject);
				// Clearing the field lets the null check above create the gift box again on the
				// next click.
				giftBoxDialogController = null;
				//Chuyển đổi lại màu cũ các button
				ResetAllButton ();
			});
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonGiftBox);
	}
	
	/// <summary>
	/// Hiển thị Popup Tin tức
	/// </summary>
	public void OnClickNewsButton ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (newsDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (newsDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "NewsDialogController";
			popupObject.gameObject.SetActive (true);
			//Get component quản lý Popup lấy từ permanent Canvas
			newsDialogController = popupObject.GetComponent<NewsDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonNews);
		//Mở Popup, đăng ký sự kiện cho Popup
		newsDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (newsDialogController.gameObject);
			// Initialize runs on every click, even when the popup already exists, so the close
			// callback is registered again each time.
			newsDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}
	
	/// <summary>
	/// Hiển thị Popup Hướng dẫn
	/// </summary>
	public void OnClickHelp ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (helpDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (helpDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "HelpDialogController";
			popupObject.gameObject.SetActive (true);
			//Get component quản lý Popup lấy từ permanent Canvas
			helpDialogController = popupObject.GetComponent<HelpDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonHelp);
		//Mở Popup, đăng ký sự kiện cho Popup
		helpDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (helpDialogController.gameObject);
			helpDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}

	/// <summary>
	/// Hiển thị Popup Credit
	/// </summary>
	public void OnClickCreadit ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (creaditDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (creaditDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "CreaditDialogController";
			popupObject.gameObject.SetActive (true);
			//Get component quản lý Popup lấy từ permanent Canvas
			creaditDialogController = popupObject.GetComponent<CreaditDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonCopyright);
		//Mở Popup, đăng ký sự kiện cho Popup
		creaditDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (creaditDialogController.gameObject);
			creaditDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}
	
	/// <summary>
	/// Hiển thị Popup Ủy thác nhân vật
	/// </summary>
	public void OnClickInheritance ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (inheritanceDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (inheritDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "InheritDialogController";
			popupObject.gameObject.SetActive (true);
			//Get component quản lý Popup lấy từ permanent Canvas
			inheritanceDialogController = popupObject.GetComponent<InheritDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonInheritance);
		//Mở Popup, đăng ký sự kiện cho Popup
		inheritanceDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (inheritanceDialogController.gameObject);
			inheritanceDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}
	
	/// <summary>
	/// Hiển thị Popup thay đổi tên nhân vật
	/// </summary>
	public void OnClickInputPlayerNameButton ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonChangeName);
		//Hiển thị Popup, đăng ký sự kiện cho Popup
		HudController.GetInstance ().ShowInputUserNameDialog (false, (string name) => {
			//Hiển thị Popup thông báo thay đổi tên thành công
			HudController.GetInstance ().ShowModalDialog ("プロフィール", "名前変更しました\n" + "\"" + name + "\"" + " になりました", null, null, "はい");
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		}, () => {
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}

	/// <summary>
	/// Hiển thị Popup Nhật mã nhận thưởng
	/// </summary>
	public void OnClickInputSerialCodeButton ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (inputSerialCodeController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (inputSerialCodePrefab, HudController.GetInstance ().dialogParent, Vector3.zero);
			popupObject.name = "InputSerialCodeDialogController";
			popupObject.gameObject.SetActive (true);
			// Unlike the other screens, this one is parented under dialogParent rather than
			// popupParent.
			inputSerialCodeController = popupObject.GetComponent<InputSerialCodeDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick (OptionButtonType.ButtonSerialCode);
		//Mở Popup, đăng ký sự kiện cho Popup
		inputSerialCodeController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (inputSerialCodeController.gameObject);
			inputSerialCodeController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}
	#endregion

	#region Event
	/// <summary>
	/// Sự kiện hiển thị Sử dụng chính sách
	/// </summary>
	public void OnClickPolicy ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick(OptionButtonType.ButtonPolicy);
		//Hiển thị Popup, đăng ký sự kiện cho Popup
		IAgreementService agreementService = Service.GetService<IAgreementService> ();
		// Both the success and the error callback clear the highlight.
		agreementService.ShowUsePolicy ((Model model) => {
			//Chuyển đổi lại màu cũ các button
			ResetAllButton();
		}, (Error error) => {
			//Chuyển đổi lại màu cũ các button
			ResetAllButton();
		});

		//Chuyển đổi lại màu cũ các button
		StartCoroutine (HudController.GetInstance ().WaitForSomeSeconds (1f, () => {
			// Clears the highlight after one second, whether or not either callback above has
			// fired.
			ResetAllButton ();
		}));
	}
	
	/// <summary>
	/// Chuyển đổi trang thái 
	/// </summary>
	/// <param name="oldIsOn">Giá trị cũ</param>
	public void OnClickPushNotification (bool oldIsOn)
	{
		//Âm thanh
		if (oldIsOn) {
			// The sound follows the state before the click: turning push off plays the negative
			// sound, turning it on plays the positive one.
			KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		} else {
			KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		}

		//Kiểm tra Component quản lý Popup
		if (pushDialogCtrl == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (pushDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "PushGuide";
			popupObject.gameObject.SetActive (true);
			//Get component quản lý Popup lấy từ permanent Canvas
			pushDialogCtrl = popupObject.GetComponent<PushDialogController> ();
		}
		//Hiển thị Popup, đăng ký sự kiện cho Popup
		pushDialogCtrl.ShowPushDialog (() => {
			// The switch changes state only when the push dialog reports back, not at the click
			// itself.
			pushSwitch.SwichState();
			Destroy (pushDialogCtrl.gameObject);
			// Clearing the field makes the next click create a new push dialog.
			pushDialogCtrl = null;
		});
	}
	#endregion

	#region download assets
	/// <summary>
	/// Hiển thị popup download Assets Data
	/// </summary>
	public void InstallAllData ()
	{
		//Hiển thị popup nhắc nhỏ nhở thông tin, chi phí người chơi phải bỏ ra để download data
		HudController.GetInstance ().ShowYesNoModalDialog ("確認", "すべての画像データを復元しますか？\n(Wifi環境で行うことをおすすめします)", 
		(object data) => {
			//Đồng ý được download
			StartCoroutine (StartDownloadAssets ());
		}, null, null, "はい", "いいえ");
	}

	/// <summary>
	/// Bắt đầu thực hiện download Assets Data
	/// </summary>
	/// <returns>The download assets.</returns>
	IEnumerator StartDownloadAssets ()
	{
		//Bắt đầu xóa data cũ
		bool deleting = true;
		// The root path is read into a local before the worker thread starts, so the thread
		// touches only this string.
		string path = AssetDownloader.Instance.RootDirectory; 
		
		yield return new WaitForSeconds (0.5f);
		
		//Thiết lập thread, xóa data
		Thread deleteThread = new Thread (() => {
			try {
			if (Directory.Exists (path)) {
				// Recursive delete removes every downloaded file under the root. A missing
				// directory is skipped without error.
				Directory.Delete (path, true);	//Xóa đệ quy
			}
			} catch (Exception e) {
				Debug.LogException (e);
			}
			// The coroutine below polls this flag every frame. Downloading starts only after it is
			// cleared, which happens once deletion has finished.
			deleting = false;	//Thông báo sự kiện xóa xong
		});
		//Bắt đầu Thread
		deleteThread.Start ();

		// The loading dialog stays up through both deletion and download and is hidden only after
		// the download routine returns.
		HudController.GetInstance ().ShowLoadingDialog ("ダウンロード中", "すべてのデータをダウンロードしています");
		//Đợi đến khi thread kết thúc
		while (deleting) {
			yield return new WaitForEndOfFrame ();
		}
		
		//kiểm tra data mới và tiến hành download
		yield return StartCoroutine (DownloadAllAssetsRoutine ());
		HudController.GetInstance ().HideLoadingDialog ();

		yield return new WaitForSeconds (0.3f);
		if (assetListFailed) {
			HudController.GetInstance ().ShowModalDialog ("エラー", "ダウンロードに失敗しました", null, null, "はい");
			yield break;
		}
		//Hiển thị popup thông báo download thành công
		HudController.GetInstance ().ShowModalDialog ("完了", "ダウンロードが完了しました", null, null, "はい");
	}

	/// <summary>
	/// Thực hiện download Assets Data
	/// </summary>
	/// <returns>The all assets routine.</returns>
	IEnumerator DownloadAllAssetsRoutine ()
	{
		AssetDownloader downloader = AssetDownloader.Instance;

		// Asset definitions and pathList must be filled before Download is called with pathList.
		yield return StartCoroutine (GenerateAssetDefinition ());
		if (assetListFailed) {
			yield break;
		}

		int downloadID = downloader.Download (pathList);
		// Waits frame by frame until no files from this download request remain.
		while (downloader.GetRemainingDownloadCount (downloadID) > 0) {
			yield return new WaitForEndOfFrame ();
		}

		yield return 0;
	}

	/// <summary>
	/// Lấy thông tin các thành phần cần download
	/// </summary>
	/// <returns>The asset definition.</returns>
	IEnumerator GenerateAssetDefinition ()
	{
		// The asset list URL carries MasterVersion in the m parameter. Each asset URL built below
		// carries the same value.
		using (WWW www = new WWW (KwServerRequest.ImageServerUrl + "/s/ExternalAssetsList.txt?m=" + KwGameManager.MasterVersion + "&u=YOUR_ASSET_ACCESS_ID")) {
			yield return www;
			
			assetListFailed = !string.IsNullOrEmpty (www.error);
			if (assetListFailed) {
				Debug.LogError (www.error);
				yield break;
			}

			// Definitions are cleared first, so after parsing they hold only the entries of the
			// list just fetched.
			AssetDownloader.Instance.AssetDefinitions.Clear ();
			pathList.Clear ();

			//Lấy thông tin ExternalAssetsList.txt
			foreach( string line in www.text.Split(lineend, System.StringSplitOptions.None) ) {
				if( string.IsNullOrEmpty(line) ) continue;
				// Column 0 is the asset path and dictionary key, column 1 is appended to
				// ImageServerUrl, and column 3 is passed to AssetDefinition. Column 2 is not read.
				// For example, "a/b.zip,/x/b.zip,q,c1" gives the key "a/b.zip" and the URL
				// ImageServerUrl + "/x/b.zip?m=" + MasterVersion + "&u=...".
				contents = line.Split(split, System.StringSplitOptions.None);
				// Lines whose first column starts with "." are not downloaded and get no
				// definition.
				if( contents[0].StartsWith(".") ) continue;
				pathList.Add(contents[0]);
				// Blanks the stored value under the key "<path>Checksum" for every listed asset,
				// so no earlier checksum is kept for it.
				PlayerPrefs.SetString(contents[0] + "Checksum", string.Empty);
				// Add throws on a duplicate key, so each path may appear only once in the list.
				AssetDownloader.Instance.AssetDefinitions.Add(contents[0], new AssetDefinition(contents[0], KwServerRequest.ImageServerUrl + contents[1] + "?m=" + KwGameManager.MasterVersion + "&u=YOUR_ASSET_ACCESS_ID", 0, contents[3], 0L, AssetType.Zip));	
			}
		} 
	}
	#endregion

	#region buttonEvent
	/// <summary>
	/// Sự kiện hiên thị Popup Tokusho
	/// </summary>
	public void OnClickTokusho ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (tokushoDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (tokushoDialogPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "TokushoDialogController";
			popupObject.gameObject.SetActive (true);
			tokushoDialogController = popupObject.GetComponent<TokushoDialogController> ();
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick(OptionButtonType.ButtonTokusho);
		//Mở Popup, đăng ký sự kiện cho Popup
		tokushoDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (tokushoDialogController.gameObject);
			tokushoDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}

	/// <summary>
	/// Sự kiện hiển thị Popup Số lượng đá quý sở hữu
	/// </summary>
	public void OnClickDiamondAmount ()
	{
		//Âm thanh
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");

		//Kiểm tra Component quản lý Popup
		if (diamondAmoundDialogController == null) {
			//Instance Popup lấy từ Prefab
			GameObject popupObject = HudController.GetInstance ().CreateObject (diamondAmountPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			popupObject.name = "DiamondAmountDialogController";
			diamondAmoundDialogController = popupObject.GetComponent<DiamondAmountDialogController> ();
			// This popup is left inactive after creation, unlike the other sub-screens.
			popupObject.gameObject.SetActive (false);
		}
		//Chuyển đổi button thuộc Popup đang mở
		SetButtonClick(OptionButtonType.ButtonDiamond);
		//Mở Popup, đăng ký sự kiện cho Popup
		diamondAmoundDialogController.Initialize (() => {
			//Đóng kết nối Component
			Destroy (diamondAmoundDialogController.gameObject);
			diamondAmoundDialogController = null;
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		});
	}

	/// <summary>
	/// Sự kiện sử dụng mã hoàn tiền đá quý
	/// </summary>
	public void OnClickRefundButton ()
	{
		KwGameManager.Instance.ShowRefundDialog ();
	}
	#endregion

	/// <summary>
	/// Copies the unread news count and the unclaimed gift count kept by the top HUD onto the two
	/// badges.
	/// </summary>
	public void UpdateNotice ()
	{
		newsNumberUI.SetNumber (HudController.GetInstance ().topHudController.numNews);
		giftBoxNumberUI.SetNumber (HudController.GetInstance ().topHudController.numGift);
	}

	/// <summary>
	/// Function Clear Clone dialog khi người chơi clear quest
	/// </summary>
	public void ClearPopupWhenQuestClear ()
	{
		//Kiểm tra tồn tại Popup Credit
		if (creaditDialogController != null) {
			//Đóng Popup
			creaditDialogController.OnClickClose ();
			//Xóa bỏ kết nối
			Destroy (creaditDialogController.gameObject);
			creaditDialogController = null;			
			//Chuyển đổi lại màu cũ các button
			ResetAllButton ();
		}
	}
}
