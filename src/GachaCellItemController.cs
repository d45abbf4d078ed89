/*
 * One cell in the gacha item list. SetData stores the index, item and tap callback, shows a rare
 * or premium badge, picks a border sprite by whether the item is owned, toggles the pack icon and
 * starts loading the thumbnail by item id. A tap plays a sound and passes the cell's image and
 * data to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GachaCellItemController : MonoBehaviour
{		
    private Action<Image,GachaItemParam> _onClickItem;
	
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
	/// <summary>
	/// 画像Sprite
	/// </summary>
	[SerializeField]
	private Image itemImage;
	[SerializeField]
	private GameObject packIcon;
	private GachaItemParam _data;
	public int indexList;
	
	/// <summary>
	/// Both badges are cleared first so a reused cell does not keep an old badge; a rareType other
	/// than "rare" or "premium" shows neither.
	/// </summary>
	public void SetData(int index,GachaItemParam data ,Action<Image,GachaItemParam> onClickItem){
		indexList = index;
		_onClickItem = onClickItem;
		_data = data;
		rareTypePremium.gameObject.SetActive(false);
		rareTypeRare.gameObject.SetActive(false);
		
		if(data.rareType.Equals("rare")){
			rareTypeRare.gameObject.SetActive(true);
		}else if(data.rareType.Equals("premium")){
			rareTypePremium.gameObject.SetActive(true);
		}
        if (GachaHudController.IsGotGachaItem (data.Type,data.Id)) {
            imgBorder.sprite = GachaSpriteManager.Instance.GetSpriteByName ("thumbnail_panel_get");
        } else {
            imgBorder.sprite = GachaSpriteManager.Instance.GetSpriteByName ("thumbnail_panel_off");
        }

		packIcon.SetActive(data.isPackage);
		// The thumbnail is always requested from the "Avatar" category, whatever data.Type holds.
		LoadImage (data.Id.ToString());

	}
	
	public void OnSelectItem()
    {
        KwAudioManager.GetInstance ().PlayAudioByName ("button_positive");
        if (_onClickItem != null)
        {
            // The image component is passed so a detail popup can reuse its already loaded sprite.
            _onClickItem(itemImage , _data);
        }
    }
	
	public GameObject baseObject;
	
	private void LoadImage (string itemId)
	{
        // On success the image is shown with the new sprite; on failure the image object is
        // hidden.
        pellaNo.Manager.gtFileManager.LoadExternalTexture("Avatar", itemId,(Texture2D obj)=>{
                itemImage.gameObject.SetActive(true);
                itemImage.sprite = AppUtility.CreateSpriteByTexture2D(obj);
        },
        ()=>{
            itemImage.gameObject.SetActive(false);
        },
        ".png"
        );
    }
}
