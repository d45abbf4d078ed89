using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame of the item lists of the customize, shop, gift and first-avatar screens: the item type
/// tabs (avatar, interior), the category tabs, the item list, the explain line, the gacha banner
/// row and the close button. The screen that owns it fills the list through the list's callbacks
/// and reads the current item type and tab from here.
/// </summary>
public class ItemCategoryController : MonoBehaviour
{
	public delegate void OnClickItemCategoryBtnCallBack(ItemCategoryContentButton button);

	[SerializeField]
	private ItemCategoryContentListController contentListController;

	[SerializeField]
	private Text itemExplainText;

	// Item type tabs
	[SerializeField]
	private GameObject avatarTypeTab;
	[SerializeField]
	private GameObject interiorTypeTab;

	// Gacha banners laid over the list's first row and, for the second one, its last row
	[SerializeField]
	private BannerAD mainBannerAD;
	[SerializeField]
	private BannerAD subBannerAD;

	/// <summary>
	/// How far the list moves down when SetContentGridSpace asks for room above it.
	/// </summary>
	[SerializeField]
	private float gridSpaceHeight = 80f;

	private string nowItemType = ItemType.Avatar;
	private string nowCategoryTabType;
	private bool isCategoryUpdating;
	private bool isShowBanner;
	private bool isShowSubBanner;

	private bool hasListPosition;
	private Vector3 listDefaultPosition;

	private Action onClickCloseButtonCallBack;
	private Action<string> onClickItemTypeTabCallBack;

	/// <summary>
	/// Starts on the avatar items' first tab, the same tab the list's own Initialize builds.
	/// </summary>
	public void Initialize()
	{
		nowItemType = ItemType.Avatar;
		nowCategoryTabType = ItemCategoryTabTypeManager.Instance.GetFirstTabType(nowItemType);
		isCategoryUpdating = false;
		UpdateItemExplain(string.Empty);
	}

	public ItemCategoryContentListController GetContentListController()
	{
		return contentListController;
	}

	public string GetNowItemType()
	{
		return nowItemType;
	}

	public string GetNowCategoryTabType()
	{
		return nowCategoryTabType;
	}

	/// <summary>
	/// Switches to another item type and rebuilds the list on its first tab.
	/// </summary>
	public void ChangeItemType(string itemType)
	{
		string tabType = ItemCategoryTabTypeManager.Instance.GetFirstTabType(itemType);
		if (tabType == null)
		{
			return;
		}
		nowItemType = itemType;
		nowCategoryTabType = tabType;
		UpdateItemExplain(string.Empty);
		contentListController.InitalizeContent(nowItemType, nowCategoryTabType);
	}

	/// <summary>
	/// Category tab button: rebuilds the list for the tab. Ignored while the list is being built,
	/// for the tab already shown, and for a tab the current item type does not have.
	/// </summary>
	public void OnClickCategoryTab(string categoryTabType)
	{
		if (isCategoryUpdating || categoryTabType == nowCategoryTabType)
		{
			return;
		}
		if (ItemCategoryTabTypeManager.Instance.GetTabTypeList(nowItemType, categoryTabType) == null)
		{
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("selection");
		nowCategoryTabType = categoryTabType;
		UpdateItemExplain(string.Empty);
		contentListController.InitalizeContent(nowItemType, nowCategoryTabType);
	}

	/// <summary>
	/// Item type tab button: the owning screen decides, through its callback, whether to switch.
	/// </summary>
	public void OnClickItemTypeTab(string itemType)
	{
		if (onClickItemTypeTabCallBack != null)
		{
			onClickItemTypeTabCallBack(itemType);
		}
	}

	public void OnClickCloseButton()
	{
		if (onClickCloseButtonCallBack != null)
		{
			onClickCloseButtonCallBack();
		}
	}

	public void SetOnClickCloseButtonCallBack(Action callBack)
	{
		onClickCloseButtonCallBack = callBack;
	}

	public void SetOnClickItemTypeTabCallBack(Action<string> callBack)
	{
		onClickItemTypeTabCallBack = callBack;
	}

	/// <summary>
	/// Hides the item type tabs other than itemType, for screens that list one type only.
	/// </summary>
	public void HideOtherItemTypeTab(string itemType)
	{
		avatarTypeTab.SetActive(itemType == ItemType.Avatar);
		interiorTypeTab.SetActive(itemType == ItemType.Interior);
	}

	/// <summary>
	/// Set while the owning screen builds the list; the category tabs do nothing meanwhile.
	/// </summary>
	public void SetCategoryIsUpdating(bool isUpdating)
	{
		isCategoryUpdating = isUpdating;
	}

	public bool GetCategoryIsUpdating()
	{
		return isCategoryUpdating;
	}

	public void UpdateItemExplain(string explain)
	{
		itemExplainText.text = explain;
	}

	/// <summary>
	/// Shows the gacha banner over the list's first row (isShowBanner), and a second one over its
	/// last row (isShowSubBanner). While they show, the owning screens keep those rows empty.
	/// </summary>
	public void SetBannerView(bool isShowBanner, bool isShowSubBanner)
	{
		this.isShowBanner = isShowBanner;
		this.isShowSubBanner = isShowBanner && isShowSubBanner;
		mainBannerAD.gameObject.SetActive(isShowBanner);
		subBannerAD.gameObject.SetActive(isShowBanner && isShowSubBanner);
		if (isShowBanner)
		{
			mainBannerAD.Initialize(0);
			if (isShowSubBanner)
			{
				subBannerAD.Initialize(1);
			}
		}
	}

	public bool IsToSetBannerAD()
	{
		return isShowBanner;
	}

	/// <summary>
	/// Lays the banners over the list's first and last rows, so they scroll with the list. Rows
	/// sit cellSize apart downwards; the list's layout is cellSize times the row count tall.
	/// </summary>
	public void SetBannerPos()
	{
		Transform rowParent = contentListController._parent.transform;
		mainBannerAD.transform.SetParent(rowParent);
		mainBannerAD.transform.localScale = Vector3.one;
		mainBannerAD.transform.localPosition = Vector3.zero;

		if (isShowSubBanner)
		{
			float cellSize = contentListController.cellSize;
			int rows = Mathf.RoundToInt(contentListController._imgListLayout.rectTransform.sizeDelta.y / cellSize);
			subBannerAD.transform.SetParent(rowParent);
			subBannerAD.transform.localScale = Vector3.one;
			subBannerAD.transform.localPosition = new Vector3(0f, -cellSize * Mathf.Max(rows - 1, 0), 0f);
		}
	}

	/// <summary>
	/// With isSpace the list moves down gridSpaceHeight to leave room above it (the shop's cart
	/// bar); otherwise it sits at its designed place.
	/// </summary>
	public void SetContentGridSpace(bool isSpace)
	{
		if (!hasListPosition)
		{
			listDefaultPosition = contentListController.transform.localPosition;
			hasListPosition = true;
		}
		contentListController.transform.localPosition = listDefaultPosition + (isSpace ? Vector3.down * gridSpaceHeight : Vector3.zero);
	}
}
