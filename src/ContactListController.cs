/*
 * Drives a scrolling list of contact rows from a list of relation records, giving each row its
 * record, a ContactMode and four click callbacks. InitData stores the data and callbacks,
 * activates the shield while the base list builds one row per record, then selects the first row
 * after a short delay when no invite callback was given. RemoveItem and ReloadMyList swap in new
 * data and let the base list rebuild or rebind rows. UpdateItemInfo fills each row and highlights
 * the one whose index equals ContactsHudController's selectedIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContactListController : ListController
{
    ContactMode _mode;
    List<KwPlayerRelationDataModel> _lstData;
    private System.Action<ContactsContentController> _onClickFollow;
    private System.Action<ContactsContentController> _onClickUnFollow;
    private System.Action<ContactsContentController> _onSelectPlayer;
    private System.Action<ContactsContentController> _onClickInvite;
    [SerializeField]
    private GameObject shield;
    public void InitData(ContactMode mode, List<KwPlayerRelationDataModel> lstData, System.Action<ContactsContentController> onClickFollow, System.Action<ContactsContentController> onClickUnFollow, System.Action<ContactsContentController> onSelectPlayer, System.Action<ContactsContentController> onClickInvite = null)
    {
        // The shield object is active only while the rows are being created and is hidden again
        // once InitWithTotalElement returns.
        shield.SetActive(true);
        this._lstData = lstData;
        _mode = mode;
        _onClickFollow = onClickFollow;
        _onClickUnFollow = onClickUnFollow;
        _onSelectPlayer = onSelectPlayer;
        _onClickInvite = onClickInvite;


        // 最初に１つのオブジェクトだけ初期化して、該当オブジェクトのサイズを参照する。
        // そのサイズ情報を元に、総数分のオブジェクトをリストに出現させる
        this.InitWithTotalElement(lstData.Count);
        shield.SetActive(false);

        // Auto-selection runs only for lists built without an invite callback; picker lists start
        // with no row selected.
        if(onClickInvite == null)
        {
            ForceSelectPlayer(0.2f);
        }
    }

    /// <summary>
    /// After time seconds, runs the first row's own select handler, or clears the HUD's contents
    /// when the list has no rows.
    /// </summary>
    void ForceSelectPlayer(float time = 0.3f)
    {
        StartCoroutine(WaitForSomeSeconds(time, () => 
        {
            if (lstItems.Count > 0)
            {
                // Reset before the handler runs, so UpdateItemInfo highlights nothing until the
                // handler sets a new index.
                ContactsHudController.Instance.selectedIndex = -1;
                var itemObj = lstItems[0].gameObject;

                var script = itemObj.GetComponent<ContactsContentController>();
                script.OnSelectPlayer();
            }
            else
            {
                ContactsHudController.Instance.RemoveCurrentContents();
            }
         
        }));
    }

    /// <summary>
    /// newData is expected to already lack the removed record; its count becomes the new total, and
    /// the shield stays up until the base removal reports completion.
    /// </summary>
    public void RemoveItem(int index, List<KwPlayerRelationDataModel> newData)
    {
        shield.SetActive(true);
        _lstData = newData;
        this.RemoveObjectAtIndex(index, this._lstData.Count, () => 
        {
            shield.SetActive(false);
            ForceSelectPlayer(0);
        });

    }

    public void ReloadMyList(List<KwPlayerRelationDataModel> lstNewData)
    {
        // The total changes only when the counts differ; with equal counts the existing rows are
        // just rebound.
        if(_lstData.Count != lstNewData.Count)
        {
            this.UpdateTotalElement(lstNewData.Count);
        }
        // The new list is stored before ReloadData so UpdateItemInfo reads from it.
        _lstData = lstNewData;
        ReloadData(false);
    }

    public override void InitWithTotalElement(int total)
    {
        base.InitWithTotalElement(total);
    }

    /// <summary>
    /// 各オブジェクト作成後に、データの更新処理を行う
    /// </summary>
    public override void UpdateItemInfo(int index, GameObject objItem)
    {
        base.UpdateItemInfo(index, objItem);
        // Rows past the end of the data keep whatever they showed before.
        if(index < _lstData.Count)
        {
            var data = _lstData[index];
            var script = objItem.GetComponent<ContactsContentController>();
            script.SetData(index, _mode, data, _onClickFollow, _onClickUnFollow, _onSelectPlayer, _onClickInvite);
            // Every row is reset to unselected first, so a row loses its highlight when
            // selectedIndex moves elsewhere.
            script.UpdateSelectedState(false);

            if(_onClickInvite == null && ContactsHudController.Instance.selectedIndex == index)
            {
                script.UpdateSelectedState(true);
            }
            objItem.name = "ContactItem " + index;
        }
    }

    /// <summary>
    /// Waits the given seconds, then runs onFinish if one was supplied.
    /// </summary>
    IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);
        if(onFinish != null )
        {
            onFinish();
        }
    }
}
