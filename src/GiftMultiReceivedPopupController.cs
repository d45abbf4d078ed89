/*
 * Notice popup that shows a message and, when OK is pressed, hides over 0.3 s and then runs the
 * stored action; the gift box uses that action to destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GiftMultiReceivedPopupController : PopupBase
{

    [SerializeField]
    private Text itemContent;

    private Action _onClickOK;

    public void SetData(string content, Action onClickOK)
    {
        _onClickOK = onClickOK;
        itemContent.text = content;
        ShowPopup(0.3f, null);
    }

    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        HidePopup(0.3f, () =>
        {
            if (_onClickOK != null)
            {
                _onClickOK();
            }
        });
    }
}
