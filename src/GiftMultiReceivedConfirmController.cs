/*
 * Confirmation popup that shows a message and runs the OK or Cancel action only after its 0.3 s
 * hide animation has completed. SetData stores both actions and opens the popup, and each call
 * replaces the previous actions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftMultiReceivedConfirmController : PopupBase 
{

    [SerializeField]
    private Text itemContent;

    private Action _onClickOK;
    private Action _onClickCancel;

    public void SetData(string content, Action onClickOK, Action onClickCancel)
    {
        _onClickOK = onClickOK;
        _onClickCancel = onClickCancel;
        itemContent.text = content;
        ShowPopup(0.3f, null);
    }

    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // The gift box's batch receive therefore starts only after this popup has closed.
        HidePopup(0.3f, () => 
        {
            if (_onClickOK != null)
            {
                _onClickOK();
            }
        });
    }

    public void OnClickCancel()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HidePopup(0.3f, () => 
        {
            if(_onClickCancel != null)
            {
                _onClickCancel();
            }
        });
    }
}
