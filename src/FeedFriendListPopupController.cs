/*
 * Runs the popup where the user picks up to five friends as recipients. ShowPopupWithData copies
 * the friend list, optionally preselects a reply target, moves selected users to the top, hands
 * the list to FeedFriendListController and slides the panel in. Typing in the search field filters
 * by name into a separate list. Row taps toggle membership by UId in _lstSelectedUserId and reload
 * whichever list is shown. OK passes the selection to the caller after the hide animation; the
 * selection persists across openings until ClearInfo. List rows read the static Instance for
 * selection state and sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class FeedFriendListPopupController : MonoBehaviour
{
	[SerializeField]
	private FeedFriendListController _feedFriendListController;

	[SerializeField]
	private GameObject _baseObject;

	[SerializeField]
	private GameObject _alpha;

	[SerializeField]
	private Button _btnOK;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private InputField inputSearchField;

	private Action<List<KwPlayerRelationDataModel>> _onClickOK;

	private Action _onClickClose;

	/// <summary>
	/// Selected users, capped at five when added through OnSelectItem; created on first use and
	/// kept across openings until ClearInfo empties it.
	/// </summary>
	private List<KwPlayerRelationDataModel> _lstSelectedUserId;
	private List<KwPlayerRelationDataModel> lstData;
	/// <summary>
	/// Filtered view of lstData, shown while isSearching is true; OnSelectItem uses that flag to
	/// decide which list a row index refers to.
	/// </summary>
	private List<KwPlayerRelationDataModel> lstSearchResult;

	public Sprite imgBorderSelected;
	public Sprite imgBorderNotSelected;

	public Sprite imgIconSelected;
	public Sprite imgIconNotSelected;

	private bool isSearching = false;

	public static FeedFriendListPopupController Instance { get; set; }

	private void Awake()
	{
		Instance = this;
		_btnOK.onClick.AddListener (OnClickOK);
		_btnClose.onClick.AddListener (OnClickClose);
		inputSearchField.onValueChange.AddListener (OnInputSomething);

		// The panel starts 1000 units below the origin, which is where ShowPopup slides it in
		// from.
		Vector3 offScreenPosition = new Vector3 (0, -1000, 0);
		_baseObject.transform.localPosition = offScreenPosition;
	}

	private void UpdateUserList()
	{
		// On a first opening without a reply target the selection list is only created, so there
		// is nothing to reorder.
		if (_lstSelectedUserId == null) 
		{
			_lstSelectedUserId = new List<KwPlayerRelationDataModel> ();
			return;
		}
		//Move users in list receiver to top
		for (int i = 0; i < lstData.Count; i++) 
		{
			// Removing at i and inserting at 0 keeps the count and shifts items 0..i-1 right by
			// one, so the scan still reaches each later item exactly once. Selected users end at
			// the top in reverse scan order; for example, [A,B,C] with B and C selected becomes
			// [C,B,A].
			KwPlayerRelationDataModel user = lstData [i];
			bool isSelectedIndex = IsSelectedIndex (user.UId);
			if (isSelectedIndex) {
				lstData.RemoveAt (i);
				lstData.Insert (0, user);
			}
		}
	}

	public void ShowPopupWithData(List<KwPlayerRelationDataModel> lstUserInfo,
		KwPlayerRelationDataModel replyToId,
		Action<List<KwPlayerRelationDataModel>> onClickOK, 
		Action onClickClose = null)
	{
		// Works on a copy, so reordering and searching never alter the caller's list.
		lstData = new List<KwPlayerRelationDataModel> (lstUserInfo);
		if (replyToId != null)
		{
			if (_lstSelectedUserId == null) 
			{
				_lstSelectedUserId = new List<KwPlayerRelationDataModel> ();
			}
			// The UId check stops a repeated opening for the same reply target from adding it
			// twice; the target goes to the front of the selection.
			if(!IsSelectedIndex(replyToId.UId))
			{
				_lstSelectedUserId.Insert(0, replyToId);
			}
		}
		UpdateUserList ();
		isSearching = false;
		_onClickOK = onClickOK;
		_onClickClose = onClickClose;
		_alpha.SetActive (true);
		_baseObject.SetActive (true);
		// OnSelectItem is passed down to every row, so each tap returns here with a row index.
		_feedFriendListController.InitData (lstData, OnSelectItem);
		ShowPopup (0.3f);
	}

	private void OnInputSomething(string searchText)
	{
		// An empty search text restores the full list and leaves search mode.
		if (searchText.Equals (string.Empty) || searchText.Length == 0) 
		{
			isSearching = false;
			_feedFriendListController.ReloadMyList (lstData);
			return;
		}
		isSearching = true;

		if (lstSearchResult == null) 
		{
			lstSearchResult = new List<KwPlayerRelationDataModel> ();
		}
		lstSearchResult.Clear ();
		for (int i = 0; i < lstData.Count; i++) 
		{
			KwPlayerRelationDataModel user = lstData [i];
			// string.Contains is an ordinal, case-sensitive substring match; IsHaveUser keeps a
			// UId from appearing twice in the results.
			if (!IsHaveUser (lstSearchResult, user) && user.Name.Contains(searchText)) 
			{
				lstSearchResult.Add (user);
			}
		}
		_feedFriendListController.ReloadMyList (lstSearchResult);
	}

	private bool IsHaveUser(List<KwPlayerRelationDataModel> lstCheck, KwPlayerRelationDataModel userCheck)
	{
		bool hasUser = false;
		for (int i = 0; i < lstCheck.Count; i++) 
		{
			KwPlayerRelationDataModel user = lstCheck[i];
			if (user.UId == userCheck.UId) 
			{
				hasUser = true;
				break;
			}
		}
		return hasUser;
	}

	private void OnClickOK()
	{
		HidePopup (0.3f, delegate
		{
			if (_onClickOK != null) 
			{
				// The caller receives the live selection list, not a copy, so a later ClearInfo
				// also empties any reference the caller keeps.
				_onClickOK(_lstSelectedUserId);
			}
		});
	}

	private void OnClickClose()
	{
		HidePopup (0.3f, delegate
		{
			if (_onClickClose != null) 
			{
				_onClickClose();
			}
		});
	}

	private void OnSelectItem(int index)
	{
		int userId;
		KwPlayerRelationDataModel user = null;
		// The index must be read from the same list the view was last loaded with, which
		// isSearching tracks.
		if (isSearching) 
		{
			user = lstSearchResult [index];
		}
		else
		{
			user = lstData [index];
		}
		userId = user.UId;
		bool isSelectedIndex = IsSelectedIndex (userId);
		if (isSelectedIndex) 
		{
			KwAudioManager.GetInstance ().PlayAudioByName ("selection");
			// Remove matches by UId, since a replyToId entry may be a different object from the
			// one in lstData.
			_lstSelectedUserId.RemoveAll (x => x.UId == userId);
		} 
		else 
		{
			// Adding is allowed only while fewer than five users are selected; a sixth tap plays
			// the error sound and shows a dialog instead.
			if (_lstSelectedUserId.Count < 5) {
				KwAudioManager.GetInstance ().PlayAudioByName ("selection_tap");
				_lstSelectedUserId.Add (user);
			} else {
				KwAudioManager.GetInstance ().PlayAudioByName ("erorr");
				HudController.GetInstance ().ShowModalDialog ("フレンド",
					"あて先は5人までしか選択できません", 
					null, 
					null, 
					"はい");
			}
		}
		// The reload refreshes each row's selection sprites; rows are not reordered here, only
		// when ShowPopupWithData runs.
		if (isSearching) 
		{
			_feedFriendListController.ReloadMyList (lstSearchResult);
		} 
		else 
		{
			_feedFriendListController.ReloadMyList (lstData);
		}
	}

	/// <summary>
	/// Linear scan by UId. The list must already exist, which ShowPopupWithData ensures through
	/// UpdateUserList before any row is bound.
	/// </summary>
	public bool IsSelectedIndex(int userId)
	{
		bool isSelected = false;
		for (int i = 0; i < _lstSelectedUserId.Count; i++) 
		{
			KwPlayerRelationDataModel user = _lstSelectedUserId [i];
			if (user.UId == userId) 
			{
				isSelected = true;
				break;
			}
		}
		return isSelected;
	}

	private void ShowPopup(float time, Action onFinish = null)
	{
		// The panel jumps to 1000 units below the origin, then eases to the origin over time
		// seconds.
		Vector3 offScreenPosition = new Vector3 (0, -1000, 0);
		_baseObject.transform.localPosition = offScreenPosition;

		HOTween.To (_baseObject.transform, time, new TweenParms ().Prop ("localPosition", Vector3.zero).Ease (EaseType.EaseInBack).OnComplete (delegate
		{
			if (onFinish != null)
			{
				onFinish();
			}
		}));
	}

	private void HidePopup(float time, Action onFinish = null)
	{
		_baseObject.transform.localPosition = Vector3.zero;
		Vector3 offScreenPosition = new Vector3 (0, -1000, 0);
		HOTween.To (_baseObject.transform, time, new TweenParms ().Prop ("localPosition", offScreenPosition).Ease (EaseType.EaseOutBack).OnComplete (delegate
		{
			// The panel and dimmer are deactivated only after the slide completes, and only then
			// does the caller's callback run.
			_alpha.SetActive (false);
			_baseObject.SetActive (false);
			if (onFinish != null)
			{
				onFinish();
			}
		}));
	}

	public void ClearInfo()
	{
		if (_lstSelectedUserId != null) 
		{
			_lstSelectedUserId.Clear ();
		}
		// Clears the selection and the list view; lstData and the search state remain until the
		// next ShowPopupWithData.
		_feedFriendListController.ResetData ();
		_feedFriendListController.ResetListScrollPostion ();
	}

	private void OnDestroy()
	{
		Instance = null;
		_btnOK.onClick.RemoveListener (OnClickOK);
		_btnClose.onClick.RemoveListener (OnClickClose);
		inputSearchField.onValueChange.RemoveListener (OnInputSomething);
	}
}
