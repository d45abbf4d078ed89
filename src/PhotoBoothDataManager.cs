/*
 * Maps each category key to its item list and is used as a lazily created shared instance.
 * Construction loads background items from master data and an empty pose list. InitContactsList
 * later builds the character and friend lists from contact models, keeping the contact models
 * themselves in separate lists that ResetContactData drops. Lookups return null for a missing
 * category or ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sollevik;
using Sollevik.Debugging;
public class PhotoBoothDataManager : Dictionary<string, PhotoBoothDataList>
{
	private static PhotoBoothDataManager instance;
	private List<KwPlayerRelationDataModel> npcList;
	private List<KwPlayerRelationDataModel> friendList;

	public PhotoBoothDataManager ()
	{
		Initialize();
	}

	public void AddDataList(string category, PhotoBoothDataList list)
	{
		// An existing list for the category is emptied before removal, so any caller still holding
		// the old list sees it become empty.
		if(ContainsKey(category)) {
			this[category].Clear();
			Remove(category);
		}
		
		Add (category, list);
	}

	public PhotoBoothDataList GetDataList(string category)
	{
		if(ContainsKey(category)) {
			return this[category];
		} 
		
		return null;
	}

	public PhotoBoothData GetData(string category, int dataID)
	{
		PhotoBoothDataList list = GetDataList(category);

		if (list != null) {
			return list.GetData(dataID);
		}

		return null;
	}

	public KwPlayerRelationDataModel GetKwPlayerRelationDataModel(string category, int uid)
	{
		var findlist = GetKwPlayerRelationDataModelList(category);
		return findlist.Find (x => x.UId == uid);
	}
	
	/// <summary>
	/// Any category other than Character, including unknown ones, maps to the friend list.
	/// </summary>
	public List<KwPlayerRelationDataModel> GetKwPlayerRelationDataModelList(string category)
	{
		if (category == PhotoBoothCategory.Character) {
			return npcList;
		} 
		return friendList;
	}

	/// <summary>
	/// Categories other than Character and Friend always count as initialized.
	/// </summary>
	public bool CheckEverInitContactList(string category)
	{
		if (category == PhotoBoothCategory.Character) {
			if (npcList == null && npcList == null) {
				return false;
			}
		} else if (category == PhotoBoothCategory.Friend) {
			if (friendList == null) {
				return false;
			}
		}
		return true;
	}

	public void InitContactsList(List<KwPlayerRelationDataModel> lst, string category)
	{
		if (category == PhotoBoothCategory.Character) {
			// Each contact list is created only once; later calls append to it, while the
			// category's item list is replaced each time.
			if (npcList == null) {
				npcList = new List<KwPlayerRelationDataModel>();
			}
		}
		
		if (category == PhotoBoothCategory.Friend) {
			if (friendList == null) {
				friendList = new List<KwPlayerRelationDataModel>();
			}
		}

		PhotoBoothData data;
		PhotoBoothDataList dataList = new PhotoBoothDataList();
		
		foreach (KwPlayerRelationDataModel element in lst)
		{
			// For Character only NPC contacts are kept, while for Friend every contact is kept.
			if (element.IsNPC && category == PhotoBoothCategory.Character) {
				npcList.Add(element);
				// Price 0 and level 0, so these items pass CheckUseableByLevel.
				data = new PhotoBoothData(element.UId, PhotoBoothCategory.Character, string.Empty, string.Empty, string.Empty, 0, 0);
				dataList.AddData(data);
			} else if (category == PhotoBoothCategory.Friend) {
				friendList.Add(element);
				data = new PhotoBoothData(element.UId, PhotoBoothCategory.Friend, string.Empty, string.Empty, string.Empty, 0, 0);
				dataList.AddData(data);
			}
		}
		if (category == PhotoBoothCategory.Character) {
			// Registers the list on the shared Instance, not on this object.
			Instance.AddDataList(PhotoBoothCategory.Character, dataList);
		} else if (category == PhotoBoothCategory.Friend) {
			Instance.AddDataList(PhotoBoothCategory.Friend, dataList);
		}
	}
	
	public void ResetContactData()
	{
		if (npcList != null) {
			npcList.Clear();
		}
		// After this, CheckEverInitContactList returns false for both contact categories.
		npcList = null;
		if (friendList != null) {
			friendList.Clear();
		}
		friendList = null;
	}

	public void Initialize()
	{
		PhotoBoothDataList tempList = new PhotoBoothDataList();
		PhotoBoothData tempData;
		
		foreach (var element in KwMasterData.LstPhotoBoothData)
		{
			var data = element.Value;
			if (data.Type == PhotoBoothCategory.Background) {
				// The ID doubles as the file name, and the currency is fixed to "cash".
				tempData = new PhotoBoothData(data.Id, data.Type, data.Name, data.Id.ToString(), "cash", data.Price, data.Level);
				tempList.AddData(tempData);
			}
		}
		AddDataList("background", tempList);

		tempList = new PhotoBoothDataList();
		
		AddDataList("pose", tempList);
	}

	public static PhotoBoothDataManager GetInstance()
	{
		if (instance == null) {
			instance = new PhotoBoothDataManager();
			instance.Initialize();
		}
		return instance;
	}
	
	public static PhotoBoothDataManager Instance { get { return GetInstance(); }}
}
