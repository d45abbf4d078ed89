/*
 * Drives one photo booth list item for a PhotoBoothData entry. Initialize stores the data, hides
 * the check box and lets SetView fill the item by category. Background and pose items get their
 * lock, level and buy state from PlayerPhotoBoothDataManager, while character and friend items
 * take names from NPC master data or the manager's friend contacts. UpdateChecked swaps the frame
 * sprite and shows the check box only for those avatar categories. Clicks pass this item and its
 * data to the registered callback, and a texture given to SetImage is destroyed when replaced or
 * when the item is destroyed.
 */
using UnityEngine;

using UnityEngine.UI;

public class PhotoBoothListButtonController : MonoBehaviour {

	[SerializeField]
	private Image frameImage;
	[SerializeField]
	private Button frameButton;

	[SerializeField]
	private Image itemImage;
	[SerializeField]
	private Button checkBoxButton;
    
    private PhotoBoothData data;
    
    public delegate void PhotoBoothItemClickCallBack(PhotoBoothListButtonController button, PhotoBoothData photoBoothdata);
    private PhotoBoothItemClickCallBack clickCallBack;
    
    [SerializeField]
    private GameObject lockObject;
    
    [SerializeField]
    private Text levelText;
    
    [SerializeField]
    private GameObject buyButton;
    
    [SerializeField]
    private StatusIcon statusIcon;
    
    [SerializeField]
    private Text priceText;
    
    [SerializeField]
    private GameObject nameObject;
    
    [SerializeField]
    private Text nameText;
    
    private Texture2D cachedTexture;
    
	public void UpdateChecked(bool isChecked)
	{
        if (!isChecked) {
			// The frame reuses the button's disabled and pressed sprites for the unchecked and
			// checked looks.
			frameImage.sprite = frameButton.spriteState.disabledSprite;
			checkBoxButton.gameObject.SetActive(false);
		} else {
			frameImage.sprite = frameButton.spriteState.pressedSprite;
            
            if (CheckIsShowAvatar()) {
                checkBoxButton.gameObject.SetActive(true);
            }
		}
	}

	public void SetCallBack(PhotoBoothItemClickCallBack callBack)
    {
        clickCallBack = callBack;
    }
    
    public void OnClickButton()
    {
        if (clickCallBack != null) {
            clickCallBack(this, data);
        }
    }
    
    public void Initialize(PhotoBoothData _data)
    {
        data = _data;
		checkBoxButton.gameObject.SetActive(false);
		SetView();
    }
    
    private void SetView()
    {
        switch (data.Category) {
        case PhotoBoothCategory.Background:
            nameText.text = data.Name;
            UpdateButton();
            nameObject.SetActive(true);
            break;   
        case PhotoBoothCategory.Pose:
            UpdateButton();
            nameObject.SetActive(false);
            break;
        case PhotoBoothCategory.Character:
			lockObject.SetActive(false);
			buyButton.SetActive(false);
            nameObject.SetActive(true);
            // Character items look up the NPC by DataID, which InitContactsList sets from the
            // contact's UId.
            nameText.text = KwMasterData.GetNPCDataById(data.DataID).Name;
            break;
        case PhotoBoothCategory.Friend:
			lockObject.SetActive(false);
			buyButton.SetActive(false);
            nameObject.SetActive(true);
            // Depends on InitContactsList having run for Friend, so that the contact can be found.
            nameText.text = PhotoBoothDataManager.Instance.GetKwPlayerRelationDataModel(data.Category, data.DataID).Name;
            break;
        default:
            break;
        }
        // Background and pose items always end with the check box hidden.
        if (!CheckIsShowAvatar()) {
            checkBoxButton.gameObject.SetActive(false);
        }
    }

    public void UpdateButton()
    {
        // The checks run in order: a usable item is never shown locked, and a level-locked item
        // shows the lock even if it could also be bought.
        if (PlayerPhotoBoothDataManager.Instance.CheckCanUse(data)) {
            lockObject.SetActive(false);
            buyButton.SetActive(false);
        } else if (PlayerPhotoBoothDataManager.Instance.CheckLvLocked(data)) {
			lockObject.SetActive(true);
			levelText.text = "Lv " + data.UnlockLevel;
            buyButton.SetActive(false);
        } else if (PlayerPhotoBoothDataManager.Instance.CheckCanToBuy(data)) {
            lockObject.SetActive(false);
            buyButton.SetActive(true);
            priceText.text = data.Price.ToString();
			statusIcon.SetIcon(data.AmountType);
        } else {
			// Reached when none of the three checks holds; the lock and buy objects keep their
			// previous state.
			gtLogger.Log(" UpdateButton error");
        }
    }
    
    public bool CheckIsShowAvatar()
    {
        if (data.Category == PhotoBoothCategory.Character || data.Category == PhotoBoothCategory.Friend) {
              return true;   
        }       
        return false;
    }
    
    public void ClearImage()
	{
		itemImage.sprite = null;
	}
    
    public void SetImage(Sprite image)
    {
        itemImage.sprite = image;
    }
    
    public void SetImage(Texture2D image)
    {
        FreeTexture();
       // Pivot at the center, with a rect covering the whole texture.
       itemImage.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.one * 0.5f);
       // The item now owns this texture: FreeTexture destroys it when another texture is set or
       // when the item is destroyed.
       cachedTexture = image;
    }
    
    private void FreeTexture()
    {
        if (cachedTexture != null) {
            UnityEngine.Object.Destroy(cachedTexture);
        }
    }
    
    void OnDestroy()
    {
        FreeTexture();
    }
}
