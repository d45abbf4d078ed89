/*
 * Maps each item type string to its ItemDataDic of item definitions, as a lazily created singleton
 * that registers the "avatar" and "interior" types on construction. Lookups and additions go
 * through the type first and fall back to null or no action when the type is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataManager : Dictionary<string, ItemDataDic> {
		static ItemDataManager instance;
		
		public ItemDataManager(){
				Init();
		}

		static public ItemDataManager GetInstance(){
				if (instance == null) {
						instance = new ItemDataManager ();
				}
				
				return instance;
		}

		public void Init(){
				ItemDataDic itemDataDic = new ItemDataDic();
				DebugSetItemDataDic("avatar", itemDataDic);
				AddItemDataDic("avatar", itemDataDic);

				itemDataDic = new ItemDataDic();
				DebugSetItemDataDic("interior", itemDataDic);
				AddItemDataDic("interior", itemDataDic);
		}

		public void DebugSetItemDataDic(string itemType, ItemDataDic itemDataDic){
		}

		static public ItemDataManager Instance {
				get {
						return GetInstance ();
				}
		}

		public void AddItemDataDic(string itemType, ItemDataDic itemDataDic = null) {
				ItemDataDic dic = GetItemDataDic(itemType);
				// The first dictionary registered for a type wins; later calls leave it in place
				// and drop their argument.
				if (dic != null) {
						return;
				}
				if (itemDataDic == null) {
						itemDataDic = new ItemDataDic();
				}
				this[itemType] = itemDataDic;
		}

		public void AddItemData(string itemType, ItemData itemData) {
				ItemDataDic dic = GetItemDataDic(itemType);
				// Items for an unregistered type are discarded without any error.
				if (dic == null) {
						return;
				}
				dic.AddItemData(itemData);
		}

		public ItemDataDic GetItemDataDic(string itemType) {
				if (this.ContainsKey(itemType)) {
						return this[itemType];
				}
				return null;
		}
		                                      
		public ItemData GetItemData(string itemType, int id) {
				ItemDataDic dic = GetItemDataDic(itemType);
				if (dic != null) {
						return dic.GetItemData(id);
				}
				return null;
		}

		public List<ItemData> GetCategoryItemData(string itemType, string category) {
				ItemDataDic dic = GetItemDataDic(itemType);
				// Returns null, not an empty list, when the type is unknown, so callers must check
				// before iterating.
				if (dic != null) {
						return dic.GetCategoryItemData(category);
				}
				return null;
		}
}
