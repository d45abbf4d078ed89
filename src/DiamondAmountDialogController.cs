/*
 * Shows the player's diamond balance as paid, free and total, then opens the popup. Initialize
 * asks the wallet service for the balance and shows the popup only from its reply. Closing plays a
 * sound, hides the popup and then runs the optional close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sollevik;
using pellaNo;

public class DiamondAmountDialogController : PopupBase
{
	private System.Action _onClickClose;
	
	[SerializeField]
	private Text		currentAmountText;
	[SerializeField]
	private Text		paidAmountText;
	[SerializeField]
	private Text		freeAmountText;
		
	
	public void Initialize(System.Action onClickClose = null)
	{
		var service = Service.GetService<IWalletService>();
		service.Balance (balance => {
			paidAmountText.text = balance.PaidCurrency.ToString();
			freeAmountText.text = balance.FreeCurrency.ToString();
			currentAmountText.text = (balance.PaidCurrency + balance.FreeCurrency).ToString();
			
			_onClickClose = onClickClose;
			gameObject.SetActive(true);
			ShowPopup(0.3f, null);
		}, (obj) => {
			paidAmountText.text = "0";
			freeAmountText.text = KwGameManager.Instance.PlayerInfo.Diamond.ToString();
			currentAmountText.text = KwGameManager.Instance.PlayerInfo.Diamond.ToString();
			
			_onClickClose = onClickClose;
			gameObject.SetActive(true);
			ShowPopup(0.3f, null);
		});
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		HidePopup(0.3f, () => {
			if(_onClickClose != null)
			{
				_onClickClose();
			}
		});
	}
}
