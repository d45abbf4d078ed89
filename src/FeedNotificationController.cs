/*
 * Fills one feed popup from a GameNotificationContent and animates it on and off screen.
 * InitializeFeedContent must run before ShowFeedNotification: it sets texts, reward badges, avatar
 * and name, and through InitializeButtonByNotificationType it sets the title, the buttons and
 * heightFromFanToBottom, which ShowAnime later reads to size the content panel. ShowAnime chains
 * HOTween completion callbacks: the title slides in, the HUD hides, the content height is set, the
 * layout base grows after 0.3 s, and then the content slides in. Every button handler ends in
 * OnClickDoneButton, which slides the base away and then runs the finish callback given to
 * ShowFeedNotification. GameNotificationTypeString lists the type strings that the switch matches.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using pellaNo.Manager;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class FeedNotificationController : MonoBehaviour
{
	[SerializeField]
	private GameObject _titleObject;
	[SerializeField]
	private Image _imgContentObject;
	[SerializeField]
	private Image _imgLayoutBase;
	[SerializeField]
	private Image _imgAvata;
	[SerializeField]
	private Text _txtFeedName;
	[SerializeField]
	private Text _txtDetailText;

	[SerializeField]
	private GameObject _objLocation;
	[SerializeField]
	private Text _txtLocation;

	[SerializeField]
	private GameObject _objFan;
	[SerializeField]
	private Text _txtTotalFan;

	[SerializeField]
	private GameObject _objEnergy;
	[SerializeField]
	private Text _txtTotalEnergy;

	[SerializeField]
	private GameObject _objCoin;
	[SerializeField]
	private Text _txtTotalCoin;
	
	[SerializeField]
	private GameObject travelButton;
	[SerializeField]
	private GameObject giftButton;
	[SerializeField]
	private GameObject tweetButton;

	/// <summary>
	/// Tween targets in local space: the title's shown position, the content's shown position at
	/// the parent origin, and the point 595 units to the right that the base slides to on close.
	/// </summary>
	private readonly Vector3 desTitlePos = new Vector3(136, 10, 0);
	private readonly Vector3 desContentPos = new Vector3(0, 0, 0);
	private readonly Vector3 hideContentPos = new Vector3(595, 0, 0);

	/// <summary>
	/// Added to the detail text height in ShowAnime; with an 80-unit text, 40 here and 100 below
	/// give a 220-unit content panel.
	/// </summary>
	public float heightFromLocationToTop;
	public float heightFromFanToBottom;
	/// <summary>
	/// The bottom gap is reset to this value for every content; types that show action buttons
	/// switch to the upper value to leave room for them.
	/// </summary>
	private readonly float defaultHeightFromFanToBottom = 50f;
	private readonly float upperHeightFromFanToBottom = 100f;
	private Text titleText;
	/// <summary>
	/// HOTween tweens this field by its name in ChangeHeightLayoutBase, so renaming it breaks the
	/// grow animation; each tween update copies it into the layout base height.
	/// </summary>
	public float heightOfLayoutBase;
	/// <summary>
	/// Texture loaded for an NPC avatar, kept so OnDestroy can release it; user avatars arrive as
	/// sprites and are not stored here.
	/// </summary>
	private Texture2D tex;

	/// <summary>
	/// Kept after initialization because the travel handler reads from_id from it.
	/// </summary>
	private GameNotificationContent _content;
	
	/// <summary>
	/// Set by ShowAnime and invoked only when the close swipe in OnClickDoneButton completes.
	/// </summary>
	private Action onFinishAnimation;

	/// <summary>
	/// Inits the feed content.
	/// </summary>
	/// <param name="content">Content.</param>
	public void InitializeFeedContent(GameNotificationContent content)
	{
		// titleText has to be found before InitializeButtonByNotificationType writes the title.
		titleText = _titleObject.GetComponentInChildren<Text>();

		_content = content;
		// Each reward badge is shown only when its flag is set, and its amount gets a plus sign,
		// so a fan_up_amount of 5 reads "+5".
		_objFan.SetActive(content.isFanUp);
		if(content.isFanUp)
		{
			_txtTotalFan.text = "+" + content.fan_up_amount.ToString();
		}
		
		_objEnergy.SetActive(content.isEnergyUp);
		if(content.isEnergyUp)
		{
			_txtTotalEnergy.text = "+" + content.energy_up_amount.ToString();
		}
		
		_objCoin.SetActive(content.isCoinUp);
		if(content.isCoinUp)
		{
			_txtTotalCoin.text = "+" + content.coin_up_amount.ToString();
		}
		
		// The detail text passes through gtVariableTable.FillInString before display; the location
		// is shown as given.
		_txtDetailText.text = pellaNo.gtVariableTable.FillInString(content.detail_text);
		_txtLocation.text = content.location;

		// For Activity notifications whose from_type is "user", the name and thumbnail of
		// from_id load asynchronously. They may fill in after the popup is already shown.
		if(_content.notificationType == GameNotificationType.Activity && _content.from_type == "user")
		{
			KwSystemManager.Instance.GetUserInfo(false, _content.from_id,
				delegate(KwPlayerDataModel player)
				{
					KwGameManager.BeginCoroutine(
							PlayerThumbnailManager.Instance.GetThumbnail(_content.from_id.ToString(), player.ThumbLast,
								delegate(Sprite sprite)
								{
									// A null sprite falls back to the generic avatar sprite from
									// ContactSpriteManager.
									if(sprite != null){
										_imgAvata.sprite = sprite;
									}else{
										_imgAvata.sprite = ContactSpriteManager.Instance.GetSpriteByName("avatar_thumbnail");
									}
								}
							)
					);

					// The name is set as soon as the user data arrives, without waiting for the
					// thumbnail coroutine.
					_txtFeedName.text = player.Name;
				}, null, null
			);

		}
		else
		{
		
			// Every other case treats from_id as an NPC id; an unknown id leaves the name empty
			// and shows the default thumbnail.
			KwNPCData npc =  KwMasterData.GetNPCDataById(_content.from_id);
			_txtFeedName.text = string.Empty;
			if(npc != null)
			{
				_txtFeedName.text = npc.Name;
			}
			
			if(npc == null)
			{
				SetAvata(Resources.Load<Sprite>("Image/player_default_thumbnail"));
			}
			else
			{
				// On success the NPC texture becomes the avatar and is kept in tex for OnDestroy;
				// on failure the default thumbnail is used.
				gtFileManager.LoadExternalTexture("NPC",npc.Id.ToString(),delegate(Texture2D texture){
					SetAvata(AppUtility.CreateSpriteByTexture2D(texture));
					tex = texture;
				},delegate{
					SetAvata(Resources.Load<Sprite>("Image/player_default_thumbnail"));
				}, ".png");
			}
		}

		// All buttons and the bottom gap are reset before the type switch, so only what the switch
		// turns on remains; only Activity notifications reach the switch.
		giftButton.SetActive(false);
		tweetButton.SetActive(false);
		travelButton.SetActive(false);
		heightFromFanToBottom = defaultHeightFromFanToBottom;

		if(content.notificationType == GameNotificationType.Activity)
		{
			InitializeButtonByNotificationType(content.type);
		}
	}

	/// <summary>
	/// Initializes the button by notification type.
	/// </summary>
	/// <param name="type">Type.</param>
	private void InitializeButtonByNotificationType(string type)
	{
		// Default title, kept for types with no title of their own, such as "replied" and any
		// unmatched string.
		titleText.text = "新着のつぶやき";
		switch(type)
		{
			case "levelup":
				titleText.text = "レベルが上がったよ";
				break;
			case "joined_event":
				titleText.text = "イベントに参加したよ";
				break;
			case "got_premium":
				titleText.text = "いいもの手に入れたよ";
				break;
			case "invited_quest":
				titleText.text = "HELPありがと！";
				break;
			case "tookpicture":
				titleText.text = "写真撮影したよ";
				break;
			// Cases that show buttons also raise the bottom gap from 50 to 100, so a "followed"
			// popup with an 80-unit text and a 40-unit top gap is 220 units tall instead of 170.
			case "followed":
				titleText.text = "フォローされました";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				break;
			case "invited_party":
				titleText.text = "パーティしたよ";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				break;
			case "rankup":
				titleText.text = "ランクアップしたよ";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				break;
			case "liked":
				titleText.text = "イイネ！されました";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				tweetButton.SetActive(true);
				break;
			// The gift case is the only one that shows two buttons together with its own title.
			case "recievedgift":
				titleText.text = "プレゼントが届いたよ";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				giftButton.SetActive(true);
				break;
			// "replied" keeps the default title but shows both the travel and tweet buttons.
			case "replied":
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				tweetButton.SetActive(true);
				break;
			case "visited":
				titleText.text = "お客さんがきました";
				heightFromFanToBottom = upperHeightFromFanToBottom;
				travelButton.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Runtime textures are not freed with the GameObject, so the NPC texture is destroyed
	/// explicitly.
	/// </summary>
	void OnDestroy()
	{
		if(tex != null)
		{
			Destroy(tex);
		}
	}
	/// <summary>
	/// Shows the feed notification.
	/// </summary>
	public void ShowFeedNotification(Action onFinish)
	{
		// Collapses the layout base to zero height and zeroes the tween field, so the grow
		// animation always starts from 0.
		_imgLayoutBase.rectTransform.sizeDelta = new Vector2(_imgLayoutBase.rectTransform.sizeDelta.x, 0);
		heightOfLayoutBase = 0;
		ShowAnime(onFinish);
	}

	/// <summary>
	/// Shows the anime.
	/// </summary>
	private void ShowAnime(Action onFinish)
	{
		onFinishAnimation = onFinish;
		// Each step runs only inside the previous step's completion callback, so the steps never
		// overlap.
		DoSwipeObject(0.3f, _titleObject, desTitlePos, EaseType.EaseOutQuint, delegate{
			//Show up
			HudController.GetInstance().HideAllHud();
			// The content height is the detail text's rendered height plus the top and bottom
			// gaps.
			float desHeight = _txtDetailText.rectTransform.rect.height + heightFromLocationToTop + heightFromFanToBottom;
			_imgContentObject.rectTransform.sizeDelta = new Vector2(_imgContentObject.rectTransform.sizeDelta.x, desHeight);

			// After a 0.3 s wait the base grows to the content height, and only then does the
			// content slide to its shown position.
			StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f, delegate{
				//Show Feed
				ChangeHeightLayoutBase(delegate{
					DoSwipeObject(0.3f, _imgContentObject.gameObject, desContentPos, EaseType.EaseOutSine, delegate {});
				});
			}));
		});

	}

	/// <summary>
	/// Every button handler calls this; the finish callback runs only after the 0.3 s swipe ends.
	/// </summary>
	public void OnClickDoneButton()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		DoSwipeObject(0.3f, _imgLayoutBase.gameObject, hideContentPos, EaseType.EaseOutBack, onFinishAnimation);
	}

	/// <summary>
	/// Dos swipe object.
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="target">Target.</param>
	/// <param name="destination">Destination.</param>
	/// <param name="type">Type.</param>
	/// <param name="onFinish">On finish.</param>
	private void DoSwipeObject(float time, GameObject target, Vector3 destination, EaseType type, Action onFinish)
	{
		// Tweens localPosition, so destinations are relative to the target's parent; a null
		// onFinish is skipped.
		HOTween.To(target.transform, time, new TweenParms()
		           .Prop("localPosition",destination)
		           .Ease(type)
		           .OnComplete(delegate{
			if(onFinish != null) {
				onFinish();
			}
		}));
	}

	/// <summary>
	/// Grows the layout base to the content panel's current height over 0.3 s by tweening
	/// heightOfLayoutBase and copying it into sizeDelta on each update, keeping the width.
	/// </summary>
	private void ChangeHeightLayoutBase(Action onFinish)
	{
		HOTween.To(this, 0.3f, new TweenParms()
			.Prop("heightOfLayoutBase", _imgContentObject.rectTransform.rect.height)
			.Ease(EaseType.EaseOutQuint)
			.OnUpdate(delegate{
			_imgLayoutBase.rectTransform.sizeDelta = new Vector2(_imgLayoutBase.rectTransform.sizeDelta.x, heightOfLayoutBase);
		})
			.OnComplete(delegate{
			if(onFinish != null)
				onFinish();
		}));
	}

	/// <summary>
	/// Fills name, detail and location from a KwFeedDataModel; the location object is shown only
	/// when the spot id maps to map data, and with empty content it is moved to a fixed local
	/// position.
	/// </summary>
	private void ShowNormalFeed(KwFeedDataModel data)
	{
		_txtFeedName.text = data.UserName;
		_txtDetailText.text = data.Content;
		KwMapData mapData = KwMasterData.GetMapDataBySpotId(data.SpotId);
		if(mapData != null)
		{
			_objLocation.gameObject.SetActive(true);
			_txtLocation.text = mapData.name;
		}
		if(data.Content.Length == 0)
		{
			_objLocation.transform.localPosition = new Vector3(-288.1f, 17, 0);
		}
	}


	/// <summary>
	/// Sets the avata.
	/// </summary>
	/// <param name="avataSprite">Avata sprite.</param>
	private void SetAvata(Sprite avataSprite)
	{
		_imgAvata.sprite = avataSprite;
	}

	public void OnClickFeedIcon()
	{
		OnClickDoneButton();

		HudController.GetInstance().ShowFeedUI();
	}

	/// <summary>
	/// Closes first, then travels to the sender's room only for a non-zero from_id.
	/// </summary>
	public void OnClickTravelButton()
	{
		OnClickDoneButton();
        if (_content.from_id != 0)
        {
            RoomService.GetInstance().TravelToFriendRoom(_content.from_id, "1");
        }
       }

	/// <summary>
	/// Only closes the popup.
	/// </summary>
	public void OnClickGiftButton()
	{
		OnClickDoneButton();
	}

	/// <summary>
	/// Closes the popup and opens the feed UI, the same as OnClickFeedIcon.
	/// </summary>
	public void OnClickTweetButton()
	{
		OnClickDoneButton();
		HudController.GetInstance().ShowFeedUI();
	}
}

/// <summary>
/// Plain data for one notification; the flags choose which reward badges show, and Activity content
/// with from_type "user" makes from_id a user id rather than an NPC id.
/// </summary>
public class GameNotificationContent
{
	public string type;
	public string status_id;
	public string detail_text;
	public string location;
	public int from_id;
	public string from_type;
	public bool contact_status;
	public int rank;
	public int fan_up_amount;
	public int energy_up_amount;
	public int coin_up_amount;
	public int friendship_amount_from;
	public int friendship_amount_to;
	public int item_id;
	public string item_type;
	public string feature_id;

	/// <summary>
	/// Default to false, so the badges stay hidden unless the sender sets them.
	/// </summary>
	public bool isFanUp = false;
	public bool isEnergyUp = false;
	public bool isCoinUp = false;

	public GameNotificationType notificationType;

	public Dictionary<string, object> dict;

	/// <summary>
	/// Replaces dict with six fields and writes them as a brace-wrapped, comma-joined list of
	/// key:value pairs using each value's ToString, with no quotes, e.g.
	/// {detailText:Hi,location:Park,npcId:3,isFanUp:1,fanUpAmount:5,GameNotificationType:Activity}.
	/// </summary>
	public string GetJson()
	{
		string json = string.Empty;
		dict = new Dictionary<string, object>();
		dict.Add("detailText", detail_text);
		dict.Add("location", location);
		dict.Add("npcId", from_id);
		dict.Add("isFanUp",  isFanUp == true ? 1 : 0);
		dict.Add("fanUpAmount", fan_up_amount);
		dict.Add("GameNotificationType", notificationType);
		json += "{";
		foreach(string key in dict.Keys)
		{
			json += key + ":" + dict[key] + ",";
		}
		// dict always holds six entries, so there is always a trailing comma for Substring to
		// drop.
		json = json.Substring(0, json.Length - 1);
		json += "}";
		Debug.Log(json);
		return json;
	}

	/// <summary>
	/// Replaces dict with the parsed object; the as cast leaves dict null when the top level is not
	/// an object, and the typed fields are left unchanged.
	/// </summary>
	public void LoadDataFromJson(string json)
	{
		Debug.Log(json);
		dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
	}
}

/// <summary>
/// String values of content.type matched in InitializeButtonByNotificationType; RecentStatus has no
/// case there and keeps the default title.
/// </summary>
public class GameNotificationTypeString
{
	public const string LevelUp = "levelup";
	public const string RankUp = "rankup";
	public const string JoinedEvent = "joined_event";
	public const string GotPremium = "got_premium";
	public const string Followed = "followed";
	public const string RecentStatus = "recent_status";
	public const string Replied = "replied";
	public const string RecievedGift = "recievedgift";
	public const string Visited = "visited";
	public const string InvitedQuest = "invited_quest";
	public const string InvitedParty = "invited_party";
	public const string TookPicture = "tookpicture";
	public const string Liked = "liked";
}
