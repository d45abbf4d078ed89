/*
 * A list row that shows an integer in two labels. When its button is pressed, it passes indexRow,
 * the row index set by ListController, to the delete callback. The button listener is added once
 * in Awake, and SetData only replaces the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MyCustomeItemController : ListItemController {

    [SerializeField]
    Button btnDelete;

    //Callback when delete button is clicked
    public Action<int> _onClickDelete;

    [SerializeField]
    Text lbl;
    [SerializeField]
    Text lblContent;

    int _myVal = 0;

    void Awake()
    {
        btnDelete.onClick.AddListener(OnClickDelete);
    }

    //Update all information in item
    public void SetData(int val, Action<int> onDelete)
    {
        _myVal = val;
        lbl.text = _myVal.ToString();
        lblContent.text = "Content " + _myVal;

        _onClickDelete = onDelete;

        name = "Item " + _myVal;
    }

    void OnClickDelete()
    {
        if (_onClickDelete != null)
        {
            _onClickDelete(indexRow);
        }
    }
}
