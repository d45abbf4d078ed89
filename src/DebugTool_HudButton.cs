/*
 * Replaces the current scene with the DebugTool_Avatar scene when LoadDebugScene is called.
 */
using UnityEngine;

public class DebugTool_HudButton : MonoBehaviour {
	public void LoadDebugScene() {
		Application.LoadLevel("DebugTool_Avatar");
	}
}
