/*
 * Lazily creates one singleton that owns an AvatarItemManager and an InteriorItemManager. Callers
 * reach either one through static getters or by the same type strings that ItemDataManager uses as
 * keys.
 */
using UnityEngine;

public class PlayerItemManager {

		static PlayerItemManager instance;

		private AvatarItemManager avatarItemMgr;
		private InteriorItemManager interiorItemMgr;

		public PlayerItemManager() {
				Init ();
		}

		static public PlayerItemManager GetInstance() {
				if (instance == null) {
						instance = new PlayerItemManager();
				}
				return instance;
		}

		public void Init() {
				avatarItemMgr = new AvatarItemManager ();
				interiorItemMgr = new InteriorItemManager ();
		}

		static public AvatarItemManager GetAvatarItemMgr() {
				return GetInstance ().avatarItemMgr;
		}

		static public InteriorItemManager GetInteriorItemMgr() {
				return GetInstance ().interiorItemMgr;
		}

		static public ItemManagerBase GetItemMgr(string itemType) {
				// Matching is case-sensitive, and any string other than "avatar" or "interior"
				// yields null.
				switch (itemType) {
				case "avatar":
					return PlayerItemManager.GetAvatarItemMgr ();
				case "interior":
					return PlayerItemManager.GetInteriorItemMgr ();
				}
				return null;
		}

}
