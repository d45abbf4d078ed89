/*
 * Binds one friend row in the recipient picker. SetData fills the name, mutual marker, rank stars
 * and selection sprites, starts an asynchronous avatar load, and stores the selection callback.
 * Tapping the row's button reports the inherited indexRow through that callback. The selection
 * sprites and the selected state are read from FeedFriendListPopupController.Instance, so that
 * popup must exist before any row is bound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FeedFriendItemController : ListItemController
{
	[SerializeField]
	private Image _imgRankStar;

	[SerializeField]
	private Image _imgRankIndex;

	[SerializeField]
	private Text _txtName;

	[SerializeField]
	private Text _txtLevel;

	[SerializeField]
	private Image _imgAvata;

	[SerializeField]
	private GameObject mutualObject;

	[SerializeField]
	private Image _imgBorderSelectState;

	[SerializeField]
	private Image _imgIconSelectState;

	private Action<int> _onSelectItem;

	[SerializeField]
	private Button _btnItem;

	private void Awake()
	{
		_btnItem.onClick.AddListener (OnSelect);
	}

	public void SetData(KwPlayerRelationDataModel data, Action<int> onSelectItem)
	{
		_onSelectItem = onSelectItem;
		_txtName.text = data.Name;
		// The level text is hidden for every friend row.
		_txtLevel.gameObject.SetActive (false);

		mutualObject.SetActive(data.IsMutual);

		RankingController.Instance.SetStarText(_imgRankStar, _imgRankIndex, (RankingLevelType)(data.Rank));

		// Selection is looked up by UId in the popup's list rather than by row position, so a row
		// keeps its state when search filtering changes indices.
		bool isSelected = FeedFriendListPopupController.Instance.IsSelectedIndex (data.UId);
		UpdateSelectState (isSelected);
		SetPlayerAvata (data.UId, data.ThumbLast);
	}

	private void SetPlayerAvata(int playerId, uint thumbLast)
	{
		// If the fetched sprite is null, the image is left untouched, so a row object bound
		// earlier keeps its previous picture.
		StartCoroutine (PlayerThumbnailManager.Instance.GetThumbnail (playerId.ToString(), thumbLast, (sprite) => {
			if (sprite != null) {
				_imgAvata.sprite = sprite;
			}
		}));
	}

	public void UpdateSelectState(bool isSelected)
	{
		if (isSelected) 
		{
			_imgBorderSelectState.sprite = FeedFriendListPopupController.Instance.imgBorderSelected;
			_imgIconSelectState.sprite = FeedFriendListPopupController.Instance.imgIconSelected;
		} 
		else 
		{
			_imgBorderSelectState.sprite = FeedFriendListPopupController.Instance.imgBorderNotSelected;
			_imgIconSelectState.sprite = FeedFriendListPopupController.Instance.imgIconNotSelected;
		}
	}

	private void OnSelect()
	{
		if (_onSelectItem != null) 
		{
			// indexRow is the position in whichever list the list controller currently shows, so
			// the receiver must resolve it against that same list.
			_onSelectItem (indexRow);
		}
	}

	private void OnDestroy()
	{
		_btnItem.onClick.RemoveListener (OnSelect);
	}
}
