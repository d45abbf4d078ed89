using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of an ItemCategoryContentListController: a line of item buttons. Row n shows the items
/// n * perLine to n * perLine + perLine - 1 of the list's data; cells past the end are hidden.
/// </summary>
public class ItemCategoryGroupListItemController : ListItemController
{
	/// <summary>
	/// Parent of the cells; this object when left empty.
	/// </summary>
	[SerializeField]
	private GameObject parent;

	/// <summary>
	/// Cells in a line; the same as the list's numberItemInLine.
	/// </summary>
	[SerializeField]
	private int numberItemInLine = 3;

	/// <summary>
	/// Horizontal distance between cell centres; the line is centred on the row.
	/// </summary>
	[SerializeField]
	private float cellWidth = 190f;

	public List<ItemCategoryContentButton> lstCell = new List<ItemCategoryContentButton>();

	private Action<ItemCategoryGroupListItemController, ItemCategoryContentButton> _onSelectCell;

	public void SetData(ItemCategoryContentListController.GetItemDataCallBack getItemData,
		ItemCategoryContentListController.GetItemDataLengthCallBack getItemDataLength,
		ItemCategoryContentListController.InitButtonCallback initButton,
		Action<ItemCategoryGroupListItemController, ItemCategoryContentButton> onSelectCell,
		GameObject buttonPrefab)
	{
		_onSelectCell = onSelectCell;

		int perLine = numberItemInLine;
		if (lstCell.Count != perLine)
		{
			CreateCells(buttonPrefab, perLine);
		}

		int length = getItemDataLength();
		int baseIndex = indexRow * perLine;
		for (int i = 0; i < perLine; i++)
		{
			ItemCategoryContentButton cell = lstCell[i];
			int dataIndex = baseIndex + i;
			if (dataIndex >= length)
			{
				cell.gameObject.SetActive(false);
				continue;
			}
			// SetData shows or hides the cell by its data; the owner's callback then adds the
			// click handler and check mark, and the picture is loaded last.
			cell.SetData(dataIndex, getItemData(dataIndex), OnSelectItemAtIndex);
			if (initButton != null)
			{
				initButton(cell);
			}
			cell.UpdateItemImage();
		}
	}

	private void CreateCells(GameObject buttonPrefab, int perLine)
	{
		foreach (ItemCategoryContentButton cell in lstCell)
		{
			Destroy(cell.gameObject);
		}
		lstCell.Clear();

		Transform cellParent = parent != null ? parent.transform : transform;
		float startX = -cellWidth * (perLine - 1) * 0.5f;
		for (int i = 0; i < perLine; i++)
		{
			GameObject obj = Instantiate(buttonPrefab);
			obj.transform.SetParent(cellParent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(startX + cellWidth * i, 0f, 0f);
			lstCell.Add(obj.GetComponent<ItemCategoryContentButton>());
		}
	}

	private void OnSelectItemAtIndex(ItemCategoryContentButton cellItem)
	{
		if (_onSelectCell != null)
		{
			_onSelectCell(this, cellItem);
		}
	}
}
