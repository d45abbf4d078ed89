/*
 * Detail popup for an item tapped in the gacha list. It applies the same badge rule and
 * owned-border rule as the list cell, reuses the cell's sprite and reads the name from avatar
 * master data. It opens with a 0.3 second animation, and OK hides it and then runs the stored
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GachaItemDetailPopup : PopupBase
{
    private Action _onClickOK;

	[SerializeField]
	private Image itemImage;
	/// <summary>
	/// 外枠Image
	/// </summary>
	[SerializeField]
	private Image imgBorder;
	/// <summary>
	/// プレミアムアイテムならセットする
	/// </summary>
	[SerializeField]
	private Image rareTypePremium;
	/// <summary>
	/// レアアイテムならセットする
	/// </summary>
	[SerializeField]
	private Image rareTypeRare;
	[SerializeField]
	private Text itemName;

    public void ShowPopupWithData(Image img, GachaItemParam data, Action OnClickOK)
    {
        _onClickOK = OnClickOK;
		
		rareTypePremium.gameObject.SetActive(false);
		rareTypeRare.gameObject.SetActive(false);
		
		if(data.rareType.Equals("rare")){
			rareTypeRare.gameObject.SetActive(true);
		}else if(data.rareType.Equals("premium")){
			rareTypePremium.gameObject.SetActive(true);
		}
        if (GachaHudController.IsGotGachaItem(data.Type, data.Id))
        {
            imgBorder.sprite = GachaSpriteManager.Instance.GetSpriteByName("thumbnail_panel_get");
        }
        else
        {
            imgBorder.sprite = GachaSpriteManager.Instance.GetSpriteByName("thumbnail_panel_off");
        }

        // Reuses the sprite the cell already loaded instead of loading it again.
        itemImage.sprite = img.sprite;
		// The name always comes from avatar data by id, whatever data.Type is, so the id must be
		// present in LstAvatarData.
		KwAvatarData avatarData = KwMasterData.LstAvatarData[data.Id];
		itemName.text = avatarData.Name;
		ShowPopup (0.3f);
    }
	
	public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HidePopup(0.3f, () => {
			if(_onClickOK != null)
			{
				// The callback is not cleared, so it runs on every OK.
				_onClickOK();
			}
		});
    }
}
