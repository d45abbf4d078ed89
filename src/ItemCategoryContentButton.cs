/*
 * A base grid cell that shows one item object and its texture, loaded on demand. Initialize stores
 * the object, runs the InitializeUI hook, then uses GetDataId to decide whether the cell is shown.
 * Because the base GetDataId returns 0, a cell whose class does not override it is always hidden.
 * UpdateItemImage compares the current image name and folder against the last ones loaded and
 * fetches the texture through gtFileManager only when they differ. The cell owns that texture and
 * destroys it in FreeTexture and OnDestroy. Clicks reach either itemBtnCallBack through
 * OnClickAction or the handler given to SetData through OnSelectItem.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo.Manager;
using gtUtility;

public class ItemCategoryContentButton : MonoBehaviour {
    [SerializeField] private Image frameImage = null;
    [SerializeField] private Image itemImage = null;
    [SerializeField] private Button frameButton = null;
    [SerializeField] private GameObject loadingIcon = null;
    /// <summary>
    /// The texture loaded for this cell. FreeTexture and OnDestroy destroy it, so no other object
    /// should keep using it.
    /// </summary>
    private Texture2D texture = null;
    protected object itemObj = null;
    public ItemCategoryController.OnClickItemCategoryBtnCallBack itemBtnCallBack = null;
    public ItemCategoryCheckMark itemCheckMark = null;

    public int indexList;
    /// <summary>
    /// Together with oldImageFolder, records which image is currently displayed.
    /// CheckNeedUpdateImage compares against these values, and FreeTexture clears them so the next
    /// check asks for a reload.
    /// </summary>
    public string oldImageName;
    public string oldImageFolder;

	public GameObject baseObject = null;

    public void Initialize(object obj, ItemCategoryController.OnClickItemCategoryBtnCallBack newItemBtnCallBack) {
        itemObj = obj;
        itemBtnCallBack = newItemBtnCallBack;
        InitializeUI();
        // An id of 0 marks an empty slot: the texture is released and the cell is hidden, and the
        // method returns without calling UpdateUI.
        if (GetDataId() == 0) {
            FreeTexture();
            this.gameObject.SetActive(false);
            return;
        } else {
            // When the wanted image differs from the loaded one, the stale texture is freed and
            // the loading icon is shown. Initialize does not start the load itself;
            // UpdateItemImage does.
            if (CheckNeedUpdateImage()) {
                FreeTexture();
                loadingIcon.SetActive(true);
            } else {
                loadingIcon.SetActive(false);
            }
            this.gameObject.SetActive(true);
            UpdateUI();
        }
    }

    void OnDestroy() {
        FreeTexture();
    }

    public void SetIsUpdateImage() {
 
    }

    public void UpdateItemImage() {
        if(!CheckNeedUpdateImage()){
            loadingIcon.SetActive(false);
            return;
        }

        // The name and folder are recorded inside the success callback, so a load that fails
        // leaves them unchanged and the next check still asks for the image. On error the loading
        // icon stays visible.
        GetItemImage(GetImageName(), GetImageFolder(), 
            delegate (Texture2D tex) {
                loadingIcon.SetActive(false);
                oldImageName = GetImageName();
                oldImageFolder = GetImageFolder();
                texture = tex;
                // The sprite is cut from a fixed 300 by 300 region of the texture, with its pivot
                // at the centre.
                itemImage.sprite = Sprite.Create(tex, new Rect(0, 0, 300, 300), Vector2.one * 0.5f);
            }, 
            delegate () {
                loadingIcon.SetActive(true);
            }
        );
    }

    public bool CheckNeedUpdateImage() {
        if(GetDataId() == 0){
            return false;
        }

        // 圖片名及圖片資料夾相同，則不需要更新。
        if(oldImageName == GetImageName() && oldImageFolder == GetImageFolder()){
            return false;
        }

        return true;
    }

    public void FreeTexture() {
        if(texture != null) {
            // The remembered name and folder are cleared only when a texture actually existed.
            oldImageName = string.Empty;
            oldImageFolder = string.Empty;
            Destroy(texture);
            texture = null;
        }
    }

    public void SetItemBtnCallBack(ItemCategoryController.OnClickItemCategoryBtnCallBack newItemBtnCallBack) {
        itemBtnCallBack = newItemBtnCallBack;
    }

    public void OnClickAction() {
        if (itemBtnCallBack != null) {
            itemBtnCallBack(this);
        }
    }

    public void UpdateChecked(bool isChecked) {
        if (isChecked == false) {
            // The frame borrows sprites from the button's sprite state: the disabled sprite when
            // unchecked and the pressed sprite when checked. itemCheckMark is used below without a
            // null check, so it must be assigned.
            frameImage.sprite = frameButton.spriteState.disabledSprite;
        } else {
            frameImage.sprite = frameButton.spriteState.pressedSprite;
        }
        this.itemCheckMark.SetCheck(isChecked);
    }

    public object GetItemObj() {
        return itemObj;
    }

    /// <summary>
    /// 取得圖片名稱。\n
    /// 通常不會被其它更新，只會被這裡更新。\n
    /// 但也考慮的其它情況的風險。
    /// </summary>
    /// <returns></returns>
    public virtual string GetImageName() {
        // By default the image name is the GameObject's name.
        return this.name;
    }

    public void SetCheckMarkVisible(bool visible = true) {
        if (itemCheckMark != null) {
            itemCheckMark.gameObject.SetActive(visible);
        }
    }

    public void SetCheckMarkInvisible() {
        if (itemCheckMark != null) {
            itemCheckMark.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 子類實作：初始化UI
    /// </summary>
    public virtual void InitializeUI() {

    }

    /// <summary>
    /// 取得圖片。\n
    /// 此方法由顯示 Item 的 UI 類中呼叫。
    /// </summary>
    /// <param name="picName"></param>
    /// <param name="imageFolder"></param>
    /// <param name="onComplete"></param>
    /// <param name="onError"></param>
    public virtual void GetItemImage(string picName, string imageFolder, System.Action<Texture2D> onComplete, System.Action onError = null, string fileFormat = ".png") {
		// Only onComplete is wrapped. onError and fileFormat are passed straight through, and
		// onError defaults to null.
		gtFileManager.LoadExternalTexture(imageFolder, picName, (Texture2D obj) => {
			onComplete(obj);
		}, onError, fileFormat);
	}

    /// <summary>
    /// 子類實作：更新 UI
    /// </summary>
    public virtual void UpdateUI() {

    }

    public virtual string GetImageFolder() {
        return "Avatar";
    }

    public virtual int GetDataId() {
        return 0;
    }

	#region non-generic
	private System.Action<ItemCategoryContentButton> _onClickItem;
	/// <summary>
	/// Initialize is passed null here, so itemBtnCallBack is cleared and OnClickAction does
	/// nothing. Clicks must go through OnSelectItem to reach onClickItem.
	/// </summary>
	public void SetData(int index, object objectData, System.Action<ItemCategoryContentButton> onClickItem) {
		indexList	 = index;
		_onClickItem = onClickItem;

		Initialize(objectData, null);
	}

	public void UpdateItem() {
	}

	public void OnSelectItem() {
		if(_onClickItem != null) {
			_onClickItem(this);
		}
	}
	#endregion
}
