/*
 * Adds one button under the content parent for each customization, labels it with the name, and
 * passes the customization as user data to the Up-touch callback.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo;
using pellaNo.Rendering;

namespace veldeRex.DebugTool {
	public class DebugTool_AvatarCustomizeContent : DeubgTool_AvatarContentBase {
		public void AddCustomization(SCustomization customization, gtEventHandler.CallbackFunction callBack) {
			var obj = Object.Instantiate<GameObject>(buttonPrefab.gameObject);
			obj.transform.SetParent(contentParent);
			// A null customization becomes a None button whose callback is registered without user
			// data.
			if (customization == null) {
				obj.GetComponentInChildren<Text>().text = "None";
				obj.GetComponent<pellaNo.UI.gtButton>().AddCallback(ETouchEvent_Type.Up, callBack);
				return;
			}
			obj.GetComponentInChildren<Text>().text = customization.name;
			obj.GetComponent<pellaNo.UI.gtButton>().AddCallback(ETouchEvent_Type.Up, callBack, customization);
		}
	}
}
