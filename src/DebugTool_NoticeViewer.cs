/*
 * Shows stacked, clickable notices in the top-right corner through IMGUI. InitNotice attaches one
 * DebugNoticeContents component per notice to the viewer's own object and appends it to a list.
 * Each component counts down its lifetime, fades, then shrinks, and finally removes itself from
 * that list through KillEvent and destroys itself. Meanwhile OnGUI draws every listed notice as a
 * button each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugNoticeContents : MonoBehaviour {
	public string title;
	public string message;

	public Action OnClickButtonEvent;
	public Action<DebugNoticeContents> KillEvent;

	private float lifeTime = 5.0f;
	public float alpha = 1.0f;
	public float height = 44;
	public Color noticeColor = Color.black;

	/// <summary>
	/// With the defaults, a notice is fully visible for 5 seconds. Alpha then falls 1 per second
	/// and crosses 0 about a second later. Height then drops 200 per second, so 44 pixels are gone
	/// in 0.22 seconds, about 6.2 seconds in all.
	/// </summary>
	public void Update() {
		this.lifeTime -= Time.deltaTime;
		if (this.lifeTime < 0) {
			this.alpha -= Time.deltaTime;
			this.noticeColor.a = this.alpha;
		}
		if (this.alpha < (0)) {
			this.height -= Time.deltaTime * 200;
		}
		if (this.height < 0) {
			this.Kill();
		}
	}

	private void Kill() {
		if (this.KillEvent != null) {
			this.KillEvent(this);
		}
		GameObject.Destroy (this);
	}
}

public class DebugTool_NoticeViewer : MonoBehaviour {
	private static DebugTool_NoticeViewer sharedInstance;
	private Color guiColor;

	private List<DebugNoticeContents> noticeList = new List<DebugNoticeContents>();

	private void Awake() {
		sharedInstance = this;
	}

	private static DebugTool_NoticeViewer GetInstance() {
		return sharedInstance;
	}

	public static void InitNotice(string title, string message, Color col, Action onClickAction = null) {
		var inst = GetInstance();
		// Returns silently when no viewer has awakened, so notices raised before then are dropped.
		if (inst == null) {
			return;
		}
		var view = inst.gameObject.AddComponent<DebugNoticeContents>();
		view.noticeColor = col;
		view.title = title;
		view.message = message;
		view.OnClickButtonEvent = onClickAction;
		view.KillEvent = (obj) => {
			inst.noticeList.Remove(obj);
		};
		inst.noticeList.Add(view);
	}

	private void OnGUI() {
		if (this.noticeList.Count > 0) {
			GUI.color = this.guiColor;
			GUI.Box (new Rect (Screen.width - 200, 100, 200, 44 * noticeList.Count), string.Empty);
		} else return;

		GUILayout.BeginArea (new Rect(Screen.width - 200, 100, 200, Screen.height - 200));
		GUILayout.BeginVertical ();

		GUI.skin.button.alignment = TextAnchor.UpperLeft;

		foreach (var view in noticeList) {
			GUI.color = view.noticeColor;
			if (GUILayout.Button("["+view.title+"]\n"+view.message, GUILayout.Width(200), GUILayout.Height(view.height))) {
				if (view.OnClickButtonEvent != null) {
					view.OnClickButtonEvent();
				}
			}
		}

		GUI.skin.button.alignment = TextAnchor.MiddleCenter;

		guiColor.a = 1.0f;

		GUI.color = this.guiColor;
		GUILayout.EndVertical ();
		GUILayout.EndArea ();
	}
}
