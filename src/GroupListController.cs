/*
 * Shows a flat list of integers as rows of several cells on top of the row-recycling
 * ListController, and logs which cell of which row is selected. SetListData stores the data and
 * sets the row count. Each recycled row then gets the whole list through UpdateItemInfo and takes
 * its own slice by row index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupListController : ListController {

    [SerializeField]
    bool isDebug = false;

    int iTotalElement = 0;

    List<int> listData = new List<int>();

    public int numberItemInLine = 3;

    void OnGUI()
    {
        if (isDebug)
        {
            if (GUI.Button(new Rect(0, 0, 100, 80), "Init List"))
            {
                iTotalElement = 14;

                List<int> lstData = new List<int>();
                for (int i = 0; i < iTotalElement; i++)
                {
                    lstData.Add(i);
                }

                SetListData(lstData);
            }

            if (GUI.Button(new Rect(100, 0, 100, 80), "Reload data"))
            {
                ReloadData();
            }
        }
    }

    public void SetListData(List<int> lstData)
    {
        // Initialises one row per numberItemInLine items of lstData.
        listData = lstData;
        iTotalElement = lstData.Count;
        // Rounds up. For example, 14 items at 3 per line gives (14 + 2) / 3 = 5 rows, and the last
        // row holds two items.
        InitWithTotalElement((iTotalElement + numberItemInLine - 1) / numberItemInLine);


    }

    public override void UpdateItemInfo(int indexRow, GameObject objItem)
    {
        objItem.GetComponent<GroupListItemController>().SetData(listData, OnSelectItemAtIndex);
    }

    void OnSelectItemAtIndex(GroupListItemController groupItem, CellItemController cellItem)
    {
        Debug.Log("Line " + groupItem.indexRow + " Select Item index " + cellItem.indexList);
    }
}
