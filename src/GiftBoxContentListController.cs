/*
 * Keeps a pool of GiftBoxItemController rows under this transform, one per gift. Initialize grows
 * the pool to at least the gift count and hides every row. It then fills and shows the first rows
 * in list order with the two click handlers, and resets rectObject to the origin. ClearData
 * destroys every pooled row and empties the list, so the next Initialize builds fresh ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Beltelio;
using Deco.Util;

public class GiftBoxContentListController : MonoBehaviour
{
	[SerializeField] 
	private GiftBoxItemController prefab;
	
	[SerializeField]
	private RectTransform rectObject;
	
	List<GiftBoxItemController> lstItems = new List<GiftBoxItemController> ();
	
	public void Initialize(List<KwGiftData> lstGiftData ,
												Action<GiftBoxItemController> OnClickReceiveBtn ,
												Action<GiftBoxItemController> OnClickSendBackBtn )
	{	
		InitializeItemList (lstGiftData.Count);

		//最初のボタンの初期化
		for (int i = 0; i < lstGiftData.Count; ++i)
		{
			var data = lstGiftData[i];
			var con = lstItems[i];
			
			con.Initialize(data ,OnClickReceiveBtn , OnClickSendBackBtn);
            con.gameObject.SetActive(true);
		}

		rectObject.anchoredPosition = new Vector2(0, 0); // 座標初期化

	}
	
	void InitializeItemList (int total)
	{
	/*
		フォルダ増えたり、順番変わったら配列に表示されない事が起きる可能性があるので、
		任意のボタンの挿入、削除などのロジックは組まずに、必要分が足りない場合は足して
		足りてれば全て非表示にして対応する
	*/
		if (lstItems.Count < total) {
			var cnt = total - lstItems.Count;
			for (var i = 0; i < cnt; i++) {
				var con = GameObject.Instantiate (prefab) as GiftBoxItemController;
				// Names come from this loop's counter, so rows added in a later growth start again
				// at "0" and names can repeat.
				con.name= i.ToString();
				con.transform.SetParent (transform);
				con.transform.localScale = Vector3.one;
				
				lstItems.Add(con);
				
			}
		}
		

		for (var i = 0; i < lstItems.Count; i++) {
			var eventBtn = lstItems [i];
			eventBtn.gameObject.SetActive (false);
		}
	}
	
	public List<GiftBoxItemController>GetButtonList()
	{
		return lstItems;
	}

	public void ClearData()
	{
		foreach (var item in lstItems)
		{
			var con = item.gameObject;
			GameObject.Destroy (con);
		}
		lstItems.Clear();
	}
	
}
