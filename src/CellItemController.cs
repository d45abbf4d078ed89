/*
 * Stores a cell's position in the flat data list and passes the cell to the callback given by
 * SetData on selection. OnSelectItem does nothing until SetData has run.
 */
using UnityEngine;

public class CellItemController : MonoBehaviour {

    public GameObject baseObject;

    System.Action<CellItemController> _onClickItem;

    public int indexList = 0;

    public void SetData(int index, System.Action<CellItemController> onClickItem)
    {
        indexList = index;
        _onClickItem = onClickItem;
    }	
	
    public void UpdateItem()
    {

    }

    public void OnSelectItem()
    {
        if (_onClickItem != null)
        {
            _onClickItem(this);
        }
    }
}
