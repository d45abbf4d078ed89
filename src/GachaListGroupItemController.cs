/*
 * Fills one list row with up to three item cells, creating them once and reusing them as the row
 * is recycled, and passes cell selections up to the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GachaListGroupItemController : ListItemController
{
	[SerializeField] GameObject prefab;
	[SerializeField] GameObject parent;

	List<GachaCellItemController> lstCell;
	int baseIndex = 0;
	Action<UnityEngine.UI.Image, GachaItemParam> _onSelectCell;


	public void SetData(List<GachaItemParam> lstData, Action<UnityEngine.UI.Image, GachaItemParam> onSelectCell)
	{
		if (lstCell == null || lstCell.Count == 0)
		{
			this.Init();
		}
		_onSelectCell = onSelectCell;

		// Row r begins at item 3r; with 7 items, row 2 starts at 6 and shows only its first cell.
		baseIndex = 3 * this.indexRow;

		// Hiding all cells first makes sure cells left over from an earlier, fuller row do not
		// stay visible.
		for (int i = 0; i < 3; i++)
		{
			var cell = lstCell[i];
			cell.baseObject.SetActive(false);
		}

		for (int i = 0; i < 3; i++)
		{
			var cell = lstCell[i];

			// baseIndex grows only while items remain, so any cells past the end of the list stay
			// hidden.
			if (baseIndex < lstData.Count)
			{
				cell.baseObject.SetActive(true);
				GachaItemParam data = lstData[baseIndex];
				cell.SetData(baseIndex, data, OnSelectItemAtIndex);
				baseIndex++;
			}
		}
	}

	void Init()
	{
		if (lstCell == null)
		{
			lstCell = new List<GachaCellItemController> ();
		}

        // Three cells are placed at x = -190, 0 and 190 in the parent.
        float posX = -190;
		float posY = 0;
		float posZ = 0;


        float deltaPos = 190;

		for (int i = 0; i < 3; i++)
		{
			GameObject objC = this.CreateObject (prefab, parent, new Vector3(posX, posY, posZ));
			GachaCellItemController cell = objC.GetComponent<GachaCellItemController> ();
			cell.baseObject.SetActive(false);
			lstCell.Add (cell);

			posX += deltaPos;

		}
	}

	void OnSelectItemAtIndex(UnityEngine.UI.Image img, GachaItemParam gachaItem)
	{
		if (_onSelectCell != null) {
			_onSelectCell (img, gachaItem);
		}
	}

	public GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 pos)
	{
		var _loadObject = GameObject.Instantiate (prefab); 
		_loadObject.transform.SetParent (parent.transform);
		// Scale is reset to one so the parent's scale does not enlarge or shrink the cell.
		_loadObject.transform.localScale = Vector3.one;
		_loadObject.transform.localPosition = pos;
		return _loadObject;
	}
}
