/*
 * Adapts ListController to leaderboard entries. InitData stores the list and row callbacks,
 * creates one element per entry and, 0.3 seconds later, selects the first row. UpdateItemInfo
 * fills each row from _lstData and highlights the one matching
 * LeaderboardController.currentSelectedIndex. ReloadMyList swaps in new data and redraws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardListController : ListController
{
    private List<KwLeaderboardData> _lstData;

    /// <summary>
    /// Handed to every row in UpdateItemInfo.
    /// </summary>
    private System.Action<LeaderboardItemController> _onClickFollow, _onClickUnFollow, _onSelectPlayer;

    [SerializeField] private GameObject shield;

    public void InitData(LeaderBoardMode mode,
                         List<KwLeaderboardData> lstData,
                         System.Action<LeaderboardItemController> onClickFollow,
                         System.Action<LeaderboardItemController> onClickUnFollow,
                         System.Action<LeaderboardItemController> onSelectPlayer)
    {
        shield.SetActive(true);
        _lstData = lstData;

        _onClickFollow = onClickFollow;
        _onClickUnFollow = onClickUnFollow;
        _onSelectPlayer = onSelectPlayer;

        //numbers of topuser event
        int total_val = 100;
        if (lstData.Count < total_val)
        {
            total_val = lstData.Count;
        }

        // The element count equals lstData.Count; an empty list creates no rows and skips the
        // auto-select below.
        InitWithTotalElement(lstData.Count);
        shield.SetActive(false);
        // After 0.3 seconds, lstItems[0] is selected as if clicked, which highlights it and loads
        // its preview through LeaderboardController.
        if (lstData.Count > 0)
        StartCoroutine(WaitForSomeSeconds(0.3f, () =>
        {
            GameObject item = lstItems[0].gameObject;
            LeaderboardItemController itemCtrl = item.GetComponent<LeaderboardItemController>();
            itemCtrl.OnSelectPlayer();
        }
        ));
    }

    public void ReloadMyList(List<KwLeaderboardData> lstNewData)
    {
        // The total changes only when the count differs, for example from 100 to 99; equal counts
        // just redraw.
        if (_lstData.Count != lstNewData.Count)
        {
            UpdateTotalElement(lstNewData.Count);
        }

        _lstData = lstNewData;

        ReloadData(false);
    }


    public override void InitWithTotalElement(int total)
    {
        base.InitWithTotalElement(total);
    }

    public override void UpdateItemInfo(int index, GameObject objItem)
    {
        base.UpdateItemInfo(index, objItem);
        // Indexes past the end of the data are skipped and keep whatever the base call set.
        if (index < _lstData.Count)
        {
            KwLeaderboardData leaderboardData = _lstData[index];

            LeaderboardItemController itemCtrl = objItem.GetComponent<LeaderboardItemController>();
            itemCtrl.SetData(index, leaderboardData, _onClickFollow, _onClickUnFollow, _onSelectPlayer);

            //Update Selected State
            itemCtrl.UpdateSelectedState(false);
            // Each row is first reset to normal, so only the row at currentSelectedIndex ends up
            // highlighted.
            if (index == LeaderboardController.Instance.currentSelectedIndex)
            {
                itemCtrl.UpdateSelectedState(true);
            }
            // Names the object after its index, for example "LeaderboardItem 3".
            objItem.name = "LeaderboardItem " + index;
        }
    }

    IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);

        if (onFinish != null)
        {
            onFinish();
        }
    }
}
