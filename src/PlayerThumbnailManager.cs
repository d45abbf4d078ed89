/*
 * Player and NPC thumbnail sprites are found through three tiers: an in-memory dictionary keyed by
 * uid, a cached JPG in persistent storage checked against a thumbLast stamp stored in PlayerPrefs,
 * and a download from the image server. GetThumbnail is a coroutine that walks these tiers in
 * order. Each successful decode in the three-argument GetPlayerThumbnailSprite writes the bytes to
 * disk, records the stamp and adds a dictionary entry. When a tier fails, the code moves on, and a
 * failed download ends in a default sprite that is loaded once from Resources and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PlayerThumbnailManager
{
	private static PlayerThumbnailManager instance;

	/// <summary>
	/// Keyed by player uid. Each value holds the sprite and the thumbLast stamp it was decoded for.
	/// </summary>
	private Dictionary<string, PlayerThumbnailData> dataDic;

	/// <summary>
	/// Set after the first directory check so that later path calls skip the filesystem.
	/// </summary>
	private bool everCheckPlayerThumbnailPath;

	private Sprite defaultSprite;

	/// <summary>
	/// Prefix for the PlayerPrefs key that holds each uid's file stamp; for example, uid "abc"
	/// gives "PlayerThumbLast_abc".
	/// </summary>
	private string fileThumbLastLabel = "PlayerThumbLast_";

	public PlayerThumbnailManager()
	{
		Initialize();
	}

	public static PlayerThumbnailManager GetInstance()
	{
		if (instance == null)
		{
			instance = new PlayerThumbnailManager();
		}
		return instance;
	}

	public static PlayerThumbnailManager Instance
	{
		get
		{
			return GetInstance();
		}
	}

	public void Initialize()
	{
		if (dataDic == null)
		{
			dataDic = new Dictionary<string, PlayerThumbnailData>();
		}
	}

	/// <summary>
	/// The callback runs synchronously. If the resource is missing it receives null, and since
	/// defaultSprite stays null, the next call tries the load again.
	/// </summary>
	public void GetDefaultSprite(Action<Sprite> completeCallback)
	{
		if (defaultSprite != null)
		{
			completeCallback(defaultSprite);
			return;
		}
		defaultSprite = Resources.Load<Sprite>("Image/player_default_thumbnail");
		if (defaultSprite == null)
		{
			gtLogger.Log("thumbnail default image file dont exist:player_default_thumbnail");
		}
		completeCallback(defaultSprite);
	}

	public void GetNPCThumbnail(int uid, Action<Sprite> completeCallback)
	{
		// On load failure the callback gets the default sprite instead.
		pellaNo.Manager.gtFileManager.LoadExternalTexture("NPC", uid.ToString(), delegate(Texture2D texture)
		{
			completeCallback(Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one * 0.5f));
		}, delegate
		{
			gtLogger.Log("npc_thumbnail: " + uid + " file dont exist,use default image");
			GetDefaultSprite(delegate(Sprite sprite)
			{
				completeCallback(sprite);
			});
		}, ".png");
	}

	public Sprite GetPlayerThumbnailSprite(string uid, uint thumbLast)
	{
		// A thumbLast of 0 never matches, so stamp 0 always bypasses the memory cache.
		if (dataDic.ContainsKey(uid) && thumbLast != 0 && thumbLast == dataDic[uid].thumbLast)
		{
			return dataDic[uid].sprite;
		}
		return null;
	}

	public PlayerThumbnailData GetPlayerThumbnailData(string uid)
	{
		if (dataDic.ContainsKey(uid))
		{
			return dataDic[uid];
		}
		return null;
	}

	public void AddPlayerThumbnailData(PlayerThumbnailData data)
	{
		// An existing uid is left unchanged here, while UpdatePlayerThumbnailData replaces only
		// entries that already exist.
		if (!dataDic.ContainsKey(data.uid))
		{
			dataDic.Add(data.uid, data);
		}
	}

	public void UpdatePlayerThumbnailData(PlayerThumbnailData data)
	{
		if (dataDic.ContainsKey(data.uid))
		{
			dataDic[data.uid] = data;
		}
	}

	public IEnumerator GetThumbnail(string uid, uint thumbLast, Action<Sprite> completeCallback)
	{
		Sprite sprite = Instance.GetPlayerThumbnailSprite(uid, thumbLast);
		if (sprite != null)
		{
			if (completeCallback != null)
			{
				completeCallback(sprite);
			}
			gtLogger.Log("GetPlayerThumbnailSprite in cache");
			yield break;
		}
		// A missing key reads as "0", which can never match because a thumbLast of 0 is excluded
		// below.
		string strTime = PlayerPrefs.GetString(fileThumbLastLabel + uid, "0");
		uint fileLastTime = Convert.ToUInt32(strTime);
		// For example, thumbLast 1700 with a stored "1700" tries the file, while a stored "1600"
		// goes straight to the web.
		if (thumbLast != 0 && thumbLast == fileLastTime)
		{
			string filePath = GetPlayerThumbnailFilePath(uid);
			if (File.Exists(filePath))
			{
				WWW file = new WWW("file://" + GetPlayerThumbnailFilePath(uid));
				yield return file;
				sprite = GetPlayerThumbnailSprite(uid, thumbLast, file);
				file.Dispose();
				if (sprite != null)
				{
					gtLogger.Log("GetPlayerThumbnailSprite in file");
					if (completeCallback != null)
					{
						completeCallback(sprite);
					}
					yield break;
				}
			}
		}
		// Reached on a stamp mismatch, a missing file, or a file that failed to decode.
		WWW www = GetPlayerThumbnailWWW(uid);
		yield return www;
		sprite = GetPlayerThumbnailSprite(uid, thumbLast, www);
		www.Dispose();
		if (sprite != null)
		{
			gtLogger.Log("GetPlayerThumbnailSprite in web");
			if (completeCallback != null)
			{
				completeCallback(sprite);
			}
		}
		else
		{
			gtLogger.Log("GetPlayerThumbnailSprite fail, use default thumbnail");
			if (completeCallback != null)
			{
				GetDefaultSprite(delegate(Sprite spriteObj)
				{
					completeCallback(spriteObj);
				});
			}
		}
	}

	public WWW GetPlayerThumbnailWWW(string uid)
	{
		return new WWW(KwServerRequest.ImageServerUrl + "/a/user/" + uid);
	}

	public Sprite GetPlayerThumbnailSprite(string uid, uint thumbLast, WWW www)
	{
		// On error it returns null and leaves the memory cache, the file and the stamp untouched.
		if (www.error != null)
		{
			gtLogger.Log("load player thumbnail error:" + www.error);
			return null;
		}
		// LoadImage replaces the texture's contents with the decoded image, but the sprite rect is
		// fixed at 130 by 130 from the bottom-left corner.
		Texture2D texture = new Texture2D(130, 130, TextureFormat.RGB24, false);
		texture.LoadImage(www.bytes);
		texture.Apply(false, false);
		Sprite result = Sprite.Create(texture, new Rect(0f, 0f, 130f, 130f), new Vector2(0.5f, 0.5f));
		try
		{
			// A failed write is only logged, and the sprite is still returned.
			File.WriteAllBytes(GetPlayerThumbnailFilePath(uid), www.bytes);
		}
		catch (Exception ex)
		{
			gtLogger.Log(ex.StackTrace);
		}
		// The stamp is saved so that a later GetThumbnail call with the same thumbLast can read
		// the file.
		PlayerPrefs.SetString(fileThumbLastLabel + uid, thumbLast.ToString());
		PlayerThumbnailData data = new PlayerThumbnailData
		{
			uid = uid,
			sprite = result,
			thumbLast = thumbLast
		};
		Instance.AddPlayerThumbnailData(data);
		return result;
	}

	public string GetPlayerThumbnailPath()
	{
		string folderName = "Thumb";
		string thumbnailPath = Application.persistentDataPath + "/" + folderName;
		// Replaces the "mnt/sdcard/Android" segment of the persistent path with "data" before the
		// directory is checked.
		thumbnailPath = thumbnailPath.Replace("mnt/sdcard/Android", "data");
		if (!everCheckPlayerThumbnailPath)
		{
			if (!Directory.Exists(thumbnailPath))
			{
				Directory.CreateDirectory(thumbnailPath);
			}
			everCheckPlayerThumbnailPath = true;
		}
		return thumbnailPath;
	}

	public string GetPlayerThumbnailFilePath(string playerUid)
	{
		// For example, uid "abc" gives persistentDataPath/Thumb/player_thumbnail_abc.jpg.
		return GetPlayerThumbnailPath() + "/player_thumbnail_" + playerUid + ".jpg";
	}
}
