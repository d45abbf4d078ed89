/*
 * A sample list backed by a list of integers. The debug Init button builds it with the values 1000
 * to 1999. A pull on either bar adds values at the front or the back, reloads the rows and
 * releases the bar that asked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyCustomeListController : ListController
{
    [SerializeField]
    bool isDebug = false;

    int iTotalElement = 0;

    //Contain all data in list
    List<int> _lstData;

    void OnGUI()
    {
        if (isDebug)
        {
            if (GUI.Button(new Rect(0, 0, 100, 80), "Init List"))
            {
                iTotalElement = 1000;   //Total count

                _lstData = new List<int>();
                for (int i = 0; i < iTotalElement; i++)
                {
                    _lstData.Add(i + iTotalElement);
                }

                InitWithTotalElement(_lstData.Count);
            }

            if (GUI.Button(new Rect(100, 0, 100, 80), "Reload data"))
            {
                ReloadData();
            }
        }
    }

    //Make new list
    public void ReloadMyList(List<int> lstNewData)
    {
        // Only a change in count resizes the content. _lstData must already be set, for example by
        // the Init button, or this line throws.
        if (_lstData.Count != lstNewData.Count)
        {
            UpdateTotalElement(lstNewData.Count);
        }

        _lstData = lstNewData;

        ReloadData();
    }

    //Delegate from updatebar to get more data
    public override void LoadMoreData(bool isLoadLastest)
    {
        base.LoadMoreData(isLoadLastest);

        List<int> lst = new List<int>(_lstData);

        // Adds iTotalElement values from 0 to iTotalElement - 1. When loading latest, each value
        // is inserted at 0, so for three values the front becomes 2, 1, 0 ahead of the old data.
        for(int i = 0; i < iTotalElement;i++)
        {
            if (isLoadLastest)
            {
                lst.Insert(0, i);
            }
            else
            {
                lst.Add(i);
            }
        }

        if (isLoadLastest)
        {
            // The list is reloaded first; then UpdateDataFinish gives the header's ScrollRect its
            // content back and resets the bar.
            ReloadMyList(lst);

            //Stop cap nhat
            updateHeaderObject.UpdateDataFinish();
        }
        else
        {
            ReloadMyList(lst);

            //Stop cap nhat
            updateBottomObject.UpdateDataFinish();
        }
    }

    public override void InitWithTotalElement(int total)
    {
        base.InitWithTotalElement(total);
    }

    //Implement function to update item information
    public override void UpdateItemInfo(int indexRow, GameObject objItem)
    {
        if (indexRow < _lstData.Count)
        {
            MyCustomeItemController item = objItem.GetComponent<MyCustomeItemController>();

            item.name = "item";
        }
    }

    void OnClickDelete(int index)
    {
        // The data is removed before the call so that the new count passed to RemoveObjectAtIndex
        // matches it.
        _lstData.RemoveAt(index);

        RemoveObjectAtIndex(index, _lstData.Count, () =>
        {

        });
    }
}
