/*
 * Drives the gacha screen. When shown, it fills a horizontal scroll strip with one card per gacha
 * feature whose From–To window contains the server time, or with a single placeholder card while
 * the tutorial flag is 0. It snaps the strip to a card after a drag or a Next/Back press. A card
 * click runs a chain: free-check request, an optional diamond-cost popup, then the purchase
 * request, which records the won item, updates diamonds and spawns the result animation. The
 * playing flag locks that chain and is cleared on its finish and failure paths. Won item ids per
 * type live in a static table mirrored to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Holoville.HOTween;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class GachaHudController : HudControllerBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no gacha HUD exists.
	/// </summary>
	public static GachaHudController instance;

	[SerializeField]
	private Transform contentTop;

	[SerializeField]
	private ScrollRect scrollRect;

	public GridLayoutGroup grid;

	[SerializeField]
	private GameObject gachaContentPrefab;

	[SerializeField]
	private GameObject gachaAnimationPrefab;

	[SerializeField]
	private Image mainImage;

	[SerializeField]
	private Text _txtCurrentDiamond;

	[SerializeField]
	private Text _txtCurrentKey;

	[SerializeField]
	private GameObject gachaCostPrefab;

	private GachaCostConfrimPopup gachaCostConfirmPopupCtrl;

	[SerializeField]
	private GameObject gachaListPopupPrefab;

	private GachaListPopupController gachaListPopupCtrl;

	private List<KwFeatureData> lstFeatureGachaData;

	[SerializeField]
	private GameObject buttonNext;

	[SerializeField]
	private GameObject buttonBack;

	[SerializeField]
	private GameObject buyDiamondButton;

	[SerializeField]
	private GameObject shield;

	private KwServerRequest request;

	private List<GachaContentsController> gachaContentList = new List<GachaContentsController>();

	/// <summary>
	/// Grid x offset of the first card; ScrollAnime places card n at -(n * len + topX).
	/// </summary>
	private float topX = 536f;

	/// <summary>
	/// Set by Update while the strip moves at 2 or more units per frame, so a snap can follow once
	/// it slows.
	/// </summary>
	private bool isScrolling;

	/// <summary>
	/// True from the start of a snap until one second after its tween ends; Update does nothing
	/// while it is set.
	/// </summary>
	private bool isProcess;

	/// <summary>
	/// Card pitch: cell width plus spacing, kept non-negative by Start.
	/// </summary>
	private float len;

	private int currIndex;

	/// <summary>
	/// Lock over the gacha request chain; card and list clicks are ignored while it is true.
	/// </summary>
	private bool playing;

	/// <summary>
	/// Static, so IsGotGachaItem can be called without an instance; it stays null until
	/// GetAlreadyReceivedGachaList first runs.
	/// </summary>
	public static Dictionary<string, List<int>> lstGotGachaItem;

	private pellaNo.Objects.SceneCamera cam;

	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private void Awake()
	{
		instance = this;
		if (lstFeatureGachaData == null)
		{
			lstFeatureGachaData = new List<KwFeatureData>();
		}
		lstFeatureGachaData.Clear();
	}

	private void Start()
	{
		len = grid.cellSize.x + grid.spacing.x;
		// Takes the absolute value, so a negative width or spacing still gives a positive pitch.
		len = ((!(len > 0f)) ? (0f - len) : len);
		currIndex = 0;
		// Hides the diamond purchase button while payments are stopped.
		buyDiamondButton.SetActive(!KwGameManager.closeStatus.stop_payment);
	}

	/// <summary>
	/// Called on every show; RefreshGachaContents first destroys the previous cards and empties the
	/// list so a reopen does not duplicate them.
	/// </summary>
	private void GenerateGachaContents()
	{
		isScrolling = false;
		isProcess = false;
		shield.SetActive(false);
		currIndex = 0;
		RefreshGachaContents();
		_txtCurrentDiamond.text = KwGameManager.GetInstance().PlayerInfo.Diamond.ToString();
		// A value of 0 means the tutorial gacha is not done, so one empty feature stands in as the
		// only card.
		if (pellaNo.gtVariableTable.GetValue("complete_tutorial_gacha") == 0)
		{
			lstFeatureGachaData.Add(new KwFeatureData());
		}
		else
		{
			foreach (int featureId in KwMasterData.LstFeatureData.Keys)
			{
				KwFeatureData kwFeatureData = KwMasterData.LstFeatureData[featureId];
				if (kwFeatureData.Type.Equals("gacha"))
				{
					uint serverTimeStamp = KwServerRequest.GetServerTimeStamp();
					// Both bounds are inclusive: a feature with From 100 and To 200 is listed at
					// server times 100 through 200.
					if (serverTimeStamp >= kwFeatureData.From && serverTimeStamp <= kwFeatureData.To)
					{
						lstFeatureGachaData.Add(kwFeatureData);
					}
				}
			}
		}
		// With one card or none, both arrows are hidden; otherwise the strip starts on card 0, so
		// only Next shows.
		if (lstFeatureGachaData.Count <= 1)
		{
			buttonNext.gameObject.SetActive(false);
			buttonBack.gameObject.SetActive(false);
		}
		else
		{
			buttonNext.gameObject.SetActive(true);
			buttonBack.gameObject.SetActive(false);
		}
		for (int i = 0; i < lstFeatureGachaData.Count; i++)
		{
			KwFeatureData data = lstFeatureGachaData[i];
			GameObject contentObject = UnityEngine.Object.Instantiate(gachaContentPrefab);
			contentObject.transform.SetParent(contentTop);
			contentObject.transform.localScale = Vector3.one;
			GachaContentsController contentController = contentObject.GetComponent<GachaContentsController>();
			contentController.Initialize(data, delegate(GachaContentsController c)
			{
				OnClickGachaButton(c);
			}, delegate(List<GachaItemParam> lstGachaItem)
			{
				ShowListGachaItem(lstGachaItem);
			});
			gachaContentList.Add(contentController);
		}
		// Must run before any purchase, because AddNewGachaToSave reads lstGotGachaItem and
		// assumes it is not null.
		GetAlreadyReceivedGachaList();
	}

	private void ShowListGachaItem(List<GachaItemParam> lstItem)
	{
		if (!playing)
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_positive");
			// The list popup is created on first use and destroyed on close, with the reference
			// nulled so the next call builds a fresh one.
			if (gachaListPopupCtrl == null)
			{
				GameObject popupObject = HudController.GetInstance().CreateObject(gachaListPopupPrefab, HudController.GetInstance().popupParent, Vector3.zero);
				gachaListPopupCtrl = popupObject.GetComponent<GachaListPopupController>();
			}
			gachaListPopupCtrl.ShowGachaList(lstItem, delegate
			{
				UnityEngine.Object.Destroy(gachaListPopupCtrl.gameObject);
				gachaListPopupCtrl = null;
			});
		}
	}

	private void RefreshGachaContents()
	{
		if (lstFeatureGachaData == null)
		{
			lstFeatureGachaData = new List<KwFeatureData>();
		}
		lstFeatureGachaData.Clear();
		foreach (GachaContentsController gachaContent in gachaContentList)
		{
			UnityEngine.Object.Destroy(gachaContent.gameObject);
		}
		gachaContentList.Clear();
		// Resets the scroll to the left edge, matching currIndex 0.
		scrollRect.horizontalNormalizedPosition = 0f;
	}

	public void OnClickGachaButton(GachaContentsController item)
	{
		if (playing)
		{
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		playing = true;
		// The tutorial branch skips the free check and cost popup and buys with the fixed "first"
		// key.
		if (pellaNo.gtVariableTable.GetValue("complete_tutorial_gacha") == 0)
		{
			SendTutorialGachaRequest(delegate(Dictionary<string, object> content)
			{
				string category = Convert.ToString(content["type"]);
				int itemId = Convert.ToInt32(content["id"]);
				string rarity = Convert.ToString(content["rarity"]);
				if (content.ContainsKey("now_diamond"))
				{
					KwGameManager.GetInstance().PlayerInfo.Diamond = Convert.ToInt32(content["now_diamond"]);
				}
				if (category == "avatar")
				{
					PlayerItemManager.GetItemMgr(category).ChangeItemCount(itemId);
					CustomizeScreenController.SetClearDataCache();
				}
				AddNewGachaToSave(category, itemId);
				pellaNo.Objects.gtSingleton<pellaNo.Manager.QuestDataManager>.Instance.GoalProgressCheck(gtHelpers.Hash("tutorial_gacha"), gtHelpers.Hash("1"));
				// Hides this HUD at once before the result animation is spawned.
				StartHideAnimation(0f);
				ShowGachaAnime(rarity, category, itemId, item, delegate
				{
					playing = false;
				}, true);
			});
		}
		else
		{
			// Looked up before the async check so the diamond cost is at hand inside the callback.
			KwFeatureParamGachaData paramGachaData = KwMasterData.GetFeatureParamGacha(item.gachaData.Id);
			CheckFreeGacha(item.gachaData.Key, delegate(string content)
			{
				// content is the response serialized back to JSON text, so a plain boolean true
				// arrives as "true".
				if (content.Equals("true"))
				{
					DoGachaRequest(item);
					item.SetFreeIconActive(false);
				}
				else
				{
					item.SetFreeIconActive(false);
					ShowConfirmPopup(paramGachaData.Diamond, delegate
					{
						// Diamonds are checked on the client after OK; if short, playing is
						// released before the purchase dialog opens.
						if (KwGameManager.GetInstance().PlayerInfo.Diamond >= paramGachaData.Diamond)
						{
							DoGachaRequest(item);
						}
						else
						{
							playing = false;
							string message = "購入にはダイヤが必要です。\nダイヤを購入しますか？";
							HudController.GetInstance().ShowDiamondLackModalDialog(KwGameManager.GetInstance().PlayerInfo.Diamond, message, OnClickBuyDaimond, null, null, "はい", "いいえ");
						}
					}, delegate
					{
						playing = false;
					});
				}
			});
		}
	}

	private void OnClickBuyDaimond(object data)
	{
		HudController.GetInstance().OnClickAddDiamondButton(true);
	}

	public void ShowShopDiamond()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().OnClickAddDiamondButton(true);
	}

	/// <summary>
	/// Expects playing to be already set; the success callback resets it when the animation
	/// finishes, and the request's error callbacks reset it on failure.
	/// </summary>
	public void DoGachaRequest(GachaContentsController item)
	{
		string key = item.gachaData.Key;
		SendGachaRequest(key, delegate(Dictionary<string, object> content)
		{
			string category = Convert.ToString(content["type"]);
			int itemId = Convert.ToInt32(content["id"]);
			string rarity = Convert.ToString(content["rarity"]);
			AddNewGachaToSave(category, itemId);
			if (content.ContainsKey("now_diamond"))
			{
				KwGameManager.GetInstance().PlayerInfo.Diamond = Convert.ToInt32(content["now_diamond"]);
			}
			// Filled by texture-load callbacks; ToArray later copies whatever sprites have been
			// added by the time the package main image finishes loading.
			List<Sprite> images = new List<Sprite>();
			if (category == "avatar")
			{
				PlayerItemManager.GetItemMgr(category).ChangeItemCount(itemId);
				CustomizeScreenController.SetClearDataCache();
			}
			else if (category == "package")
			{
				KwPackageData packageData = KwMasterData.GetPackageData(itemId);
				// Only avatar entries in a package grant items here; other content types are
				// skipped.
				foreach (KwPackageContent packageContent in packageData.param)
				{
					if (packageContent.type == "avatar")
					{
						PlayerItemManager.GetItemMgr("avatar").ChangeItemCount(packageContent.id, packageContent.amount);
						pellaNo.Manager.gtFileManager.LoadExternalTexture("Avatar", packageContent.id.ToString(), delegate(Texture2D texture)
						{
							images.Add(AppUtility.CreateSpriteByTexture2D(texture));
						});
						CustomizeScreenController.SetClearDataCache();
					}
				}
			}
			_txtCurrentDiamond.text = KwGameManager.GetInstance().PlayerInfo.Diamond.ToString();
			if (category != "package")
			{
				ShowGachaAnime(rarity, category, itemId, item, delegate
				{
					playing = false;
				}, false);
			}
			else
			{
				// Packages first fetch their main image over the network, then show the premium
				// animation with it.
				KwGameManager.BeginCoroutine(LoadPackageMainImage(item.gachaData.Key, itemId, delegate(Sprite mainSprite)
				{
					ShowPackageGachaAnime(rarity, mainSprite, images.ToArray(), item, delegate
					{
						playing = false;
					}, false);
				}));
			}
		});
	}

	/// <summary>
	/// Calls onComplete with null on any download error, so the chain still reaches the animation
	/// and releases playing.
	/// </summary>
	private IEnumerator LoadPackageMainImage(string gachaID, int packageID, Action<Sprite> onComplete)
	{
		WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/feature/" + gachaID + "/packages/" + packageID + ".png");
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Sprite mainSprite = AppUtility.CreateSpriteByTexture2D(www.textureNonReadable);
			onComplete(mainSprite);
		}
		else
		{
			onComplete(null);
		}
	}

	private void ShowConfirmPopup(int diamondCost, Action onClickOk, Action onClickCancel)
	{
		if (gachaCostConfirmPopupCtrl == null)
		{
			GameObject popupObject = HudController.GetInstance().CreateObject(gachaCostPrefab, HudController.GetInstance().popupParent, Vector3.zero);
			gachaCostConfirmPopupCtrl = popupObject.GetComponent<GachaCostConfrimPopup>();
		}
		// OK and Cancel each run the caller's action first, then destroy the popup and null the
		// reference so the next call creates a new one.
		gachaCostConfirmPopupCtrl.ShowPopupWithData(diamondCost, delegate
		{
			if (onClickOk != null)
			{
				onClickOk();
			}
			UnityEngine.Object.Destroy(gachaCostConfirmPopupCtrl.gameObject);
			gachaCostConfirmPopupCtrl = null;
		}, delegate
		{
			if (onClickCancel != null)
			{
				onClickCancel();
			}
			UnityEngine.Object.Destroy(gachaCostConfirmPopupCtrl.gameObject);
			gachaCostConfirmPopupCtrl = null;
		});
	}

	private void ShowGachaAnime(string rare, string category, int itemId, GachaContentsController item, Action onFinish, bool isTutorial)
	{
        GameObject animationObject = UnityEngine.Object.Instantiate<GameObject>(gachaAnimationPrefab);
		GachaController gachaController = animationObject.GetComponent<GachaController>();
		gachaController.Initailzie(rare, category, itemId, item, onFinish, isTutorial);
	}

	private void ShowPackageGachaAnime(string rare, Sprite mainImage, Sprite[] images, GachaContentsController item, Action onFinish, bool isTutorial)
	{
        GameObject animationObject = UnityEngine.Object.Instantiate<GameObject>(gachaAnimationPrefab);
		GachaController gachaController = animationObject.GetComponent<GachaController>();
		// Switches the controller to package mode and starts the premium clip before initialising
		// it with the sprites.
		gachaController.isPremiumPackageGacha = true;
		animationObject.GetComponentInChildren<Animation>().Play("gacha_Premium");
		gachaController.InitailziePackage(rare, mainImage, images, item, onFinish, isTutorial);
	}

	/// <summary>
	/// Overwrites the shared request field on each call. The loading overlay stays on until a
	/// callback fires. Only the error and exception paths reset playing; success leaves that to
	/// onComplete.
	/// </summary>
	private void SendGachaRequest(string key, Action<Dictionary<string, object>> onComplete)
	{
		request = new KwServerRequest();
		request.Category = "gacha";
		request.Action = "purchase";
		request.Parameters.Add(key);
		request.Method = HTTPMethods.Post;
		HudController.GetInstance().LoadingObj.SetActive(true);
		StartCoroutine(request.SendRequest(delegate(KwServerResponse response)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			onComplete((response.Content as Dictionary<string, object>));
		}, delegate(KwServerResponse response)
		{
			playing = false;
			HudController.GetInstance().ShowErrorMsgDialog(response);
			HudController.GetInstance().LoadingObj.SetActive(false);
		}, delegate(Exception exception)
		{
			playing = false;
			HudController.GetInstance().LoadingObj.SetActive(false);
		}));
	}

	/// <summary>
	/// Same flow as SendGachaRequest but a GET, passing the result as JSON text.
	/// </summary>
	public void CheckFreeGacha(string key, Action<string> onComplete)
	{
		request = new KwServerRequest();
		request.Category = "gacha";
		request.Action = "can_free";
		request.Parameters.Add(key);
		request.Method = HTTPMethods.Get;
		HudController.GetInstance().LoadingObj.SetActive(true);
		StartCoroutine(request.SendRequest(delegate(KwServerResponse response)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			onComplete(Json.Serialize(response.Content, true));
		}, delegate(KwServerResponse response)
		{
			playing = false;
			HudController.GetInstance().ShowErrorMsgDialog(response);
			HudController.GetInstance().LoadingObj.SetActive(false);
		}, delegate(Exception exception)
		{
			playing = false;
			HudController.GetInstance().LoadingObj.SetActive(false);
		}));
	}

	/// <summary>
	/// Unlike SendGachaRequest, an exception also shows a communication-error dialog.
	/// </summary>
	private void SendTutorialGachaRequest(Action<Dictionary<string, object>> onComplete)
	{
		request = new KwServerRequest();
		request.Category = "gacha";
		request.Action = "purchase";
		request.Parameters.Add("first");
		request.Method = HTTPMethods.Post;
		HudController.GetInstance().LoadingObj.SetActive(true);
		StartCoroutine(request.SendRequest(delegate(KwServerResponse response)
		{
			HudController.GetInstance().LoadingObj.SetActive(false);
			onComplete((response.Content as Dictionary<string, object>));
		}, delegate(KwServerResponse response)
		{
			HudController.GetInstance().ShowErrorMsgDialog(response);
			playing = false;
			HudController.GetInstance().LoadingObj.SetActive(false);
		}, delegate(Exception exception)
		{
			HudController.GetInstance().ShowModalDialog("Error", "通信エラー", null, null, "はい");
			playing = false;
			HudController.GetInstance().LoadingObj.SetActive(false);
		}));
	}

	public override void StartShowAnimation(float time = 0.5f)
	{
		KwActionService.GetInstance().PostAction(false);
		// Locks the scene camera's x movement while the gacha screen is open; OnClickClose unlocks
		// it.
		cam = Camera.main.GetComponent<pellaNo.Objects.SceneCamera>();
		if (cam != null)
		{
			cam.constrainX = true;
		}
		GenerateGachaContents();
		base.StartShowAnimation(time);
	}

	public void OnClickClose()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		HudController.GetInstance().HideCurrentShownHud();
		if (cam != null)
		{
			cam.constrainX = false;
		}
		else
		{
			UnityEngine.Debug.LogError("GachaHudController Camera.main null");
		}
		// Emptying the static table makes IsGotGachaItem return false for every item until the
		// next show reloads it from PlayerPrefs.
		if (lstGotGachaItem != null)
		{
			lstGotGachaItem.Clear();
		}
	}

	public void HideGacha()
	{
	}

	private void Update()
	{
		if (isProcess)
		{
			return;
		}
		// Any horizontal speed of 2 or more marks a drag in progress.
		if (Math.Abs(scrollRect.velocity.x) >= 2f)
		{
			isScrolling = true;
			isProcess = false;
		}
		UpdateButton();
		// Snaps only after a drag was seen and the speed has fallen inside the open range -2 to 2;
		// the velocity is zeroed and the shield raised before the snap tween.
		if (!isScrolling || isProcess || !(scrollRect.velocity.x > -2f) || !(scrollRect.velocity.x < 2f))
		{
			return;
		}
		scrollRect.velocity = Vector3.zero;
		shield.SetActive(true);
		isProcess = true;
		isScrolling = false;
		FixCenterMove();
	}

	/// <summary>
	/// Example: grid x -1736, topX 536, spacing 64 gives (1736 - 536) / (536 + 64) = 2, so card 2.
	/// Positions left of topX give a negative quotient that the int cast truncates to 0.
	/// </summary>
	private void FixCenterMove()
	{
		if (len <= 0f)
		{
			return;
		}
		float gridX = grid.transform.localPosition.x;
		gridX = ((!(gridX > 0f)) ? (0f - gridX) : gridX);
		gridX -= topX;
		currIndex = (int)(gridX / (topX + grid.spacing.x));
		ScrollAnime();
	}

	public void OnClickNext()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		float gridX = grid.transform.localPosition.x;
		gridX = ((!(gridX > 0f)) ? (0f - gridX) : gridX);
		gridX -= topX;
		currIndex = (int)(gridX / (topX + grid.spacing.x));
		currIndex++;
		// The bound compares against Count - 1, so Next from the last card stays on that card.
		if (currIndex > lstFeatureGachaData.Count - 1)
		{
			currIndex = lstFeatureGachaData.Count - 1;
			UpdateButton();
		}
		else
		{
			ScrollAnime();
		}
	}

	/// <summary>
	/// Uses the same index reckoning as FixCenterMove; Back from card 0 stays on card 0 and only
	/// refreshes the arrows.
	/// </summary>
	public void OnClickBack()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		float gridX = grid.transform.localPosition.x;
		gridX = ((!(gridX > 0f)) ? (0f - gridX) : gridX);
		gridX -= topX;
		currIndex = (int)(gridX / (topX + grid.spacing.x));
		currIndex--;
		if (currIndex < 0)
		{
			currIndex = 0;
			UpdateButton();
		}
		else
		{
			ScrollAnime();
		}
	}

	/// <summary>
	/// Middle cards show both arrows, the first only Next, the last only Back.
	/// </summary>
	private void UpdateButton()
	{
		if (lstFeatureGachaData.Count <= 1)
		{
			buttonNext.gameObject.SetActive(false);
			buttonBack.gameObject.SetActive(false);
		}
		else if (currIndex > 0 && currIndex < lstFeatureGachaData.Count - 1)
		{
			buttonNext.gameObject.SetActive(true);
			buttonBack.gameObject.SetActive(true);
		}
		else if (currIndex == 0)
		{
			buttonNext.gameObject.SetActive(true);
			buttonBack.gameObject.SetActive(false);
		}
		else if (currIndex == lstFeatureGachaData.Count - 1)
		{
			buttonNext.gameObject.SetActive(false);
			buttonBack.gameObject.SetActive(true);
		}
	}

	private void ScrollAnime()
	{
		shield.SetActive(true);
		// Example: with currIndex 2, len 600 and topX 536, targetX is 1736 and the grid tweens to
		// x = -1736 over 0.2 seconds.
		float targetX = (float)currIndex * len + topX;
		Vector3 rePos = new Vector3(0f - targetX, grid.transform.localPosition.y, grid.transform.localPosition.z);
		UpdateButton();
		HOTween.To(grid.transform, 0.2f, new TweenParms().Prop("localPosition", rePos).Ease(EaseType.Linear).OnComplete(delegate
		{
			grid.transform.localPosition = rePos;
			scrollRect.velocity = Vector3.zero;
			// The shield stays up for one more second after the tween, blocking input while the
			// strip settles.
			KwGameManager.BeginCoroutine(HudController.GetInstance().WaitForSomeSeconds(1f, delegate
			{
				isProcess = false;
				isScrolling = false;
				shield.SetActive(false);
			}));
		}));
	}

	private void GetAlreadyReceivedGachaList()
	{
		// Stored as a JSON object mapping each type to a comma-joined id string, as written by
		// SaveToJsonLocal.
		string savedJson = PlayerPrefs.GetString("GOT_GACHA_JSON", string.Empty);
		if (lstGotGachaItem == null)
		{
			lstGotGachaItem = new Dictionary<string, List<int>>();
		}
		lstGotGachaItem.Clear();
		if (!savedJson.Equals(string.Empty))
		{
			Dictionary<string, object> savedTable = Json.Deserialize(savedJson) as Dictionary<string, object>;
			foreach (string key in savedTable.Keys)
			{
				List<int> ids = new List<int>();
				string[] idTexts = Convert.ToString(savedTable[key]).Split(',');
				for (int i = 0; i < idTexts.Length; i++)
				{
					// int.Parse throws on any id text that is not an integer.
					ids.Add(int.Parse(idTexts[i]));
				}
				lstGotGachaItem.Add(key, ids);
			}
		}
	}

	/// <summary>
	/// Linear search over the ids saved for that type; a type with no entry returns false.
	/// </summary>
	public static bool IsGotGachaItem(string type, int itemId)
	{
		bool result = false;
		if (lstGotGachaItem.ContainsKey(type))
		{
			List<int> gotIds = lstGotGachaItem[type];
			for (int i = 0; i < gotIds.Count; i++)
			{
				if (gotIds[i] == itemId)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	private void AddNewGachaToSave(string type, int itemId)
	{
		if (!lstGotGachaItem.ContainsKey(type))
		{
			lstGotGachaItem.Add(type, new List<int>());
		}
		// Writes to PlayerPrefs only when the id is new for that type, so repeat wins cause no
		// save.
		if (!IsGotGachaItem(type, itemId))
		{
			List<int> gotIds = lstGotGachaItem[type];
			gotIds.Add(itemId);
			lstGotGachaItem[type] = gotIds;
			SaveToJsonLocal();
		}
	}

	/// <summary>
	/// Example: {avatar: [3, 7], package: [5]} becomes {"avatar":"3,7","package":"5"}. An empty
	/// table saves an empty string, which the loader treats as no data.
	/// </summary>
	private void SaveToJsonLocal()
	{
		string json = string.Empty;
		if (lstGotGachaItem.Count > 0)
		{
			json += "{";
			foreach (string key in lstGotGachaItem.Keys)
			{
				string idList = string.Empty;
				for (int i = 0; i < lstGotGachaItem[key].Count; i++)
				{
					idList = ((i != lstGotGachaItem[key].Count - 1) ? (idList + lstGotGachaItem[key][i] + ",") : (idList + lstGotGachaItem[key][i]));
				}
				json = json + "\"" + key + "\":\"" + idList + "\",";
			}
			// Removes the comma left after the last key's entry.
			json = json.Substring(0, json.Length - 1);
			json += "}";
		}
		PlayerPrefs.SetString("GOT_GACHA_JSON", json);
		PlayerPrefs.Save();
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
