/*
 * Holds the player's gift entries as a lazily created singleton list, seeded on construction with
 * 13 placeholder avatar gifts whose timestamps step back from the current time. Callers read
 * entries by index, count the ones not yet seen, and purge the ones already received. Registered
 * listeners are told to refresh through NotifyListerner, which no method here calls itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftDataManager : List<GiftData>
{
	static private GiftDataManager instance = null;

    List<NoticeListenerInterface> listenerList = null;

	
	public GiftDataManager()
	{
		Initialize();
	}

	// シングルトン関数
	static public GiftDataManager GetInstance()
	{
		if (instance == null) {
			instance = new GiftDataManager();
		}
		
		return instance;
	}
	
	static public GiftDataManager Instance {
		get {
			return GetInstance();
		}
	}

	public void AddGiftData(GiftData data)
	{
		Add(data);
	}

	public GiftData GetGiftData(int index)
	{
		// Only the upper bound is checked. With 13 entries, index 13 returns null, but a negative
		// index reaches the List indexer and throws ArgumentOutOfRangeException.
		if (index >= Count) {
			return null;
		}
		
		return this[index];
	}

	/// <summary>
	/// プレゼントとしてすでに見たデータが残っている場合に削除する。
	/// 参照があるとよくないが…。
	/// </summary>
	public void DeleteEverReceiveGiftData()
	{
        // Removes every entry whose EverReceived flag is set. The remaining entries shift down, so
        // an index taken earlier may now point at a different gift.
        RemoveAll(v => v.EverReceived == true);
	}

	//仮で適当にいれておく
	public void Initialize()
	{
		// Offsets run from 1 second to 8,000,000 seconds (about 93 days) before now. Each call
		// appends another 13 entries to whatever the list already holds.
		AddGiftData(new GiftData("avatar", 1, "TestPlayerName1", (int)gtHelpers.SecondsSince1970(false) - 1));
		AddGiftData(new GiftData("avatar", 2, "TestPlayerName2", (int)gtHelpers.SecondsSince1970(false) - 100));
		AddGiftData(new GiftData("avatar", 3, "TestPlayerName3", (int)gtHelpers.SecondsSince1970(false) - 1000));
		AddGiftData(new GiftData("avatar", 4, "TestPlayerName4", (int)gtHelpers.SecondsSince1970(false) - 10000));
		AddGiftData(new GiftData("avatar", 5, "TestPlayerName5", (int)gtHelpers.SecondsSince1970(false) - 100000));
		AddGiftData(new GiftData("avatar", 6, "TestPlayerName6", (int)gtHelpers.SecondsSince1970(false) - 1000000));
		AddGiftData(new GiftData("avatar", 7, "TestPlayerName7", (int)gtHelpers.SecondsSince1970(false) - 2000000));
		AddGiftData(new GiftData("avatar", 8, "TestPlayerName8", (int)gtHelpers.SecondsSince1970(false) - 3000000));
		AddGiftData(new GiftData("avatar", 9, "TestPlayerName9", (int)gtHelpers.SecondsSince1970(false) - 4000000));
		AddGiftData(new GiftData("avatar", 10, "TestPlayerName10", (int)gtHelpers.SecondsSince1970(false) - 5000000));
		AddGiftData(new GiftData("avatar", 11, "TestPlayerName11", (int)gtHelpers.SecondsSince1970(false) - 6000000));
		AddGiftData(new GiftData("avatar", 12, "TestPlayerName12", (int)gtHelpers.SecondsSince1970(false) - 7000000));
		AddGiftData(new GiftData("avatar", 13, "TestPlayerName13", (int)gtHelpers.SecondsSince1970(false) - 8000000));


        // The listener list is created after the seeding, so calling Initialize again replaces it
        // and drops every registered listener.
        listenerList = new List<NoticeListenerInterface>();
    }

    public void AddListener(NoticeListenerInterface newListener)
    {
        foreach (NoticeListenerInterface listener in listenerList)
        {
            // Operands typed as an interface compare by reference, so the same object is
            // registered only once.
            if (newListener == listener)
            {
                return;
            }
        }

        listenerList.Add(newListener);
    }

    /// <summary>
    /// 表示更新をリスナーへ通知する。
    /// </summary>
    public void NotifyListerner()
    {
        // Listeners run in registration order. Adding a listener from inside UpdateNotice changes
        // the list during enumeration and throws InvalidOperationException.
        foreach (NoticeListenerInterface listener in listenerList)
        {
            listener.UpdateNotice();
        }
    }

    /// <summary>
    /// ギフト内の未開封ギフト数を数えて返す。
    /// </summary>
    public int GetNotSeenCount()
    {
        int seenCount = 0;
        foreach(var data in this){
            if (!data.EverSeen)
            {
                seenCount++;
            }
        }
        
        return seenCount;
    }
}
