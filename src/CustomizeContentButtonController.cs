/*
 * Grid cell for one avatar item in the shared category list. InitializeUI casts the base class's
 * itemObj to KwAvatarData, and the other members read that field. UpdateUI rewrites an "x<count>"
 * label with the owned count from the "avatar" item manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeContentButtonController : ItemCategoryContentButton {
    private KwAvatarData item;

    [SerializeField]
    Text ownCountText;
    
    public override void InitializeUI()
    {
        item =(KwAvatarData)itemObj;
    }
    
    public override void UpdateUI()
    {
        UpdateOwnCount();
    }

    /// <summary>
    /// Example: owning 3 of the item shows "x3"; cells without the label are left unchanged.
    /// </summary>
    public void UpdateOwnCount()
    {
        if(ownCountText != null)
        {
            ownCountText.text = "x" + PlayerItemManager.GetItemMgr("avatar").GetItemCount(item.Id).ToString();
        }
    }

    public KwAvatarData GetItemData()
    {
        return item;
    }

    public override string GetImageFolder()
    {
        return AssetPath.GetItemThumbFolder("avatar");
    }

    /// <summary>
    /// Returns 0 when no item is set, the same Id that blank padding cells carry.
    /// </summary>
    public override int GetDataId()
    {
        if(item == null)
        {
            return 0;
        }
        return item.Id;
    }
    
    public override string GetImageName()
    {
        return item.Id.ToString();
    }
   
}
