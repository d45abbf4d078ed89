/*
 * Adapts the feed model list to the base ListController. InitData stores the list and the row
 * callbacks and sets the element count, and UpdateItemInfo fills each row object by calling
 * SetData with its index. LoadMoreData asks FeedHudController to refetch the current mode, and
 * finishes the header or bottom update indicator once the fetch succeeds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeedListController : ListController
{
    private List<KwFeedDataModel> _lstData;
    private FeedMode _mode;
    private Action<int> _onClickLike;
    private Action<int> _onClickDetail;
    private Action<int> _onClickReply;
    private Action<int> _onClickDelete;
    private Action<int> _onShowFriendTimeline;

    public void InitData(FeedMode mode, List<KwFeedDataModel> lstData, Action<int> onClickLike, Action<int> onClickDetail, Action<int> onClickReply, Action<int> onClickDelete, Action<int> onShowFriendTimeline)
    {
        _lstData = lstData;
        _mode = mode;
        _onClickLike = onClickLike;
        _onClickDetail = onClickDetail;
        _onClickReply = onClickReply;
        _onClickDelete = onClickDelete;
        _onShowFriendTimeline = onShowFriendTimeline;
        InitWithTotalElement(lstData.Count);
    }

    /// <summary>
    /// isLoadNew chooses which indicator to finish: true for the header, false for the bottom. Both
    /// paths refetch the whole timeline.
    /// </summary>
    public override void LoadMoreData(bool isLoadNew)
    {
        FeedHudController.Instance.GetListDataByMode(_mode, delegate()
            {
                if (isLoadNew)
                {
                    updateHeaderObject.UpdateDataFinish();
                }
                else
                {
                    updateBottomObject.UpdateDataFinish();
                }
            }
        );
    }

    /// <summary>
    /// The element count is updated only when it changed. A like keeps the count, so it goes
    /// straight to ReloadData; for example, 20 items before and after skips UpdateTotalElement.
    /// </summary>
    public void ReloadMyList(List<KwFeedDataModel> lstNewData)
    {
        if (_lstData.Count != lstNewData.Count)
        {
            UpdateTotalElement(lstNewData.Count);
        }
        _lstData = lstNewData;
        ReloadData(false);
    }

    /// <summary>
    /// newData must already lack the removed item. Its count is passed as the new total, so 20 rows
    /// become 19.
    /// </summary>
    public void RemoveItem(int index, List<KwFeedDataModel> newData)
    {
        _lstData = newData;
        RemoveObjectAtIndex(index, _lstData.Count, delegate()
            {

            }
        );
    }

    public override void InitWithTotalElement(int total)
    {
        base.InitWithTotalElement(total);
    }

    public override void UpdateItemInfo(int index, GameObject objItem)
    {
        base.UpdateItemInfo(index, objItem);

        // Indices beyond the stored data leave the row object unfilled.
        if (index < _lstData.Count)
        {
            KwFeedDataModel data = _lstData[index];

            FeedContentController go = objItem.GetComponent<FeedContentController>();
            go.SetData(index, data, _onClickLike, _onClickDetail, _onClickReply, _onClickDelete, _onShowFriendTimeline);

            objItem.name = "FeedItem" + index;
        }
    }
}
