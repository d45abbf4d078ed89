/*
 * Copies the inspector-assigned NPC masters that have non-empty avatarData into a static
 * dictionary keyed by id, so lookups work from any scene. The first entry for an id wins, and a
 * lookup throws for an unknown id.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugTool_AvatarMaster : MonoBehaviour {
	public DebugNPCMaster[] masterArray;
	[SerializeField] private static Dictionary<int, DebugNPCMaster> npcMaster = new Dictionary<int, DebugNPCMaster>();

	private void Awake() {
		DontDestroyOnLoad(this.gameObject);
		foreach (var master in masterArray) {
			if (npcMaster.ContainsKey(master.id)) continue;

			if (string.IsNullOrEmpty(master.avatarData) == false) {
				npcMaster.Add(master.id, master);
				try {
					// The parsed result is discarded. This only logs the raw string and the
					// exception when avatarData fails to parse, and the entry stays registered
					// either way.
					MiniJSON.Json.Deserialize(master.avatarData);
				} catch (System.Exception e) {
					Debug.LogError(master.avatarData);
					Debug.LogError(e);
				}
			}
		}
	}

	public static DebugNPCMaster GetAvatarMasterDataByName(int id) {
		return npcMaster[id];
	}
}
