/*
 * A recycled row that builds three cell instances on first use. On each SetData it shows the cells
 * whose data index is in range and passes a cell's selection up to the listener together with this
 * row. indexRow is set by the base list before UpdateItemInfo, and it decides which slice of the
 * data the row covers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GroupListItemController : ListItemController {

    [SerializeField]
    GameObject prefab;

    [SerializeField]
    GameObject parent;

    List<CellItemController> lstCell;

    int baseIndex = 0;

    System.Action<GroupListItemController, CellItemController> _onSelectCell;

    public void SetData(List<int> lstData, System.Action<GroupListItemController, CellItemController> onSelectCell)
    {
        // Init runs only while no cells exist, so a reused row keeps its three instances.
        if (lstCell == null || lstCell.Count == 0)
        {
            Init();
        }

        _onSelectCell = onSelectCell;

        // For example, row 4 starts at data index 12; with 14 items its cells get 12 and 13 and
        // the third cell is hidden.
        baseIndex = 3 * indexRow;

        for (int i = 0; i < 3;i++)
        {
            CellItemController currentItem = lstCell[i];
            // Cells past the end of lstData are hidden here.
            if (baseIndex < lstData.Count)
            {
                currentItem.baseObject.SetActive(true);
                currentItem.SetData(baseIndex, OnSelectItemAtIndex);
                baseIndex++;
            }
            else
            {
                currentItem.baseObject.SetActive(false);
            }
        }
    }

    void Init()
    {
        if (lstCell == null)
        {
            lstCell = new List<CellItemController>();
        }

        // The three cells sit at x = -190, 0 and 190 in the parent's local space.
        float startX = -190;
        float startY = 0;
        float startZ = 0;
        float paddingX = 190;

        for (int i = 0; i < 3; i++)
        {
            var obj = CreateObject(prefab, parent, new Vector3(startX, startY, startZ));
            CellItemController item = obj.GetComponent<CellItemController>();
            item.baseObject.SetActive(false);
            lstCell.Add(item);            
            startX += paddingX;
        }
    }

    /// <summary>
    /// Wraps the cell callback so the listener also learns which row the cell belongs to.
    /// </summary>
    void OnSelectItemAtIndex(CellItemController cellItem)
    {
        if (_onSelectCell != null)
        {
            _onSelectCell(this, cellItem);
        }
    }

    public void UpdateItem()
    {

    }

    //Hàm khởi tạo một object (hoặc instantiate một object) từ object gốc (source)
    public GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 pos)
    {
        var obj = Instantiate(prefab) as GameObject;
        obj.transform.SetParent(parent.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = pos;

        return obj;
    }
}
