/*
 * Cell in a selectable item grid for choosing what to gift, backed by an ItemData taken from the
 * base class's itemObj. InitializeUI must run before UpdateUI, because the count text and lock
 * state read that data. A giftable quantity of zero or less shows the lock and hides the check
 * mark; otherwise the check mark is shown. Selection is a local flag passed to UpdateChecked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using pellaNo.Model;
using pellaNo.Manager; 

public class GiftSelectContentButtonController : ItemCategoryContentButton
{
    [SerializeField]
    private Text ownCountText;
    [SerializeField]
    private GameObject lockIcon;
    [SerializeField]
    private GameObject lockBG;


    private ItemData goods;

    public delegate void OnClickShopContentBuyBtnCallBack(System.Object item);
    public ShopContentButtonController.OnClickShopContentBuyBtnCallBack buyBtnCallBack;
    public bool isSelected = false;

    public override void InitializeUI()
    {
        isSelected = false;
        // The cast assumes itemObj holds an ItemData; InitializeUI also clears any previous
        // selection.
        goods = (ItemData)itemObj;
    }

    public override void UpdateUI()
    {
        UpdateOwnCount();
        UpdateLockIcon();
    }

    public void UpdateLockIcon()
    {
        if (goods.giftAbleQuantity <= 0)
        {
            lockIcon.gameObject.SetActive(true);
            lockBG.gameObject.SetActive(true);
            SetCheckMarkInvisible();
        }
        else
        {
            lockIcon.gameObject.SetActive(false);
            lockBG.gameObject.SetActive(false);
            SetCheckMarkVisible(true);
        }
    }

    public void UpdateOwnCount()
    {
        if (ownCountText != null)
        {
            // Shows the giftable quantity, so a quantity of 3 gives "x3".
            ownCountText.text = "x" + goods.giftAbleQuantity;
        }
    }

    public void HideOwnCount()
    {
        if(ownCountText != null)
        {
            ownCountText.gameObject.SetActive(false);
        }
    }

    public void SetSelectedState()
    {
        // Flips the flag on each call, so two calls in a row restore the original state.
        isSelected = !isSelected;

        UpdateChecked(isSelected);
    }

    public void SetNewSelectedState(bool newState)
    {
        isSelected = newState;
        UpdateChecked(isSelected);
    }

    public ItemData GetGoods()
    {
        return goods;
    }

    public void SetGoods(ItemData newGoods)
    {
        this.goods = newGoods;
    }

    public void SethopContentBuyBtnCallBack(ShopContentButtonController.OnClickShopContentBuyBtnCallBack newBuyBtnCallBack)
    {
        buyBtnCallBack = newBuyBtnCallBack;
    }

    public override string GetImageName()
    {
        return goods.ID.ToString();
    }

    public override string GetImageFolder()
    {
        return AssetPath.GetItemThumbFolder(goods.ItemType);
    }

    public override int GetDataId()
    {
        // Returns 0 when no data is set, so callers get an Id instead of an exception.
        if (goods == null)
        {
            return 0;
        }

        return goods.ID;
    }
}
