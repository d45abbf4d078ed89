using UnityEngine;
using System.Collections.Generic;

public class GroupListController : ListController {

    [SerializeField]
    bool isDebug = false;

    int iTotalElement = 0;

    public int numberItemInLine = 3;

    void OnGUI()
    {
        if (isDebug)
        {
            if (GUI.Button(new Rect(0, 0, 100, 80), "Init List"))
            {
                // 14 items at three per row fill five rows.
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
        // Initialises 100 rows regardless of lstData's length.
        InitWithTotalElement(100);


    }

    public override void UpdateItemInfo(int indexRow, GameObject objItem)
    {
    }

    void OnSelectItemAtIndex(GroupListItemController groupItem, CellItemController cellItem)
    {
        // Logs the row index and the data index of the chosen cell.
        Debug.Log("Line " + groupItem.indexRow + " Select Item index " + cellItem.indexList);
    }
}
