/*
 * Static helpers and constants shared across the app: UI colour values, audio asset key strings, a
 * sprite builder, an MD5 hex digest helper and a mapping from amount-type names to numbers. Every
 * member is static or const, so callers read values through the class and never need an instance.
 * The colour fields and IsAppleReview are mutable statics, so a change made anywhere is seen by
 * every caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using pellaNo.Rendering;
using pellaNo.GameSystems;

public class AppUtility
{
	/// <summary>
	/// Starts as true and is neither const nor readonly, so any code can change it at runtime.
	/// </summary>
	public static bool IsAppleReview = true;
	/// <summary>
	/// This is a const, so its value is compiled into any code that reads it.
	/// </summary>
	public const string storeUrl = "https://itunes.apple.com/app/id0000000000";

	// 色彩値の定義
	public static Color32 AccentColor = new Color32 (255, 125, 125, 255);//赤
	public static Color32 PositiveColor = new Color32 (70, 195, 185, 255);//緑
	public static Color32 NegativeColor = new Color32 (110, 110, 110, 255);//灰
	public static Color32 NoticeColor = new Color32 (255, 165, 65, 255);//橙
	public static Color32 EventColor = new Color32 (170, 110, 240, 255);//紫

	// ベース色は橙に変更
	public static Color32 BaseColor = new Color32 (255, 165, 65, 255);

	// フォント系の色指定
	public static Color32 FontColor1 = new Color32 (255, 255, 255, 255);//white
	public static Color32 FontColor2 = new Color32 (100, 100, 100, 255);//Gray(Dark)
	public static Color32 FontColor3 = new Color32 (115, 115, 115, 255);//Gray(Light)
	public static Color32 FontColor4 = new Color32 (160, 160, 160, 255);//Gray(White)


	/// <summary>
	/// Eleven colours, each byte divided by 256.0f, so 255 maps to about 0.996 (255/256) rather
	/// than 1.0. The three-argument Color constructor sets alpha to 1.
	/// </summary>
	public static Color[] chatOptionColours = new Color[]{
		new Color (221 / 256.0f, 247 / 256.0f, 254 / 256.0f),
		new Color (255 / 256.0f, 179 / 256.0f, 104 / 256.0f),
		new Color (154 / 256.0f, 242 / 256.0f, 136 / 256.0f),
		new Color (122 / 256.0f, 165 / 256.0f, 255 / 256.0f),
		new Color (255 / 256.0f, 98 / 256.0f, 104 / 256.0f),
		new Color (192 / 256.0f, 121 / 256.0f, 239 / 256.0f),
		new Color (219 / 256.0f, 188 / 256.0f, 83 / 256.0f),
		new Color (130 / 256.0f, 234 / 256.0f, 250 / 256.0f),
		new Color (251 / 256.0f, 148 / 256.0f, 204 / 256.0f),
		new Color (167 / 256.0f, 176 / 256.0f, 182 / 256.0f),
		new Color (242 / 256.0f, 233 / 256.0f, 155 / 256.0f)
	};

	/// <summary>
	/// Texture2Dを元にSpriteオブジェクトを作成して返します。
	/// </summary>
	public static Sprite CreateSpriteByTexture2D(Texture2D tex)
	{
		// The rect covers the whole texture, and the pivot Vector2.one * 0.5f is (0.5, 0.5), the
		// sprite's centre. A null tex throws on tex.width.
		return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
	}

	public static bool IsLowSpecDevice()
	{
		// Always reports false, whatever the device.
		return false;
	}


	/// <summary>
	/// Has no initializer, so it stays null until some code assigns it.
	/// </summary>
	static System.Collections.Generic.Dictionary<string, int> AudioNoDictionary;

	/// <summary>
	/// Audio key strings are grouped by prefix: BGM_ for bgm_A00n keys, ENV_ for env_ keys and SE_
	/// for the rest.
	/// </summary>
	public const string BGM_LIGHT = "bgm_A001";
	public const string BGM_INSIDE_CALM = "bgm_A002";
	public const string BGM_JAPAN = "bgm_A003";
	public const string BGM_HAWAII = "bgm_A004";
	public const string BGM_JAZ = "bgm_A005";
	public const string BGM_INSIDE_TECHNO = "bgm_A006";
	public const string BGM_MINIGAME = "bgm_A007";
	public const string BGM_GACHA = "bgm_A008";

	public const string ENV_CITY = "env_city";
	public const string ENV_TALKING_1 = "env_talking1";
	public const string ENV_CAR = "env_car";
	public const string ENV_SEA_WAVE = "env_sea_wave";
	public const string ENV_RIVER_WAVE = "env_river_wave";
	public const string ENV_TALKING_2 = "env_talking2";
	public const string ENV_EATING = "env_eating";

	public const string SE_MOVE_AUTODOOR = "move_autodoor";
	public const string SE_MOVE_FOOTSTEP = "move_footsteps";
	public const string SE_MOVE_CAR = "move_car";
	public const string SE_MOVE_TRAIN = "move_train";
	public const string SE_MOVE_PLAIN = "move_plain";
	public const string SE_MOVE_ELEVATOR = "move_elevator";
	public const string SE_MOVE_DOOR = "move_door";
	public const string SE_OBJECT_POP = "object_pop";
	public const string SE_CELLPHONE_CALL_1 = "cellphone_call";
	public const string SE_CELLPHONE_CALL_2 = "cellphone_call_b";
	public const string SE_CELLPHONE_ACCEPT = "cellphone_accept";
	public const string SE_CELLPHONE_DENY = "cellphone_deny";
	public const string SE_SELECTION = "selection";
	public const string SE_SELECTION_TAP = "selection_tap";
	public const string SE_LEVEL_UP = "level_up";
	public const string SE_RANK_UP = "rank_up";
	public const string SE_FEED_POP = "feed_pop";
	public const string SE_QUEST_GET = "quest_get";
	public const string SE_QUEST_CLEAR = "quest_clear";
	public const string SE_PHOTO_SHOOT = "photo_shoot";
	public const string SE_INVITE = "invite";
	public const string SE_EXP_POP = "exp_pop";
	public const string SE_EXP_GET = "exp_get";
	public const string SE_GET_FANS = "get_fans";
	public const string SE_LOSE_FANS = "lose_fans";
	public const string SE_BUTTON_POSITIVE = "button_positive";
	public const string SE_BUTTON_NEGATIVE = "button_negative";
	public const string SE_BAN = "button_ban";
	public const string SE_CHANGE_TAB_BIG = "change_tab_big";
	public const string SE_ERROR = "erorr";
	public const string SE_GIFT_PRESENT = "gift_present";
	public const string SE_GET_MESSAGE = "get_message";
	public const string SE_CHANGE_CLOTHES = "change_clothes";
	public const string SE_ITEM_PURCHASE = "item_parchase";
	public const string SE_EMOTION_ENJOY = "emotion_enjoy";
	public const string SE_EMOTION_ANGRY = "emotion_angry";
	public const string SE_EMOTION_CRY = "emotion_cry";
	public const string SE_EMOTION_EMB = "emotion_emb";
	/// <summary>
	/// Holds the same string as SE_EMOTION_EMB, so the two constants compare equal.
	/// </summary>
	public const string SE_EMOTION_SUPRISE = "emotion_emb";
	public const string SE_EMOTION_ANOY = "emotion_anoy";
	public const string SE_GACHA_KEY = "gacha_key";
	public const string SE_GACHA_OPEN = "gacha_open";
	public const string SE_GACHA_GET = "gacha_get";
	public const string SE_GACHA_GET_RERA = "gacha_get_rera";
	public const string SE_EMPTY_CART = "empty_cart";
	public const string SE_CARTEN_OPEN_CLOSE = "carten";

	/// <summary>
	/// One MD5 instance is shared by every Md5Sum call.
	/// </summary>
	private static System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

	public static string Md5Sum(byte[] bytes)
	{
		byte[] hashBytes = md5.ComputeHash(bytes);

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each of MD5's 16 bytes becomes lowercase hex padded to two characters. For example,
			// 10 gives "a", which becomes "0a". The result is 32 characters, so the final
			// PadLeft(32) leaves it unchanged.
			sb.Append(System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
		}
		return sb.ToString().PadLeft(32, '0');
	}

	// 金額種類タイプ
	public static int GetAmountTypeNumByStr(string amountType)
	{
		// Null returns -1 here; a null string would also reach default in the switch.
		if (amountType == null)
		{
			return -1;
		}

		// Matching is exact and case-sensitive: "cash" gives 1, but "Cash" gives -1.
		switch (amountType)
		{
		case "xp":
			return 2;
		case "cash":
			return 1;
		case "diamond":
			return 3;
		case "energy":
			return 4;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Alpha 77 of 255 is about 30% opacity; the text colour's 128 is about 50%.
	/// </summary>
	public static Color32 TransparentImageColor = new Color32 (255, 255, 255, 77);
	public static Color32 TransparentTextColor = new Color32 (100, 100, 100, 128);

}
