/*
 * Drives the contacts HUD: three tabs (NPC, following, follower) fetch relation lists from
 * KwSystemManager and hand them to ContactListController, whose row callbacks come back here for
 * follow, unfollow and select. Selecting a row runs the UpdateSelectedState coroutine, which shows
 * the gift and visit buttons and moves one of HudController's shared FlashScene avatars under this
 * HUD to show that contact. selectedIndex, _currentLstData and currentRelatedDataModel are the
 * shared selection state; resets send every borrowed FlashScene back to HudController. Bluetooth
 * search, the gift dialog and the popups are created on demand and reused or destroyed through
 * their callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sollevik;
using Prime31;
using Prime31.Social;
using gtMobile.Foundation;

/// <summary>
/// HUD singleton reachable through Instance between Awake and OnDestroy; a later Awake overwrites
/// it.
/// </summary>
public class ContactsHudController : HudControllerBase {
	public static ContactsHudController Instance { get; set; }
	[SerializeField] private ContactListController contactListCtrl;
	[SerializeField] private ContactTabButtonController _btnTabAllContacts;
	[SerializeField] private ContactTabButtonController _btnTabFollowing;
	[SerializeField] private ContactTabButtonController _btnTabFollower;

	[SerializeField] private GameObject _sendGiftPrefab;

	/// <summary>
	/// Created on the first gift click, destroyed and set back to null when the dialog closes.
	/// </summary>
	private GiftSelectDialogController _giftSendCtrl;

	[SerializeField] private Button _btnFacebookLogin;
	[SerializeField] private Button _btnInviteFriend; 
	[SerializeField] private Button _btnBluetooth;
	[SerializeField] private Button _btnClose;
	[SerializeField] private GameObject _facebookBkgr;
	[SerializeField] private Text _txtNameLoginFacebook;

	/// <summary>
	/// Lazily created by the Bluetooth result handler and destroyed when its list closes.
	/// </summary>
	private ContactRequestPopupController contactRequestPopCtrl;
	[SerializeField] private GameObject contactRequestPopupPrefab;

	[SerializeField] private Button _btnGift;
	[SerializeField] private Button _btnVisit;

	// flash player
	[SerializeField] private GameObject _flashPlayerParent;
	/// <summary>
	/// Cached references to HudController's shared FlashScene objects; fp is whichever one is
	/// currently shown.
	/// </summary>
	private GameObject maleNpc;
	private GameObject femaleNpc;
	private GameObject flashPlayer;
	private GameObject fp;

	[SerializeField] private GameObject _unFollowPopupPrefab;
	private ContactPopupController _contactPopupCtrl;

	[SerializeField] private GameObject textGuideFollow;
	ContactMode currentContactMode;
	/// <summary>
	/// Private copy of the list shown in the current tab; row indexRow values index into it.
	/// </summary>
	List<KwPlayerRelationDataModel> _currentLstData;
	KwPlayerRelationDataModel currentRelatedDataModel;

	/// <summary>
	/// Row index of the selected contact, or -1 for none; UpdateSelectedState skips a row that
	/// equals it.
	/// </summary>
	public int selectedIndex;
	private void Awake ()
	{
		// delegate all event
		_btnTabAllContacts.OnClick = OnClickNPCTabButton;
		_btnTabFollower.OnClick = OnClickFollowerTabButton;
		_btnTabFollowing.OnClick = OnClickFollowingTabButton;

		_btnFacebookLogin.onClick.AddListener(OnClickLoginFacebook);
		_btnInviteFriend.onClick.AddListener(OnClickInviteFriend);
		_btnClose.onClick.AddListener(OnCloseView);

		_btnGift.onClick.AddListener(OnClickGift);
		_btnVisit.onClick.AddListener(OnClickVisit);

		Instance = this;
		// -1 marks no selection, so the first row tap is never mistaken for a repeat.
		selectedIndex = -1;

	}

	/// <summary>
	/// Clears the selection, hides the per-contact buttons, empties and rewinds the list, and
	/// returns all three shared avatars to HudController.
	/// </summary>
	public void RemoveCurrentContents ()
	{
		_btnGift.gameObject.SetActive (false);
		_btnVisit.gameObject.SetActive (false);
		contactListCtrl.ResetData ();
		contactListCtrl.ResetListScrollPostion();
		selectedIndex = -1;
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashFemaleNpc);
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashMaleNpc);
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashPlayer);
	}

	public override void Initialize ()
	{
		// OnClickNPCTabButton clears again and starts the NPC fetch, so the HUD always opens on
		// that tab.
		RemoveCurrentContents ();
		OnClickNPCTabButton ();
        textGuideFollow.SetActive(false);
        // Refreshes the static following list used elsewhere.
        GetListFriendAndMutual();
        _btnBluetooth.gameObject.SetActive(false);
    }

	/// <summary>
	/// Runs the base hide animation, then resets this HUD and deactivates it before calling
	/// onFinish, so the shared avatars are back under HudController when the caller continues.
	/// </summary>
	public override void HudHideAnimation (float time = 0.5F, System.Action onFinish = null) {
		base.HudHideAnimation (time, delegate {
			MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashFemaleNpc);
			MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashMaleNpc);
			MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashPlayer);
			RemoveCurrentContents();
			this.gameObject.SetActive(false);
			if (onFinish != null) {
				onFinish ();
			}
		});
	}

	/// <summary>
	/// Returns a shared avatar to HudController.flashPlayerParent, hides it and resets scale to 1
	/// and position to zero, undoing the placement from UpdateSelectedState.
	/// </summary>
	private void MoveFlashPlayerToOriginParent (pellaNo.Rendering.FlashScene flashObject) {
		flashObject.gameObject.transform.SetParent (HudController.GetInstance ().flashPlayerParent.transform);
		flashObject.gameObject.SetActive (false);
		flashObject.transform.localScale = Vector3.one;
		flashObject.transform.localPosition = Vector3.zero;
	}

	private void OnCloseView () {
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		HudController.GetInstance().HideCurrentShownHud();
	}

	private void OnClickNPCTabButton ()
	{
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        currentContactMode = ContactMode.ContactModeNPC;
		// Arguments are (all contacts, following, follower) in that order.
		UpdateTabButtonState (true, false, false);
		InitDataWithMode (currentContactMode);
	}

	private void OnClickFollowerTabButton () 
	{
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        currentContactMode = ContactMode.ContactModeFollower;
		// Follower is the third flag, following the second.
		UpdateTabButtonState(false, false, true);
		InitDataWithMode (currentContactMode);
	}

	private void OnClickFollowingTabButton () 
	{
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        currentContactMode = ContactMode.ContactModeFollow;
		UpdateTabButtonState (false, true, false);
		InitDataWithMode (currentContactMode);
	}

	/// <summary>
	/// Starts a scan and shows a modal dialog whose callback cancels the scan; found devices arrive
	/// at onCompleteBlutoothSearch.
	/// </summary>
	public void OnClickBluetoothInviteButton () {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        KwBluetoothManager.GetInstance().StartScanRoutine();
		KwBluetoothManager.GetInstance().onCompleteFoundDevice = onCompleteBlutoothSearch;
		HudController.GetInstance().ShowModalDialog("検索中", "近くの友達を探しています", delegate (object data) {
			KwBluetoothManager.GetInstance().ForceCancelScanning();
		},null, "キャンセル");

    }

	/// <summary>
	/// Joins the device names with commas, e.g. ["a","b","c"] gives "a,b,c"; an empty list gives an
	/// empty string, which is still sent to GetMultiUserInfo.
	/// </summary>
	private void onCompleteBlutoothSearch(List<DeviceObject> lstDevice) {
		string userIds = string.Empty;
		for (int i = 0; i < lstDevice.Count; i++) {
			string itemName = lstDevice[i].Name;
			if(i == lstDevice.Count - 1) {
				userIds += itemName;
			} else {
				userIds += itemName + ",";
			}
		}
		HudController.GetInstance ().LoadingObj.SetActive (true);
		KwSystemManager.Instance.GetMultiUserInfo (userIds, delegate(List<KwPlayerDataModel> lstPlayer) {
			HudController.GetInstance ().LoadingObj.SetActive (false);
			if (contactRequestPopCtrl == null) {
				GameObject popup = HudController.GetInstance ().CreateObject (contactRequestPopupPrefab, HudController.GetInstance ().sendGiftParent, Vector3.zero);
				contactRequestPopCtrl = popup.GetComponent<ContactRequestPopupController> ();
			}
			// On close the popup is destroyed and the following tab is reloaded so newly followed
			// users show up.
			contactRequestPopCtrl.ShowFriendListRequest(lstPlayer,delegate {//Destroy contact request
				Destroy(contactRequestPopCtrl.gameObject);
				contactRequestPopCtrl = null;
				OnClickFollowingTabButton();
			});
		}, delegate(KwServerResponse err) {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, delegate(System.Exception e) {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});
	}

	/// <summary>
	/// UpdateUserInfo's error callback calls LoginFb, so login is only attempted when user info
	/// can't be read.
	/// </summary>
	private void OnClickLoginFacebook () {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        UpdateUserInfo(delegate (string err) {
			LoginFb ();
		});
	}

	private void LoginFb () {
	}

	private void GetUserInfo(System.Action<UserSNS> onFinish = null, System.Action<string> onError = null) {
	}

	/// <summary>
	/// Success hides the login background, shows the nickname and disables the button; failure
	/// restores the login state and forwards the message to err.
	/// </summary>
	private void UpdateUserInfo (System.Action<string> err = null) {
		GetUserInfo(delegate (UserSNS data) {
			_facebookBkgr.SetActive(false);
			_txtNameLoginFacebook.text = data.Nickname;
			_btnFacebookLogin.enabled = false;
		}, 
			delegate(string eMsg) {
			_facebookBkgr.SetActive(true);
			_btnFacebookLogin.enabled = true;
			_txtNameLoginFacebook.text = string.Empty;
			if (err != null) {
				err(eMsg);
			}
		});
	}

	private void OnClickInviteFriend () {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
    }

	/// <summary>
	/// Expects selectedIndex to be a valid row: the gift button is only switched on in
	/// UpdateSelectedState after selectedIndex is set, and every reset hides it.
	/// </summary>
	private void OnClickGift () {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

		if (_giftSendCtrl == null) {
			if (HudController.GetInstance ().sendGiftParent == null) {
				// Falls back to a scene lookup by name when HudController has no gift parent yet.
				HudController.GetInstance ().sendGiftParent = GameObject.Find ("GiftSendController");
			}
			GameObject giftObj = CreateObject (_sendGiftPrefab, HudController.GetInstance ().sendGiftParent);
			RectTransform giftRect = giftObj.GetComponent<RectTransform> ();
			// Zero offsets stretch the dialog to fill its parent.
			giftRect.offsetMin = Vector2.zero;
			giftRect.offsetMax = Vector2.zero;
			_giftSendCtrl = giftObj.GetComponent<GiftSelectDialogController> ();
		}
		KwPlayerRelationDataModel contact = _currentLstData [selectedIndex];
		// On close the dialog gets 0.3 s to hide, then is destroyed and the field cleared so the
		// next click builds a new one.
		_giftSendCtrl.Initialize (contact.UId, delegate {
			_giftSendCtrl.HideUI(0.3f);
			StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f, delegate {
				Destroy (_giftSendCtrl.gameObject);
				_giftSendCtrl = null;
			}));
		});
	}

	private void OnClickVisit () {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // This uses the contact last shown by UpdateSelectedState.
        RoomService.GetInstance().TravelToFriendRoom (currentRelatedDataModel.UId, "1");
	}

	/// <summary>
	/// The first UpdateSelectedState pauses a frame at its yield, and selectedIndex is reset to -1
	/// at the end of this method before it resumes, so the row is always shown as selected.
	/// </summary>
	private void OnClickFollow (ContactsContentController selectedObject) {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        int index = selectedObject.indexRow;
		KwPlayerRelationDataModel contact = _currentLstData [index];
		StartCoroutine (UpdateSelectedState (selectedObject,contact));
		HudController.GetInstance().LoadingObj.SetActive(true);

		KwSystemManager.Instance.SetFollowingUser (contact.UId, delegate {
			HudController.GetInstance().LoadingObj.SetActive(false);
			// The row is marked mutual locally after the server call succeeds.
			contact.IsMutual = true;
			contactListCtrl.ReloadMyList(_currentLstData);
			// After 0.3 s the selection is forced to rerun so the gift button reflects IsMutual.
			StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f, delegate {
				selectedIndex = -1;
				StartCoroutine (UpdateSelectedState (selectedObject,contact));
			}));
		},
			delegate (KwServerResponse err) {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowErrorMsgDialog(err);
		}, delegate (System.Exception e) {
			HudController.GetInstance().LoadingObj.SetActive(false);
			HudController.GetInstance().ShowExceptionMsgDialog(e);
		});

		selectedIndex = -1;
	}

	/// <summary>
	/// The row is selected right away while the confirm popup is open; the server call only runs
	/// after the user confirms.
	/// </summary>
	private void OnClickUnFollow (ContactsContentController selectedObject) {
		int index = selectedObject.indexRow;
		KwPlayerRelationDataModel contact = _currentLstData [index];
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		ShowPopupUnfollow (contact,delegate {
			HudController.GetInstance().LoadingObj.SetActive(true);
			KwSystemManager.Instance.RemoveFollowingUser (contact.UId, delegate {
				HudController.GetInstance().LoadingObj.SetActive(false);
				bool isRemove = false;
				// Follower tab keeps the row and only clears IsMutual; following and NPC tabs
				// remove it; any other mode keeps it.
				if 	(currentContactMode == ContactMode.ContactModeFollower) {
					isRemove = false;
				}
				else if (currentContactMode == ContactMode.ContactModeFollow)
					isRemove = true;
				else if (currentContactMode == ContactMode.ContactModeNPC)
					isRemove = true;
				contact.IsMutual = false;
				if (isRemove) {
					// The local copy and the list controller are both updated so row indexes stay
					// aligned.
					_currentLstData.Remove (contact);
					contactListCtrl.RemoveItem(index,_currentLstData);
					selectedIndex = -1;
					_btnGift.gameObject.SetActive (false);
					_btnVisit.gameObject.SetActive (false);
				}
				else {
					contactListCtrl.ReloadMyList(_currentLstData);
					// Waits 0.3 s, then reruns selection with selectedIndex cleared so the buttons
					// update for the now non-mutual contact.
					StartCoroutine (HudController.GetInstance().WaitForSomeSeconds (0.3f, delegate {
						selectedIndex = -1;
						StartCoroutine (UpdateSelectedState (selectedObject,contact));
					}));
				}
			},
				delegate (KwServerResponse err) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowErrorMsgDialog(err);
			}, delegate (System.Exception e) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowExceptionMsgDialog(e);
			});
		});
		StartCoroutine (UpdateSelectedState (selectedObject,contact));
	}

	private void OnSelectPlayer (ContactsContentController selectedObject) {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		int index = selectedObject.indexRow;
		KwPlayerRelationDataModel contact = _currentLstData [index];
		currentRelatedDataModel = contact;
		StartCoroutine (UpdateSelectedState (selectedObject,contact));
	}

	/// <summary>
	/// Shows the loading overlay and waits a frame; a tap on the already selected row only hides
	/// the overlay. Otherwise it records the row, reloads the list, sets the gift button from
	/// IsMutual and visit from !IsNPC, and puts the matching avatar under _flashPlayerParent.
	/// </summary>
	private IEnumerator UpdateSelectedState (ContactsContentController selectedObject,KwPlayerRelationDataModel data) {
		HudController.GetInstance().LoadingObj.SetActive(true);
		yield return null;
		if (selectedIndex == selectedObject.indexRow) {
			HudController.GetInstance().LoadingObj.SetActive(false);
			yield break;
		}
		selectedIndex = selectedObject.indexRow;
		currentRelatedDataModel = data;
		contactListCtrl.ReloadData(false);
		_btnGift.gameObject.SetActive (data.IsMutual);
	
		_btnVisit.gameObject.SetActive (!data.IsNPC);
		// All three avatars are returned first so only the one chosen below ends up active.
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashPlayer);
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashFemaleNpc);
		MoveFlashPlayerToOriginParent (HudController.GetInstance ().FlashMaleNpc);
		KwNPCData npcData = null;
		if (data.IsNPC) {
			// NPC avatars are picked by gender from master data keyed by the contact's UId.
			npcData = KwMasterData.GetNPCDataById (data.UId);
			if (npcData.IsFemale) {
				if (femaleNpc == null) {
					femaleNpc = HudController.GetInstance ().FlashFemaleNpc.gameObject;
				}
				fp = femaleNpc;
			} else {
				if (maleNpc == null) {
					maleNpc = HudController.GetInstance ().FlashMaleNpc.gameObject;
				}
				fp = maleNpc;
			}
		} else {
			if (flashPlayer == null) {
					flashPlayer = HudController.GetInstance ().FlashPlayer.gameObject;
			}
			fp = flashPlayer;
		}
		fp.gameObject.SetActive (true);
		// Takes the HUD parent's layer so the avatar renders with the HUD camera.
		fp.layer = _flashPlayerParent.layer;
		pellaNo.Rendering.FlashScene flashScene = fp.GetComponent<pellaNo.Rendering.FlashScene>();
		flashScene.isPlayer = false;
		flashScene.isReleaseMap = true;
		flashScene.SetSortingOrder (1);
		flashScene.SetSortingLayer ("Default");
		// Avatar data loads after 0.1 s; placement waits another 0.1 s.
		StartCoroutine (WaitForSomeSeconds(0.1f, delegate {
			string avataJson = data.AvatarJson;
			AvatarService.GetInstance().LoadAvatarData(flashScene, avataJson, false);
			HudController.GetInstance().LoadingObj.SetActive(false);
			StartCoroutine (WaitForSomeSeconds (0.1f, delegate {
				Vector3 rootScale = HudController.GetInstance ().gameObject.transform.localScale;
				// Cancels the HUD root scale: a root scale of 0.5 gives the avatar a local scale
				// of 2.
				fp.transform.localScale = new Vector3 (1 / rootScale.x, 1 / rootScale.y, 1 / rootScale.z);
				// Parents are compared by name, so an avatar already under a same-named parent
				// keeps its position.
				if (fp.transform.parent.name != _flashPlayerParent.name) {
					fp.transform.parent = _flashPlayerParent.transform;
					if (data.IsNPC) {
						if (npcData.IsFemale == false) {
							// Male NPCs sit 50 units lower; female NPCs and players go to the
							// origin.
							fp.transform.localPosition = new Vector3 (0, -50, 0);
						} else {
							fp.transform.localPosition = Vector3.zero;
						}
					} else {
						fp.transform.localPosition = Vector3.zero;
					}
				}
			}));
		}));
	}

	/// <summary>
	/// The popup is created once and reused; OK runs onClickOK and no cancel callback is passed.
	/// </summary>
	private void ShowPopupUnfollow (KwPlayerRelationDataModel data, System.Action onClickOK) {
		if (_contactPopupCtrl == null) {
			GameObject popup = HudController.GetInstance ().CreateObject (_unFollowPopupPrefab, HudController.GetInstance ().popupParent, Vector3.zero);
			_contactPopupCtrl = popup.GetComponent<ContactPopupController> ();
		}
        KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
        _contactPopupCtrl.ShowPopupWithData(data.Name, data.UId, data.ThumbLast, onClickOK, null);
	}

	/// <summary>
	/// Clears the old selection and avatars before fetching, so stale rows never mix with the new
	/// list.
	/// </summary>
	private void InitDataWithMode (ContactMode mode) {
		RemoveCurrentContents ();
		GetContactListByMode (mode);

	}

	/// <summary>
	/// Each mode fetches with the local player's UId and passes the result to InitContactsList;
	/// errors hide the loading overlay and show a dialog. The list arrives only through those
	/// callbacks, and the method itself returns null.
	/// </summary>
	private List<KwPlayerRelationDataModel> GetContactListByMode (ContactMode mode) {
		HudController.GetInstance().LoadingObj.SetActive(true);
        textGuideFollow.SetActive(false);
        if (mode == ContactMode.ContactModeNPC) {
			KwSystemManager.Instance.GetNPCContact (KwGameManager.Instance.PlayerInfo.UId,delegate (List<KwPlayerRelationDataModel> lst) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				InitContactsList (mode,lst);
			},delegate (KwServerResponse err) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowErrorMsgDialog (err);
			}, delegate (System.Exception e) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowExceptionMsgDialog(e);
			});
        } else if (mode == ContactMode.ContactModeFollow) {
           
            KwSystemManager.Instance.GetFollowingOfUserId (KwGameManager.Instance.PlayerInfo.UId,delegate (List<KwPlayerRelationDataModel> lst) {
                // The following fetch also refreshes the static list, and shows the follow guide
                // when it is empty.
                tempFriendAndMutual = new List<KwPlayerRelationDataModel>(lst);
                textGuideFollow.SetActive(lst.Count == 0);
                HudController.GetInstance().LoadingObj.SetActive(false);
				InitContactsList (mode, lst);
			},delegate (KwServerResponse err) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowErrorMsgDialog (err);
			}, delegate (System.Exception e) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowExceptionMsgDialog (e);
			});
		} else if (mode == ContactMode.ContactModeFollower) {
			KwSystemManager.Instance.GetFollwerOfUserId (KwGameManager.Instance.PlayerInfo.UId, delegate (List<KwPlayerRelationDataModel> lst) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				InitContactsList (mode, lst);
			},delegate (KwServerResponse err) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowErrorMsgDialog (err);
			}, delegate (System.Exception e) {
				HudController.GetInstance().LoadingObj.SetActive(false);
				HudController.GetInstance().ShowExceptionMsgDialog (e);
			});
		}
		return null;
	}

	private void UpdateTabButtonState (bool isSelectedAllContact, bool isSelectedFollowing, bool isSelectedFollower) {
		_btnTabAllContacts.SetButtonState (isSelectedAllContact);
		_btnTabFollowing.SetButtonState (isSelectedFollowing);
		_btnTabFollower.SetButtonState (isSelectedFollower);
	}

	/// <summary>
	/// Keeps its own copy so removals here don't change the list the controller got at init; later
	/// updates pass this copy.
	/// </summary>
	private void InitContactsList (ContactMode mode, List<KwPlayerRelationDataModel> lstData) {
		_currentLstData = new List<KwPlayerRelationDataModel>(lstData);
		contactListCtrl.InitData (mode,lstData,OnClickFollow,OnClickUnFollow,OnSelectPlayer,null);
	}

	/// <summary>
	/// Runs onFinish after a scaled-time wait; it only works while this component is active, since
	/// it runs as a coroutine.
	/// </summary>
	private IEnumerator WaitForSomeSeconds (float time, System.Action onFinish = null) {
		yield return new WaitForSeconds (time);
		if (onFinish != null) {
			onFinish ();
		}
	}

	/// <summary>
	/// Resets scale to 1 after parenting so the parent's scale doesn't carry over to the instance.
	/// </summary>
	private GameObject CreateObject (GameObject prefab, GameObject parent) {
		GameObject instance = Instantiate (prefab);
		instance.transform.SetParent (parent.transform);
		instance.transform.localScale = Vector3.one;
		return instance;
	}

	private void OnDestroy () {
		Instance = null;
		_btnFacebookLogin.onClick.RemoveListener(OnClickLoginFacebook);
		_btnInviteFriend.onClick.RemoveListener(OnClickInviteFriend);
		_btnGift.onClick.RemoveListener (OnClickGift);
		_btnVisit.onClick.RemoveListener (OnClickVisit);
	}
	/// <summary>
	/// Static copy of the local player's following list; set to an empty list on any error, and
	/// null until the first response.
	/// </summary>
	public static List<KwPlayerRelationDataModel> tempFriendAndMutual;
	public static void GetListFriendAndMutual()
	{
		KwSystemManager.Instance.GetFollowingOfUserId(KwGameManager.Instance.PlayerInfo.UId, delegate (List<KwPlayerRelationDataModel> lst) {
			tempFriendAndMutual = new List<KwPlayerRelationDataModel>(lst);
		},delegate (KwServerResponse err) {
			tempFriendAndMutual = new List<KwPlayerRelationDataModel>();
		}, delegate (System.Exception e) {
			tempFriendAndMutual = new List<KwPlayerRelationDataModel>();
		});
	}
}
