/*
 * A plain data record for one gift item: item type and ID, source name, receive time and three
 * flags. Each value is exposed through a get/set property that performs no checks.
 */
using UnityEngine;

public class GiftData 
{
    private int itemID;
    private string itemType;
    private string sourceName;
    private bool everReceived;
    private bool everSend;
    private bool everSeen;
    private int recvTime;

    /// <summary>
    /// Leaves the ID and receive time at 0, the strings null and every flag false.
    /// </summary>
    public GiftData()
    {
    }

    /// <summary>
    /// The three flags are not set here and start false.
    /// </summary>
    public GiftData( string _itemType, int _itemID, string _sourceName, int _recvTime)
    {
        itemType = _itemType;
        itemID = _itemID;
        sourceName = _sourceName;
        recvTime = _recvTime;
    }
       
    public int ItemID
    {
        get
        {
            return itemID;
        }
        set
        {
            itemID = value;
        }
    }

    public string ItemType
    {
        get
        {
            return itemType;
        }
        set
        {
            itemType = value;
        }
    }

    public string SourceName
    {
        get
        {
            return sourceName;
        }
        set
        {
            sourceName = value;
        }
    }

    public bool EverReceived
    {
        get
        {
            return everReceived;
        }
        set
        {
            everReceived = value;
        }
    }

    public bool EverSend
    {
        get
        {
            return everSend;
        }
        set
        {
            everSend = value;
        }
    }

    public bool EverSeen
    {
        get
        {
            return everSeen;
        }
        set
        {
            everSeen = value;
        }
    }

    public int RecvTime
    {
        get
        {
            return recvTime;
        }
        set
        {
            recvTime = value;
        }
    }
}
