/*
 * Confirmation popup that shows a description and a player's thumbnail. When the player presses OK
 * or Cancel, it plays a sound, hides over 0.3 seconds and then runs the matching callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactPopupController : PopupBase {


    [SerializeField] Image _imgAvata;
    [SerializeField] Text _txtDesciption;
    System.Action _onClickOK;
    System.Action _onClickCancel;


    /// <summary>
    /// Both callbacks are stored before the popup shows; Cancel may be null, in which case closing
    /// runs nothing.
    /// </summary>
    public void ShowPopupWithData(string description, int userId, uint thumbLast, System.Action onClickOK, System.Action onClickCancel = null)
    {
        _onClickOK = onClickOK;
        _onClickCancel = onClickCancel;
        _txtDesciption.text = description;
        SetPlayerAvata(userId, thumbLast);
        ShowPopup(0.3f, null);
    }

    void SetPlayerAvata(int playerId, uint thumbLast)
    {
        // The thumbnail arrives asynchronously; a null sprite leaves the previous image in place.
        StartCoroutine(PlayerThumbnailManager.Instance.GetThumbnail(playerId.ToString(), thumbLast, sprite =>
        {
            if (sprite != null)
            {
                _imgAvata.sprite = sprite;
            }
        }));
    }

    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // The OK callback runs only in the hide completion, after the 0.3 second animation.
        HidePopup(0.3f, ()=> 
        {
            if(_onClickOK != null)
            {
                _onClickOK();
            }
        });
    }

    public void OnClickCancel()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HidePopup(0.3f, ()=> 
        {
            if(_onClickCancel != null)
            {
                _onClickCancel();
            }
        });
    }
}
