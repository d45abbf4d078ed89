/*
 * App-wide callback delegates, UI and game-state enums and small data structs, plus one shared
 * constant and a few enums placed in pellaNo namespaces. Nothing here runs. Most enums number
 * their members implicitly from an explicit 0 or 1, so inserting a member shifts every later value
 * wherever those values are stored or compared as integers.
 */
using System;
using Sollevik;

public delegate void OnClickAvatarPartsButtonCallBack(ClothModel model);
public delegate void ChatButtonCallback(ChatOption option, object data);
public delegate void KwActionCallback(object param);

/// <summary>
/// AddContactDone is explicitly 0, so later members count up from it.
/// </summary>
public enum SystemNotificationType
{
	AddContactDone = 0,
	Quest,
	Photobooth,
	Shop,
	Date,
	EP,
}

/// <summary>
/// Starts at 1, so default(AnimationName), which is 0, matches no member.
/// </summary>
public enum AnimationName
{
	StarUp = 1,
	StarDown,
}

public enum AssetType
{
	None = 0,
	Bundle,
	Zip,
	Raw,
	Audio,
	Byte,
}

public enum FeedMode
{
	FeedModeAll = 0,
	FeedModeMine
}

/// <summary>
/// UIの状態
/// </summary>
public enum HintUIState
{
	Closed = 0,
	Open,
	Closing,
	Opening,
	End
}

public enum GoalUIState
{
	Closed = 0,
	Open,
	Closing,
	Opening,
	End
}

public enum AudioClipType
{
	BGM,
	SE,
	JINGLE,
	AMBIENT,
	MUTE
}

public enum ModalDialogMainType
{
	Text = 0,
	CoinExchange,
	DiamondNotEnough,
}

public enum ModalDialogButtonType
{
	OK = 0,
	OKCancel,
	OKCancelOther,
	Loading
}


public enum ShopConfirmMsgType
{
	BuyOne = 0,
	Cart,
	ProcessOver,
	/// <summary>
	/// An alias with BuyOne's value 0, so the two cannot be told apart at run time.
	/// </summary>
	BuyGoods = BuyOne,
}

internal enum GachaState
{
	START = 0,
	ENDANIMATION
}

public enum OptionButtonType
{
	ButtonNews = 0,
	ButtonGiftBox,
	ButtonChangeName,
	ButtonHelp,
	ButtonCopyright,
	ButtonPolicy,
	ButtonInheritance,
	ButtonSerialCode,
	ButtonInstallAll,
	ButtonTokusho,
	ButtonDiamond,
	ButtonRefund,
}

public enum GameNotificationType
{
	FeedQuestClear = 0,		//クエストクリアフィード
	FeedRankUpDown,			//レベルランクアップダウンフィード
	Activity				//アクティビティ
}

/// <summary>
/// RankNone is 0 and RankE through RankA run from 1 to 5, so a numeric comparison puts E below A.
/// </summary>
public enum RankingLevelType
{
	RankNone = 0,
	RankE,
	RankD,
	RankC,
	RankB,
	RankA,
}

public enum LeaderBoardMode
{
	StarRanking = 0,
	EventRanking,
}

public enum LoadMoreState
{
	None = 0,
	Begin,
	Middle,
	Loading,
}

/// <summary>
/// [Serializable] lets Unity show and save these structs in the inspector, for example as arrays on
/// a component.
/// </summary>
[Serializable]
public struct RankSpriteSet
{
	public UnityEngine.Sprite bg;
	public UnityEngine.Sprite text;
}

[Serializable]
public struct CategorySpritesPack
{
	public string			category;
	public UnityEngine.Sprite		sprite;
}

public enum PopupButtonType
{
	None = 0,
	OK,
	Cancel
}

public enum DirectiveTutorialType
{
	None = 0,
	Photobooth,
	Follow
}

public enum PlayerRelationShipEnum
{
	None = 0,
	Follwer,
	Following,
	Mutual,
}

public enum ContactMode
{
	ContactModeNPC = 0,
	ContactModeFollow,
	ContactModeFollower,
	ContactModeMutualFriend,
	ContactModeInviteFriend,
	ContactModeInviteNPC,
	ContactModeCommon,
}

public struct OwnedAvatarModel
{
	public int id;
	public int	quantity;
	public int	giftable_quantity;
}

/// <summary>
/// Per-touch snapshot that mirrors UnityEngine.Touch fields, with positions held as Vector3 and an
/// extra deltaDragPosition.
/// </summary>
public struct TouchUIData
{
	public int fingerId;
	public UnityEngine.Vector3 position;
	public float deltaTime;
	public UnityEngine.Vector3 deltaPosition;
	public UnityEngine.TouchPhase phase;
	public int tapCount;
	public UnityEngine.Vector3 deltaDragPosition;
}

public enum DebugMenuState
{
	Main = 0,
	Variables,
	DebugTravel,
}

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

public enum eInteriorCategory
{
	FLOOR = 0,
	FLOORITEM,
	TABLE,
	WALL,
	WALLPAPER,
	DOOR,
	WINDOW,
	CURTAIN,
	VIEW,
}


[Serializable]
/// <summary>
/// デバッグ用NPCマスター
/// </summary>
public struct DebugNPCMaster
{
	public int id;
	public string avatarData;
	public bool isFemaleAvatar;
}


[Serializable]
/// <summary>
/// デバッグ用インテリアデータセット
/// </summary>
public struct DebugInteriorDataStruct
{
	public string name;
	public int	id;
	public string category;
	public UnityEngine.TextAsset bl2d;
	public UnityEngine.TextAsset subbl2d;
}

public interface NoticeListenerInterface
{
	void UpdateNotice();
}

/// <summary>
/// The number that stands for true in saved flags (PlayerPrefs ints, notice values).
/// </summary>
public static class KwConstant
{
	public const int TRUE_NUM = 1;
}


namespace pellaNo
{
	namespace Objects
	{		
		public enum ESceneButtonType
		{
			Sprite,
			Object,
			Animation
		};
	}
}


namespace pellaNo.IO
{
	public enum ECompressionType
	{
		/// <summary>
		/// ZLib is 0, so a default-initialized field of this type reads as ZLib.
		/// </summary>
		ZLib	= 0,
		GLib
	}
}
