/*
 * Top-level help popup: it fills a help list from master data, opens a sub-list panel for a chosen
 * entry, and composes support mails. The static Instance, set in Awake, lets the sub-list panel
 * call the three mail methods. A chosen entry with id -2 opens the policy page instead. Any other
 * id has its sub entries shown in one sub-list panel, created on first use and destroyed when the
 * dialog closes.
 */
using pellaNo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HelpDialogController : PopupBase
{
	public const string mailRecipient = "support@mail.example";
	
	public static HelpDialogController Instance;
	[SerializeField]
	private HelpListController		_helpListCtrl;
	
	[SerializeField]
	private GameObject 		helpSubListPrefab;
	
	[SerializeField]
	private GameObject		helpSubListParent;
	private HelpSubController	_helpSubCtrl;
	
	private System.Action		_onClickClose;

	private string systemInfo;
	/// <summary>
	/// Mail footer template; {0}, {1} and {2} are filled with the player's UId, GUId and the device
	/// string captured in Initialize.
	/// </summary>
	private string sollevikInfo = "以下は削除しないでください\nID：{0}\nsollevikID：{1}\nユーザーエージェント：{2}";

	private void Awake ()
	{
		Instance = this;
	}

	public void Initialize(System.Action onClickClose = null)
	{
		// Device model and OS are captured here, so the mail methods rely on Initialize having run
		// first.
		systemInfo = SystemInfo.deviceModel + "," + SystemInfo.operatingSystem;
		ResetData ();
		_onClickClose = onClickClose;
		ShowPopup(0.3f, () => {
			_helpListCtrl.InitData(KwMasterData.LstHelpData, OnClickDetail);
		});
	}

	private void ResetData()
	{
		_helpListCtrl.ResetData ();
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		// The sub-list panel is torn down before hiding, so the next open creates a fresh one in
		// OnClickDetail.
		if (_helpSubCtrl)
		{
			_helpSubCtrl.ResetData();
			Destroy(_helpSubCtrl.gameObject);
			_helpSubCtrl = null;
		}
		HidePopup(0.3f, () => {
			ResetData();
			if(_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}


	private void OnClickDetail(int helpId)
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		if(helpId == -2)
		{
			HudController.GetInstance().topHudController.optionDialog.OnClickPolicy();
			return;
		}

		if(_helpSubCtrl == null)
		{
			GameObject l_objSubList = HudController.GetInstance().CreateObject(helpSubListPrefab, helpSubListParent, Vector3.zero);
			l_objSubList.transform.localScale = Vector3.one;
			_helpSubCtrl = l_objSubList.GetComponent<HelpSubController>();
		}

		KwHelpData l_data = null;
		// Linear search for the entry whose Id equals helpId; the first match wins.
		for(int i = 0 ; i < KwMasterData.LstHelpData.Count ; i++)
		{
			KwHelpData l_tmpData = KwMasterData.LstHelpData[i];
			if(l_tmpData.Id != helpId)
				continue;

			l_data = l_tmpData;
			break;
		}
		_helpSubCtrl.Initialize(helpId, l_data.Title, l_data.LstSubHelpData);
	}

	public void SendFeedbackMailIdea ()
	{
		// Only the subject is URI-escaped; the body goes to ComposeMail as plain formatted text.
		string subject = Uri.EscapeDataString ("アプリに対するご意見・ご希望");
		string bodyInfo = "▼ご意見・ご要望\n\n\n\n\n-----------------------------------\n" + sollevikInfo;
		bodyInfo = string.Format (bodyInfo, KwGameManager.Instance.PlayerInfo.UId, KwGameManager.Instance.PlayerInfo.GUId, systemInfo);
		HudController.GetInstance ().ComposeMail (subject, mailRecipient, bodyInfo);
	}

	public void SendFeedbakMailBug ()
	{
		string subject = Uri.EscapeDataString ("ゲームに関する不具合");
		string bodyInfo = "▼発生日時\n\n▼不具合詳細\n\n▼エラー時に表示されたメッセージ\n\n-----------------------------------\n" + sollevikInfo;
		bodyInfo = string.Format (bodyInfo, KwGameManager.Instance.PlayerInfo.UId, KwGameManager.Instance.PlayerInfo.GUId, systemInfo);
		HudController.GetInstance ().ComposeMail (subject, mailRecipient, bodyInfo);
	}

	public void SendFeedbackDiamondBug ()
	{
		string subject = Uri.EscapeDataString ("ダイヤ購入に関する不具合");
		string bodyInfo = "▼発生日時\n\n▼購入した商品名\n\n▼不具合詳細\n\n▼エラー時に表示されたメッセージ\n\n\n\n\n-----------------------------------\n" + sollevikInfo;
		bodyInfo = string.Format (bodyInfo, KwGameManager.Instance.PlayerInfo.UId, KwGameManager.Instance.PlayerInfo.GUId, systemInfo);
		HudController.GetInstance ().ComposeMail (subject, mailRecipient, bodyInfo);
	}
	
	private void Destroy ()
	{
		Instance = null;
	}
}
