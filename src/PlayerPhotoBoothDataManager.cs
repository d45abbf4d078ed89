/*
 * A lazily created, shared list of owned photo booth entries, each identified by Id. Adding an
 * entry skips any Id already present, and AddItemCount creates the entry first when it is missing.
 * The Check methods combine ownership with the player's level from KwGameManager and with flags on
 * PhotoBoothData to decide whether an item can be used, bought or is level-locked. GetItemByType
 * filters owned entries by looking up each one's category through PhotoBoothDataManager.
 */
using System.Collections.Generic;

public class PlayerPhotoBoothDataManager : List<KwMyPhotoBoothData>
{
	private static PlayerPhotoBoothDataManager instance;

	public PlayerPhotoBoothDataManager()
	{
		Initialize();
	}

	public static PlayerPhotoBoothDataManager GetInstance()
	{
		if (instance == null)
		{
			instance = new PlayerPhotoBoothDataManager();
		}
		return instance;
	}

	public static PlayerPhotoBoothDataManager Instance
	{
		get
		{
			return GetInstance();
		}
	}

	public void AddItem(KwMyPhotoBoothData data)
	{
		// Ids stay unique in the list, so an entry whose Id already exists is dropped silently,
		// even if its other fields differ.
		if (!base.Exists((KwMyPhotoBoothData v) => v.Id == data.Id))
		{
			Add(data);
		}
	}

	public void AddItemCount(int Id)
	{
		KwMyPhotoBoothData kwMyPhotoBoothData;
		// Each call raises both counters by one, whether the entry was found or just created.
		if (base.Exists((KwMyPhotoBoothData v) => v.Id == Id))
		{
			kwMyPhotoBoothData = base.Find((KwMyPhotoBoothData v) => v.Id == Id);
		}
		else
		{
			kwMyPhotoBoothData = new KwMyPhotoBoothData();
			kwMyPhotoBoothData.Id = Id;
			AddItem(kwMyPhotoBoothData);
		}
		kwMyPhotoBoothData.Quantity++;
		kwMyPhotoBoothData.GiftAbleQuatity++;
	}

	public int GetTotal()
	{
		return base.Count;
	}

	public void ClearData()
	{
		Clear();
	}

	/// <summary>
	/// Owned items are always usable. An unowned item is blocked only when it is level-gated and
	/// the player's level is below UnlockLevel.
	/// </summary>
	public bool CheckCanUse(PhotoBoothData photoBoothdata)
	{
		if (CheckIsOwn(photoBoothdata.DataID))
		{
			return true;
		}
		if (photoBoothdata.CheckUseableByLevel() && !CheckLvEnough(photoBoothdata))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// An item is buyable only when it is unowned, flagged as buyable, and the level requirement is
	/// met.
	/// </summary>
	public bool CheckCanToBuy(PhotoBoothData photoBoothdata)
	{
		if (CheckIsOwn(photoBoothdata.DataID))
		{
			return false;
		}
		if (photoBoothdata.CheckUseableByBuy() && CheckLvEnough(photoBoothdata))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// This returns exactly the opposite of CheckCanUse for the same input.
	/// </summary>
	public bool CheckLvLocked(PhotoBoothData photoBoothdata)
	{
		if (CheckIsOwn(photoBoothdata.DataID))
		{
			return false;
		}
		if (photoBoothdata.CheckUseableByLevel() && !CheckLvEnough(photoBoothdata))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A level equal to UnlockLevel counts as enough; for example, level 10 with UnlockLevel 10
	/// passes.
	/// </summary>
	public bool CheckLvEnough(PhotoBoothData photoBoothdata)
	{
		if (KwGameManager.Instance.PlayerInfo.Level < photoBoothdata.UnlockLevel)
		{
			return false;
		}
		return true;
	}

	public bool CheckIsOwn(int dataID)
	{
		if (base.Exists((KwMyPhotoBoothData v) => v.Id == dataID))
		{
			return true;
		}
		return false;
	}

	public List<KwMyPhotoBoothData> GetItemByType(string category)
	{
		List<KwMyPhotoBoothData> list = new List<KwMyPhotoBoothData>();
		PhotoBoothDataManager instance = PhotoBoothDataManager.Instance;
		foreach (KwMyPhotoBoothData item in this)
		{
			// The lookup uses the requested category together with the Id, and the returned
			// Category is then compared so only matching entries are kept.
			PhotoBoothData photoBoothData = instance.GetData(category, item.Id);
			if (photoBoothData.Category == category)
			{
				list.Add(item);
			}
		}
		return list;
	}

	public void Initialize()
	{
	}
}
