/*
 * Sliding panel that lists one help entry's sub entries and opens details for them. Initialize
 * shows the mask and panel, slides the panel in from x = 800 to 0 over the given time, and only
 * then fills the list. Choosing an item starts a support mail when the panel was opened for help
 * id -1, and otherwise opens a shared detail popup. Closing slides the panel out and then resets
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using pellaNo;
using Holoville.HOTween;

public class HelpSubController : MonoBehaviour
{
	[SerializeField]
	private HelpSubListController	_subListCtrl;

	[SerializeField]
	private GameObject				_mask;

	[SerializeField]
	private GameObject				baseObject;

	[SerializeField]
	private Text					_txtTime;

	private List<KwHelpSubData>		_lstSubData;
	
	private HelpDetailController helpDetailCtrl;
	[SerializeField]
	private GameObject				helpDetailPrefab;

	private int 					_helpId;
	
	public void Initialize(int helpId, string title, List<KwHelpSubData> lstSubData)
	{
		_txtTime.text		= title;
		_lstSubData			= lstSubData;
		_helpId				= helpId;

		//mask
		_mask.SetActive(true);
		baseObject.gameObject.SetActive(true);
		ShowAnimation (0.3f, () => {
			_subListCtrl.InitData(lstSubData, OnClickDetail);
		});
	}

	private void OnClickDetail(int subHelpId)
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
		//CS文言
		if(_helpId == -1)
		{
			// For help id -1, sub ids 0, 1 and 2 pick the idea, bug and diamond-purchase mails on
			// HelpDialogController.Instance; any other id does nothing.
			switch (subHelpId) {
			case 0:
				HelpDialogController.Instance.SendFeedbackMailIdea();
				break;
			case 1:
				HelpDialogController.Instance.SendFeedbakMailBug();
				break;
			case 2:
				HelpDialogController.Instance.SendFeedbackDiamondBug();
				break;
			default:
				break;
			}
			return;
		}

		if(helpDetailCtrl == null)
		{
			// The detail popup is created once as a sibling of this panel and reused for later
			// picks until ResetData destroys it.
			GameObject l_objHelpDetail = HudController.GetInstance().CreateObject(helpDetailPrefab, transform.parent.gameObject, Vector3.zero);
			helpDetailCtrl = l_objHelpDetail.GetComponent<HelpDetailController>();
		}
		
		KwHelpSubData l_data = null;
		for(int i = 0 ; i < _lstSubData.Count ; i++)
		{
			KwHelpSubData l_tmpData = _lstSubData[i];
			if(l_tmpData.Id != subHelpId)
				continue;
			
			l_data = l_tmpData;
			break;
		}
		helpDetailCtrl.Initialize(l_data.Title, l_data.Content);
	}

	public void OnClickClose()
	{
		HideAnimation (0.3f, () => {
			ResetData();
		});
	}

	public void ResetData ()
	{
		// ResetData is also called by HelpDialogController when it closes, so it must leave the
		// panel hidden and without a detail popup.
		if(helpDetailCtrl != null)
		{
			Destroy(helpDetailCtrl.gameObject);
			helpDetailCtrl = null;
		}
		_subListCtrl.ResetData();
		//mask
		_mask.SetActive(false);
		baseObject.gameObject.SetActive(false);
	}

	private void ShowAnimation (float time, Action onFinish = null)
	{
		Vector3 offsetPosition = new Vector3 (0F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		// The panel starts off to the right at x = 800, keeping y and z, then tweens x back to 0.
		baseObject.transform.localPosition = new Vector3 (800F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		HOTween.To(baseObject.transform, time, new TweenParms().Prop("localPosition", offsetPosition).Ease(EaseType.EaseInSine).OnComplete(() => {
			if(onFinish != null) onFinish();
		}));
	}
	
	private void HideAnimation (float time, Action onFinish = null)
	{
		Vector3 offsetPosition = new Vector3 (800F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		HOTween.To (baseObject.transform, time, new TweenParms ().Prop ("localPosition", offsetPosition).Ease (EaseType.EaseOutSine).OnComplete (() => {
			if(onFinish != null) onFinish();
		}));
	}
}
