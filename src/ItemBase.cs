/*
 * Describes an owned item by its type string, id and count, and resolves its display name and
 * category by looking up the matching definition in the ItemDataManager singleton on every read.
 */
using UnityEngine;

public class ItemBase {
		public int id;
		public int count;
		public string itemType;

		public ItemBase(){
		}
		
		public ItemBase(int _id){
				id = _id;
		}

		public int Count {
				get { return this.count; }
				set { this.count = value; }
		}
		
		public int ID {
				get { return this.id; }
				set { this.id = value; }
		}

		public string ItemType {
				get { return this.itemType; }
				set { this.itemType = value; }
		}

		public string Name {
				// If itemType is not registered, GetItemData returns null and reading this
				// property throws NullReferenceException.
				get { return ItemDataManager.Instance.GetItemData(this.itemType, this.id).Name; }
		}

		public string Category {
				get { return ItemDataManager.Instance.GetItemData(this.itemType, this.id).Category; }
		}
}
