/*
 * Instantiates a button for a slot under the content parent, labels it with the slot name, and
 * registers the slot as user data for the Up-touch callback.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo;
using pellaNo.Rendering;

namespace veldeRex.DebugTool {
	public class DebugTool_AvatarSlotContent : DeubgTool_AvatarContentBase {
		public void AddSlot(SCustomizationSlot slot, gtEventHandler.CallbackFunction callback) {
			var obj = Object.Instantiate<GameObject>(buttonPrefab.gameObject);
			obj.transform.SetParent(contentParent);
			obj.GetComponentInChildren<Text>().text = slot.name;
			obj.GetComponent<pellaNo.UI.gtButton>().AddCallback(ETouchEvent_Type.Up, callback, slot);
		}
	}
}
