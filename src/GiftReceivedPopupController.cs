/*
 * Shows the name and picture of one received gift, then opens itself. Items use a thumbnail
 * texture loaded by type and Id, and game currencies use the currency icon. The loaded texture is
 * kept and destroyed together with the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using pellaNo.Manager;

public class GiftReceivedPopupController : PopupBase {

    [SerializeField]
    private Text itemName;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private CurrencyThumb currencyThumb;

    private Action _onClickOK;
    private Texture2D cachedTexture;

    public void SetData(KwGiftData data, Action onClickOK = null)
    {
        _onClickOK = onClickOK;
        itemName.text = data.ItemName;
        if (!ItemType.IsGameCurrency(data.Type))
        {
            pellaNo.Manager.gtFileManager.LoadExternalTexture(AssetPath.GetItemThumbFolder(data.Type), data.ItemId.ToString(), (Texture2D obj) =>
            {
                itemImage.rectTransform.localScale = Vector3.one;
                itemImage.sprite = AppUtility.CreateSpriteByTexture2D(obj);
                cachedTexture = obj;
            },null,".png");
        }
        else
        {
            // The currency icon comes from the view, so no texture is cached in this branch.
            itemImage.rectTransform.localScale = Vector3.one;
            itemImage.sprite = currencyThumb.GetThumb(data.Type);
        }

        //Show Popup
        ShowPopup(0.3f, null);
        
    }

    void OnDestroy()
    {
        if (cachedTexture != null)
        {
            Destroy(cachedTexture);
        }
    }

    /// <summary>
    /// Unlike the other gift popups, the optional action runs at once, before the hide animation
    /// starts.
    /// </summary>
    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        if (_onClickOK != null)
        {
            _onClickOK();
        }
        HidePopup(0.3f, null);
    }

}
