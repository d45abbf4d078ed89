/*
 * Modal dialog that trades diamonds for coins. SetDialogData fills the amounts, labels and success
 * callback, and pressing OK runs the exchange before the base OK handling. If the player holds
 * fewer diamonds than the amount plus the extra, a diamond-shortage dialog opens instead and this
 * dialog is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinExchangeModalDialogController : ModalDialogController {
    [SerializeField]
    private Text cashNumberText;
    [SerializeField]
    private Text diamondNumberText;
    [SerializeField]
    private	int	cashNumber = 0;
    [SerializeField]
    private	int	diamondNumber = 0;
	[SerializeField]
    private	int	extraDiamondNumber = 0;
    private ButtonClicked OnExchangeSuccess;

    /// <summary>
    /// Must be called before OK is pressed; cashNumberText and diamondNumberText must be assigned,
    /// and the callback may be null.
    /// </summary>
    public void SetDialogData(
        int _cashNumber,
        int _diamondNumber,
		int _extraDiamondNumber,
        ButtonClicked _OnExchangeSuccess
    )
    {
        cashNumber = _cashNumber;
        diamondNumber = _diamondNumber;
        cashNumberText.text = cashNumber.ToString();
        diamondNumberText.text = diamondNumber.ToString();
        extraDiamondNumber = _extraDiamondNumber;
        OnExchangeSuccess = _OnExchangeSuccess;
    }

    /// <summary>
    /// Overridden as empty, so no height change from the main text happens here.
    /// </summary>
    public override void SetMenuHeightByMainText()
    {
    }
    #region Button Event
    public override void OnClickOKButton()
    {
        OnClickExchangeDaimond(null);
        base.OnClickOKButton();
    }

    public void OnClickExchangeDaimond(object data)
    {
		// The extra amount counts toward the check, but only diamondNumber goes to the exchange;
		// e.g. 10 plus 5 extra needs 15, and a player with 12 is told 3 are missing.
		int totalNeedDiamond = extraDiamondNumber + diamondNumber ;
        if(totalNeedDiamond > KwGameManager.Instance.PlayerInfo.Diamond)
        {
            string messageContent = "購入にはダイヤが必要です。\nダイヤを購入しますか？";

            HudController.GetInstance().ShowDiamondLackModalDialog(totalNeedDiamond - KwGameManager.Instance.PlayerInfo.Diamond, messageContent,OnClickBuyDiamond,null,null,"はい","いいえ");
          
            OnClickCancelButton(); // 閉じる
            return;
        }

        ShopManager.GetInstance().DiamondExchangeToCoin(diamondNumber,(objectdata)=>{
            if(OnExchangeSuccess != null)
            {
                OnExchangeSuccess(objectdata);
            }
        });
    }
    public void OnClickBuyDiamond(object data)
    {
        HudController.GetInstance().OnClickAddDiamondButton(true);
    }
    #endregion
}
