/*
 * Shows one player's timeline in a sliding panel with follow and unfollow buttons.
 * ShowFriendTimeline fetches the player record unless playerData already holds that id. UpdateUI
 * then loads the player's feed, sets the name and avatar, and derives the relationship from a
 * cached following list of the current user. Like, detail, reply and player-name taps come back
 * through callbacks given to FeedListController and FeedDetailController; a name tap reopens this
 * same panel for that player without animation. Follow changes only local state, and unfollow does
 * so after the contact popup's OK callback; both update the cache entry at iCurrentIndex, which
 * IsMutualUser sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class FeedFriendTimelineController : MonoBehaviour
{
	[SerializeField]
	private GameObject _baseObject;

	[SerializeField]
	private GameObject _alpha;

	[SerializeField]
	private FeedListController _feedListCtrl;

	[SerializeField]
	private FeedDetailController _feedDetailCtrl;

	private BleepUIController _bleepUIController;
	[SerializeField]
	private GameObject bleepPrefab;

	[SerializeField]
	private GameObject _commonPopupPrefab;

	private CommonPopupController _commonPopupCtrl;

	[SerializeField]
	private GameObject _unFollowPopupPrefab;

	private ContactPopupController _contactPopupCtrl;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Button _btnUnfollow;

	[SerializeField]
	private Button _btnFollow;

	[SerializeField]
	private Image _imgAvata;

	[SerializeField]
	private Text _txtName;

	/// <summary>
	/// Last fetched player; ShowFriendTimeline skips the network request when its UId matches the
	/// requested id.
	/// </summary>
	public KwPlayerDataModel playerData;
	/// <summary>
	/// Only FeedModeAll is assigned in this class; the value is passed through to the list
	/// controller and the feed request.
	/// </summary>
	private FeedMode currentFeedMode;
	private List<KwFeedDataModel> currentListFeedData;
	/// <summary>
	/// Position of the shown player in lstCacheFollowingPlayer, or -1 when absent; IsMutualUser
	/// sets it, and the follow and unfollow handlers index the cache with it.
	/// </summary>
	private int iCurrentIndex;
	private PlayerRelationShipEnum currentReleation;
	/// <summary>
	/// Following list of the current user, fetched once and reused while it is not empty; ResetData
	/// empties it so the next open fetches it again.
	/// </summary>
	public List<KwPlayerRelationDataModel> lstCacheFollowingPlayer;

	private void Awake()
	{
		_btnClose.onClick.AddListener (OnCloseView);
		_btnFollow.onClick.AddListener (OnClickFollow);
		_btnUnfollow.onClick.AddListener (OnClickUnFollow);
	}

	/// <summary>
	/// The loading overlay covers the request. On success the player is stored and OnSucess runs;
	/// on a server error or exception the overlay is hidden and a dialog shown, and OnSucess is not
	/// called.
	/// </summary>
	private void GetPlayerInfo(int playerId, Action OnSucess)
	{
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.GetUserInfo(false, playerId, delegate (KwPlayerDataModel player)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			this.playerData = player;
			if (OnSucess != null)
			{
				OnSucess();
			}
		}, delegate (KwServerResponse err)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, delegate (global::System.Exception e)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	public void ShowFriendTimeline(int playerId, bool isShowAnime = true)
	{
		this.currentFeedMode = FeedMode.FeedModeAll;
		// Both buttons start hidden; UpdateButton reveals one only after the relationship check
		// finds the player in the cache.
		this._btnFollow.gameObject.SetActive(false); 
		this._btnUnfollow.gameObject.SetActive(false); 
		this._txtName.text = string.Empty;

		if (isShowAnime)
		{
			// With animation, the panel is placed at y -800 and the detail view hidden before
			// ShowPopup slides it to y 0; without animation the panel keeps its current position.
			this._baseObject.transform.localPosition = new Vector3(this._baseObject.transform.localPosition.x, -800, this._baseObject.transform.localPosition.z);
			this._feedDetailCtrl.gameObject.SetActive(false);
			this.ShowPopup(0.3f, null);
		}

		this._baseObject.SetActive(true);
		this._alpha.SetActive(true);
		// For example, a request for id 42 while playerData holds id 42 reuses it; a null
		// playerData or a different id triggers a fetch first.
		if (playerData == null) 
		{
			GetPlayerInfo (playerId, UpdateUI);
		} 
		else 
		{
			if (playerData.UId != playerId) 
			{
				GetPlayerInfo (playerId, UpdateUI);
			} 
			else 
			{
				UpdateUI ();
			}
		}
	}

	private void UpdateButton()
	{
		// -1 means the player is not in the cached following list, so the buttons keep their
		// hidden state from ShowFriendTimeline.
		if (iCurrentIndex < 0) {
			return;
		}
		this._btnFollow.gameObject.SetActive(false); 
		this._btnUnfollow.gameObject.SetActive(false); 
		// Following or Mutual shows Unfollow; any other relation shows Follow.
		if (currentReleation == PlayerRelationShipEnum.Following || 
			currentReleation == PlayerRelationShipEnum.Mutual) {
			this._btnFollow.gameObject.SetActive(false); 
			this._btnUnfollow.gameObject.SetActive(true); 
		} else {
			this._btnFollow.gameObject.SetActive(true); 
			this._btnUnfollow.gameObject.SetActive(false); 
		}
	}

	private void UpdateUI()
	{
		RemoveCurrentContents ();
		this._txtName.text = playerData.Name;

		this.GetListDataByMode(this.currentFeedMode);
		//Check following
		CheckRelationShip(playerData.UId, (isMutual) =>{
			if (isMutual) {
				currentReleation = PlayerRelationShipEnum.Mutual;
			} else {
				currentReleation = PlayerRelationShipEnum.Following;
			}
			UpdateButton();
		});
		SetPlayerAvata (playerData.UId, playerData.ThumbLast);
	}

	private void SetPlayerAvata(int playerId, uint thumbLast)
	{
		StartCoroutine (PlayerThumbnailManager.Instance.GetThumbnail (playerId.ToString(), thumbLast, (sprite) => {
			if (sprite != null) {
				_imgAvata.sprite = sprite;
			}
		}));
	}

	private void OnCloseView() 
	{
		KwAudioManager.GetInstance().PlayAudioByName ("button_negative");
		// Contents are cleared only after the hide tween ends, so the list stays visible during
		// the slide.
		this.HidePopup (0.3f, () => {
			this.RemoveCurrentContents();
		});
	}

	private void OnClickLike(int index)
	{
		KwAudioManager.GetInstance().PlayAudioByName("exp_get");

		// index refers to currentListFeedData, which ShowListData copies from the same list given
		// to the list controller, so positions line up.
		KwFeedDataModel dt = this.currentListFeedData[index];
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.PostFavorites(dt.Id, delegate (int numFavorite, int plusFan, int friendPlusFan, int myFans)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			// The like flag is flipped locally, while the total comes from the server response.
			dt.IsMyFavorite = !dt.IsMyFavorite;
			dt.TotalFavorite = numFavorite;
			this._feedListCtrl.ReloadMyList(this.currentListFeedData);

			if (this._feedDetailCtrl.gameObject.activeInHierarchy)
			{
				this._feedDetailCtrl.UpdateData(dt);
			}

			//Update number fan
			if (plusFan > 0)
			{
				// The player's total fan count is replaced with myFans only when plusFan is
				// positive.
				KwGameManager.Instance.PlayerInfo.TotalFan = myFans;
			}
		}, delegate (KwServerResponse err)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			// Error code 1000 gets its own dialog; any other server error uses the generic one.
			if (err.ErrorCode == 1000)
			{
				HudController.GetInstance().ShowModalDialog("確認", "自分のつぶやきに「イイネ！」はできません", null, null, "はい");
			}
			else
			{
				HudController.GetInstance().ShowErrorMsgDialog(err);
			}
		}, delegate (global::System.Exception e)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	private void OnClickDetail(int index)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		KwFeedDataModel data = currentListFeedData[index];
		this._feedDetailCtrl.gameObject.SetActive(true);
		// The detail view gets the same like, reply and player callbacks, so a like made there
		// updates both views through OnClickLike; its closing callback just deactivates it.
		this._feedDetailCtrl.ShowDetailWithData(data, index, this.OnClickLike, this.OnClickReply, null, this.OnShowFriendTimeline, delegate()
			{
			}, delegate()
			{
				this._feedDetailCtrl.gameObject.SetActive(false);
			});
	}

	private void OnClickReply(int index)
	{
		KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");

		KwFeedDataModel dt = this.currentListFeedData[index];
		// The reply target string is the current location's name, read from gtGameManager.
		string replyToIdString = pellaNo.Manager.gtGameManager.currentLocation.LocationName;

		// The bleep UI is created from bleepPrefab under the HUD's popupParent on first use. Its
		// close callback destroys it and clears the field, so the next reply creates a new one.
		if (this._bleepUIController == null)
		{
			GameObject bleepObject = HudController.GetInstance().CreateObject(this.bleepPrefab, HudController.GetInstance().popupParent, Vector3.zero);
			this._bleepUIController = bleepObject.GetComponent<BleepUIController>();
		}
		// After a successful post, OnBleepSuccess refetches this timeline.
		this._bleepUIController.StartShowAnimation(playerData.UId, true, dt.UId, replyToIdString, new Action (OnBleepSuccess), () => 
			{
				Destroy(this._bleepUIController.gameObject);
				this._bleepUIController = null;
			});
	}

	private void OnShowFriendTimeline(int playerId)
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		// Reopens this panel for the tapped player without the slide, then animates out the detail
		// view if it is open.
		ShowFriendTimeline (playerId, false);
		if (_feedDetailCtrl.gameObject.activeInHierarchy) 
		{
			_feedDetailCtrl.HideAnimation (0.3f,() => {
				_feedDetailCtrl.gameObject.SetActive(false);
			});
		}
	}

	private void OnClickFollow()
	{
		KwAudioManager.GetInstance().PlayAudioByName ("button_positive");
		// Following a player who follows you makes the relation Mutual; otherwise it becomes
		// Following. iCurrentIndex is at least 0 whenever UpdateButton has shown this button.
		if (currentReleation == PlayerRelationShipEnum.Follwer) {
			currentReleation = PlayerRelationShipEnum.Mutual;
			lstCacheFollowingPlayer [iCurrentIndex].IsMutual = true;
		} else {
			currentReleation = PlayerRelationShipEnum.Following;
			lstCacheFollowingPlayer [iCurrentIndex].IsMutual = false;
		}
		UpdateButton ();
	}

	private void OnClickUnFollow()
	{
		KwAudioManager.GetInstance().PlayAudioByName ("button_negative");
		KwPlayerRelationDataModel data = lstCacheFollowingPlayer [iCurrentIndex];
		// State changes only when the popup's OK callback fires: Mutual drops to Follwer and any
		// other relation drops to None, with IsMutual cleared in every branch.
		ShowPopupUnfollow (data, delegate {
			if (currentReleation == PlayerRelationShipEnum.Following) {
				currentReleation = PlayerRelationShipEnum.None;
				lstCacheFollowingPlayer [iCurrentIndex].IsMutual = false;
			} else if (currentReleation == PlayerRelationShipEnum.Mutual){
				currentReleation = PlayerRelationShipEnum.Follwer;
				lstCacheFollowingPlayer [iCurrentIndex].IsMutual = false;
			}
			else
			{
				currentReleation = PlayerRelationShipEnum.None ;
				lstCacheFollowingPlayer [iCurrentIndex].IsMutual = false;
			}
			UpdateButton ();
		});
	}

	private void ShowPopupUnfollow(KwPlayerRelationDataModel data, Action onClickOK)
	{
		KwAudioManager.GetInstance().PlayAudioByName ("button_positive");
		if (_contactPopupCtrl == null) 
		{
			GameObject contactPopupObj = HudController.GetInstance().CreateObject(this._unFollowPopupPrefab, HudController.GetInstance().popupParent, Vector3.zero);
			this._contactPopupCtrl = contactPopupObj.GetComponent<ContactPopupController>();
		}
		// The contact popup is created once from its prefab and reused; it receives the player's
		// name, id and thumbnail plus the OK callback.
		_contactPopupCtrl.ShowPopupWithData (data.Name, data.UId, data.ThumbLast, onClickOK, null);
	}

	private void OnBleepSuccess()
	{
		// After a reply, the whole timeline is refetched with the current mode.
		this.GetListDataByMode(currentFeedMode);
	}

	private void GetListDataByMode(FeedMode mode)
	{
		// The old list is cleared before the request, so a stale feed is not shown while loading.
		RemoveCurrentContents ();
		HudController.GetInstance().LoadingObj.SetActive(true);
		KwSystemManager.Instance.GetTimeLineOfUserId(this.playerData.UId, delegate (List<KwFeedDataModel> feedList)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			this.ShowListData(mode, feedList);
		}, delegate (KwServerResponse err)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, delegate (global::System.Exception e)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	private void ShowListData(FeedMode mode, List<KwFeedDataModel> lstData)
	{
		// Keeps a private copy for the click handlers' index lookups; FeedListController receives
		// the original list.
		this.currentListFeedData = new List<KwFeedDataModel> (lstData);
		this._feedListCtrl.InitData(mode, lstData, this.OnClickLike, this.OnClickDetail,
			this.OnClickReply, null, this.OnShowFriendTimeline);
	}

	private void RemoveCurrentContents()
	{
		this._feedListCtrl.ResetData();
		this._feedListCtrl.ResetListScrollPostion();
		if (currentListFeedData != null) 
		{
			// Only the local copy is cleared; the list held by FeedListController is reset through
			// ResetData.
			this.currentListFeedData.Clear();
		}
	}

	private void ShowPopup(float time, Action onFinish = null)
	{
		// x and z are kept while y slides from -800 to 0.
		Vector3 posTmp = new Vector3 (this._baseObject.transform.localPosition.x, 0, this._baseObject.transform.localPosition.z);
		this._baseObject.transform.localPosition = new Vector3 (this._baseObject.transform.localPosition.x, -800, this._baseObject.transform.localPosition.z);
		HOTween.To(this._baseObject.transform, time, new TweenParms().Prop("localPosition", posTmp)
			.Ease(EaseType.EaseInBack)
			.OnComplete(delegate
				{
					if (onFinish != null)
					{
						onFinish();
					}
				}));
	}

	private void HidePopup(float time, Action onFinish = null)
	{
		// The panel starts at y 0 and slides to -800; the panel and dimmer are deactivated in
		// OnComplete before onFinish runs.
		this._baseObject.transform.localPosition = new Vector3(this._baseObject.transform.localPosition.x, 0, this._baseObject.transform.localPosition.z);
		Vector3 posTmp = new Vector3 (this._baseObject.transform.localPosition.x, -800, this._baseObject.transform.localPosition.z);
		HOTween.To(this._baseObject.transform, time, new TweenParms().Prop("localPosition", posTmp)
			.Ease(EaseType.EaseOutBack)
			.OnComplete(delegate
				{
					this._alpha.SetActive(false);
					this._baseObject.SetActive(false);
					if (onFinish != null)
					{
						onFinish();
					}
				}));
	}

	private void CheckRelationShip(int userId, Action<bool>OnFinish)
	{
		// The cache is fetched when it is null or empty. On a failed fetch OnFinish never runs, so
		// the follow buttons stay hidden.
		if (lstCacheFollowingPlayer == null || lstCacheFollowingPlayer.Count == 0) 
		{
			HudController.GetInstance().LoadingObj.SetActive(true);
			// The fetch uses the current user's id, while the lookup uses userId, the shown player.
			KwSystemManager.Instance.GetFollowingOfUserId (KwGameManager.Instance.PlayerInfo.UId, delegate(List<KwPlayerRelationDataModel> lst) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				// The result is copied into a new list that this controller owns and mutates.
				lstCacheFollowingPlayer = new List<KwPlayerRelationDataModel>(lst);
				bool isMutual = IsMutualUser (userId);
				OnFinish (isMutual);
			}, delegate (KwServerResponse err) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowErrorMsgDialog(err);
			}, delegate (Exception e) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowExceptionMsgDialog(e);
			});
		} 
		else 
		{
			bool isMutual = IsMutualUser (userId);
			OnFinish (isMutual);
		}
	}

	/// <summary>
	/// Returns the matching entry's IsMutual flag and records its position; for example, a cache
	/// holding ids [5, 9, 12] with userId 9 yields iCurrentIndex 1, while an absent id yields false
	/// and -1.
	/// </summary>
	private bool IsMutualUser(int userId)
	{
		bool ret = false;
		iCurrentIndex = -1;
		for (int i = 0; i < lstCacheFollowingPlayer.Count; i++) 
		{
			KwPlayerRelationDataModel it = lstCacheFollowingPlayer [i];
			if (it.UId == userId) {
				ret = it.IsMutual;
				iCurrentIndex = i;
				break;
			}
		}
		return ret;
	}

	public void ResetData()
	{
		// Emptying the list is enough, because CheckRelationShip refetches whenever Count is 0.
		if (lstCacheFollowingPlayer != null) 
		{
			lstCacheFollowingPlayer.Clear ();
		}
	}

	private void OnDestroy()
	{
		if (lstCacheFollowingPlayer != null) 
		{
			lstCacheFollowingPlayer.Clear ();
		}
		_btnClose.onClick.RemoveListener (OnCloseView);
		_btnFollow.onClick.RemoveListener (OnClickFollow);
		_btnUnfollow.onClick.RemoveListener (OnClickUnFollow);
		if (_bleepUIController != null) 
		{
			// The bleep UI was created under the HUD's popupParent, so it is destroyed explicitly
			// along with this controller.
			Destroy (_bleepUIController.gameObject);
			_bleepUIController = null;
		}
	}
}
