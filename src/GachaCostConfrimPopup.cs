/*
 * Confirmation popup shown before a gacha draw. It shows the cost and the player's current
 * diamonds, then hides and runs the OK or Cancel callback once the hide animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GachaCostConfrimPopup : PopupBase
{
	private const string formatText = "<color=#9A6DEC>ダイヤを{0}個</color>消費してガチャをひきますか？";

	private Action _onClickOK;
	private Action _onClickCancel;

	[SerializeField]
	private Text _txtContent;
    [SerializeField]
    private Text _txtCurrentDiamond;

    public void ShowPopupWithData(int diamond , Action onClickOK, Action onClickCancel)
    {
        _onClickOK = onClickOK;
        _onClickCancel = onClickCancel;
		// {0} is replaced by the cost, so 300 gives "ダイヤを300個".
		_txtContent.text = string.Format(formatText,diamond);
        _txtCurrentDiamond.text = KwGameManager.GetInstance().PlayerInfo.Diamond.ToString();
		ShowPopup (0.3f);
    }
	
	public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HidePopup(0.3f, () => {
			if(_onClickOK != null)
			{
				_onClickOK();
				// OK is cleared after use so it fires once; Cancel is not cleared.
				_onClickOK = null;
			}
		});
    }

    public void OnClickCancel()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		HidePopup (0.3f,() => {
			if (_onClickCancel != null) {
				_onClickCancel();
			}
		});
    }
}
