/*
 * Result popup for a won gacha item. It has a premium-package layout that shows one thumbnail slot
 * per sprite and a single-item layout labelled by rarity. It stores three caller actions, which
 * its buttons run only after the hide animation ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaResultPopupController : PopupBase
{
	[SerializeField]
	private Image itemImage;

	[SerializeField]
	private Image imgBorder;

	[SerializeField]
	private Image rareTypePremium;

	[SerializeField]
	private Image rareTypeRare;

	[SerializeField]
	private Text txtItemName;

	[SerializeField]
	private Text txtDescription;

	[SerializeField]
	private Image[] premiumThumbImages;

	private Action _onClickBack;

	private Action _onClickGotoCustomization;

	private Action _onClickContinueGacha;

	public void ShowPremiumPopupWithData(string rarity, Sprite[] image, Action onClickBack, Action onClickGotoCustomization, Action onClickContinueGacha)
	{
		_onClickBack = onClickBack;
		_onClickGotoCustomization = onClickGotoCustomization;
		_onClickContinueGacha = onClickContinueGacha;
		// Every slot is hidden first so the slots left over from an earlier, larger package stay
		// hidden.
		foreach (Image thumbImage in premiumThumbImages)
		{
			thumbImage.transform.parent.parent.gameObject.SetActive(false);
		}
		// Fills slots in order; image must not hold more sprites than premiumThumbImages has
		// slots. The slot shown is the image's grandparent.
		for (int j = 0; j < image.Length; j++)
		{
			premiumThumbImages[j].transform.parent.parent.gameObject.SetActive(true);
			premiumThumbImages[j].sprite = image[j];
		}
		txtDescription.text = "<color=#FFA541>プレミアムアイテム</color>をゲットしました！";
		ShowPopup(0.3f, null);
	}

	public void ShowNormalPopupWithData(string rarity, Sprite image, string itemName, Action onClickBack, Action onClickGotoCustomization, Action onClickContinueGacha)
	{
		_onClickBack = onClickBack;
		_onClickGotoCustomization = onClickGotoCustomization;
		_onClickContinueGacha = onClickContinueGacha;
		rareTypePremium.gameObject.SetActive(false);
		rareTypeRare.gameObject.SetActive(false);
		// Only the exact strings "rare" and "premium" choose a badge; any other value gets the
		// normal label and no badge.
		if (rarity.Equals("rare"))
		{
			rareTypeRare.gameObject.SetActive(true);
			txtDescription.text = "<color=#28BEBE>レアアイテム</color>をゲットしました！";
		}
		else if (rarity.Equals("premium"))
		{
			rareTypePremium.gameObject.SetActive(true);
			txtDescription.text = "<color=#FFA541>プレミアムアイテム</color>をゲットしました！";
		}
		else
		{
			txtDescription.text = "<color=#8C5028>ノーマルアイテム</color>をゲットしました！";
		}
		imgBorder.sprite = GachaSpriteManager.Instance.GetSpriteByName("thumbnail_panel_off");
		itemImage.sprite = image;
		txtItemName.text = itemName;
		ShowPopup(0.3f, null);
	}

	public void OnClickBack()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// Stored actions may be null; each button checks before invoking, after the 0.3 second
		// hide.
		HidePopup(0.3f, delegate
		{
			if (_onClickBack != null)
			{
				_onClickBack();
			}
		});
	}

	public void OnClickGotoCustomization()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HidePopup(0.3f, delegate
		{
			if (_onClickGotoCustomization != null)
			{
				_onClickGotoCustomization();
			}
		});
	}

	public void OnClickContinueGacha()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HidePopup(0.3f, delegate
		{
			if (_onClickContinueGacha != null)
			{
				_onClickContinueGacha();
			}
		});
	}
}
