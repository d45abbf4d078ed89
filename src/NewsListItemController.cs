/*
 * Displays a single news row: Initialize stores the data and click callback, fills the texts and
 * category tint, and sets the read markers. A click passes this row back to the dialog, which then
 * calls UpdateReadState.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewsListItemController : MonoBehaviour
{
	[SerializeField]
	private Text _txtTime;

	[SerializeField]
	private Text _txtCategory;

	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Image _category;

	[SerializeField]
	private GameObject _newIcon;

	[SerializeField]
	private GameObject _readObject;

	private Action<NewsListItemController> _onClickDetail;

	public KwNewsData newsData;

	public void Initialize(KwNewsData _newsData, Action<NewsListItemController> onClickDetail)
	{
		newsData = _newsData;
		_onClickDetail = onClickDetail;
		_txtTime.text = _newsData.CreatedAt;
		_txtCategory.text = _newsData.Category;
		NewsDialogController.SetCategoryColor(_category, _newsData.CategoryType);
		_txtTitle.text = _newsData.Title;
		// Expired items never show markers. Other items show both markers until their id is in the
		// read set.
		if (!_newsData.IsOverTime)
		{
			bool isRead = NewsDialogController.IsReadNewsOrNot(_newsData.Id);
			_newIcon.SetActive(!isRead);
			_readObject.SetActive(!isRead);
		}
		else
		{
			_newIcon.SetActive(false);
			_readObject.SetActive(false);
		}
	}

	public void UpdateReadState()
	{
		_readObject.SetActive(false);
		_newIcon.SetActive(false);
	}

	public void OnClickDetail()
	{
		if (_onClickDetail != null)
		{
			_onClickDetail(this);
		}
	}
}
