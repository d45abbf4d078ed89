/*
 * A scrolling grid built on ListController, where each row is an
 * ItemCategoryGroupListItemController holding numberItemInLine buttons. The owner supplies the
 * data through delegates: an item count, an item getter, a button initializer and generate/update
 * hooks. InitalizeContent and UpdateContent only forward to those hooks. SetListData turns the
 * item count into a row count, rounding up, and passes it to InitWithTotalElement. UpdateItemInfo
 * hands each row the same delegates and the button prefab. So the length and item callbacks must
 * be set before SetListData and before any row is filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCategoryContentListController : ListController {
    public delegate ItemCategoryContentButton CreateButtonCallBack();
    public delegate int GetItemDataLengthCallBack();
    public delegate object GetItemDataCallBack(int index);
    public delegate void InitButtonCallback(ItemCategoryContentButton button);
    public delegate void UpdateButtonCallback(ItemCategoryContentButton button);
    public delegate void GenerateContentItemCallBack(ItemCategoryContentListController contentListController, string itemType,string categoryTabType);
    public delegate void UpdateContentItemCallBack(ItemCategoryContentListController contentListController);

    private GenerateContentItemCallBack generateContentItemCallBack;
    private UpdateContentItemCallBack updateContentItemCallBack;
    private GetItemDataCallBack getItemDataCallBack;
    private GetItemDataLengthCallBack getItemDataLengthCallBack;
    private InitButtonCallback initButtonCallback;

    /// <summary>
    /// The number of columns per row. The row count in SetListData and the padding in
    /// GetListAlignmentExtraAdd both use it. It must be positive, because 0 throws
    /// DivideByZeroException there.
    /// </summary>
    public int numberItemInLine = 3;
    private List<ItemCategoryContentButton> buttonList = null;
    private int iTotalElement = 0;
    [SerializeField] private bool isDebug;
    List<object> _lstData;
	GameObject buttonPrefab;

    public void Initialize() {
        // Uses a fixed item type and tab type. Nothing happens unless the generate callback has
        // been set.
        InitalizeContent("avatar", "hair");
    }

    public void InitalizeContent(string itemType, string categoryTabType) {
        GenerateContent(itemType, categoryTabType);
    }

    public void UpdateContent() {
        if(updateContentItemCallBack != null) {
            updateContentItemCallBack(this);
        }
    }

	public void SetButtonPrefab(GameObject _prefab) {
		buttonPrefab = _prefab;
	}

    public void SetGenerateContentItemCallBack(GenerateContentItemCallBack callBack) {
        generateContentItemCallBack = callBack;
    }

    public void SetUpdateContentItemCallBack(UpdateContentItemCallBack callBack) {
        updateContentItemCallBack = callBack;
    }

    public void SetGetItemDataCallBack(GetItemDataCallBack callBack) {
        getItemDataCallBack = callBack;
    }

    public void SetGetItemDataLengthCallBack(GetItemDataLengthCallBack callBack) {
        getItemDataLengthCallBack = callBack;
    }

    public void SetInitButtonCallback(InitButtonCallback callBack) {
        initButtonCallback = callBack;
    }

    private void GenerateContent(string itemType, string categoryTabType) {
        if (generateContentItemCallBack != null) {
            generateContentItemCallBack (this, itemType, categoryTabType);
        }
    }

    /// <summary>
    /// 每个页签的数据加载完成后回调。尽量这里只做执行一次。
    /// </summary>
    public void SetListData() {
        // This is a ceiling division: with 7 items and 3 per row, 7/3 gives 2, the remainder 1
        // adds a row, and the total is 3. With 0 items the total is 0 rows.
        int total = getItemDataLengthCallBack() / numberItemInLine;
        if(getItemDataLengthCallBack() % numberItemInLine > 0) {
            total += 1;
        }
        this.InitWithTotalElement(total);
    }
    
    public override void UpdateItemInfo(int indexRow, GameObject objItem)
	{
        // The row is filled only when indexRow is below the item count returned by the length
        // callback.
        if(indexRow< getItemDataLengthCallBack()){
            var listItem = objItem.GetComponent<ItemCategoryGroupListItemController>();
            // The row gets the delegates, not the data itself. OnSelectItemAtIndex is passed as
            // its selection handler, along with the prefab set by SetButtonPrefab.
            listItem.SetData(getItemDataCallBack, 
                getItemDataLengthCallBack, 
                initButtonCallback, 
                OnSelectItemAtIndex,
				buttonPrefab);
            listItem.name = "item";
        }
	}

    /// <summary>
    /// 获取列表按钮
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ItemCategoryContentButton GetButton(int id)
    {
        // Scans every row and each of its cells in order and returns the first cell whose
        // GetDataId equals id, or null when none matches.
        ItemCategoryGroupListItemController row = null;
        for (int i = 0; i < this.lstItems.Count; i++)
        {
            row = this.lstItems[i] as ItemCategoryGroupListItemController;
            foreach (var cell in row.lstCell)
            {
                if (id == cell.GetDataId())
                {
                    return cell;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 因为数据源的长度不定。
    /// 而用来显示数据的空间的尺寸是定量的，要去填满整个空间。
    /// 可能会有无数据的空白格子。
    /// </summary>
    /// <param name="total">数据总数</param>
    /// <returns></returns>
    public int GetListAlignmentExtraAdd(int total)
    {
        int cols = numberItemInLine;
        // With 7 items in 3 columns, the remainder is 1, so 2 blank cells complete the last row.
        // With 9 items the result is 0.
        int remainder = total % cols;
        if (remainder == 0){
            return 0;
        }
        else
        {
            return cols - remainder;
        }
    }

    private void OnSelectItemAtIndex(ItemCategoryGroupListItemController groupItem, ItemCategoryContentButton cellItem) {
        // Selection here only logs the row index and the cell's indexList.
        Debug.Log($"Line {groupItem.indexRow} Select Item index {cellItem.indexList}");
    }
}
