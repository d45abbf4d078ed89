/*
 * Shows a scale-animated popup that previews one gift item and asks for confirmation.
 * ShowPopupWithData fills the preview, re-arms the click guard and pops the panel in. OK or Cancel
 * accepts only the first click, shrinks the panel, then hides it. The OK callback runs only after
 * the hide tween completes.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class SendGiftConfirmPopupController : MonoBehaviour
{
    [SerializeField]
    private GameObject _alpha;
    [SerializeField]
    private GameObject _baseObject;
    [SerializeField]
    private GiftSelectContentButtonController _giftItem;

    private Action _onClickOK;
    /// <summary>
    /// One-shot guard that ignores OK or Cancel after the first click until ShowPopupWithData
    /// resets it.
    /// </summary>
    private bool buttonClicked;

    public void ShowPopupWithData(ItemData goods, Action OnClickOK)
    {
        buttonClicked = false;

        _onClickOK = OnClickOK;

        _giftItem.name = goods.ID.ToString();
        _giftItem.Initialize(goods, null);
        _giftItem.UpdateItemImage();
        // The preview shows no owned count and no check mark.
        _giftItem.HideOwnCount();
        _giftItem.itemCheckMark.gameObject.SetActive(false);

        _alpha.SetActive(true);
        _baseObject.SetActive(true);

        RectTransform rt = GetComponent<RectTransform>();
        if (rt != null)
        {
            // Zeroing both offsets stretches the popup to fill its parent's anchors.
            rt.offsetMin=Vector2.zero;
            rt.offsetMax=Vector2.zero;
        }

        ShowPopup(0.3f);
    }

    public void OnClickOK()
    {
        if (buttonClicked)
            return;
        buttonClicked = true;
        // The confirm action is deferred to the end of the hide tween, so the sending code runs
        // after the popup is gone.
        HidePopup(0.3f, delegate()
                  {
            if (_onClickOK != null)
            {
                _onClickOK();
            }
        });
    }

    public void OnClickCancel()
    {
        if (buttonClicked)
            return;
        buttonClicked = true;
        HidePopup(0.3f);
    }

    private void ShowPopup(float time, Action onFinish = null)
    {
        Vector3 targetPos = Vector3.one;
        // Starts from zero scale so every opening pops in, even if an earlier tween left the panel
        // at another scale.
        _baseObject.transform.localScale = Vector3.zero;
        HOTween.To(_baseObject.transform, time, new TweenParms().Prop("localScale", targetPos).
		           Ease(EaseType.EaseOutBack).OnComplete(delegate
		                                                 {
            if (onFinish != null)
            {
                onFinish();
            }
        }));
    }

    private void HidePopup(float time, Action onFinish = null)
    {
        Vector3 targetPos = Vector3.zero;
        _baseObject.transform.localScale = Vector3.one;
        HOTween.To(_baseObject.transform, time, new TweenParms().Prop("localScale", targetPos).
		           Ease(EaseType.EaseInBack).OnComplete(delegate
		                                                  {
            // Both objects are deactivated before onFinish runs.
            _alpha.SetActive(false);
            _baseObject.SetActive(false);
            if (onFinish != null)
            {
                onFinish();
            }
        }));
    }
}
