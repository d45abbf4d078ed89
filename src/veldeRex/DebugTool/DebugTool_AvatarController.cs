/*
 * Builds an avatar inspection screen for a FlashScene. Three scrollbars pan and zoom the scene
 * camera. A slot list and a customization list are filled from the avatar's scene data, and
 * clicking their buttons switches the current slot or changes its customization. Update highlights
 * the buttons whose labels match the current slot and its displayed customization. OnGUI adds a
 * field and button to play an animation by name, plus a panel that exports or imports the avatar
 * data as JSON through AvatarService.
 */
using pellaNo;
using pellaNo.Objects;
using pellaNo.Rendering;
using pellaNo.UI;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

namespace veldeRex.DebugTool {
	public class DebugTool_AvatarController : MonoBehaviour {
		public FlashScene avatar;
		public SceneCamera sceneCamera;
		public Scrollbar lrScrollBar;
		public Scrollbar udScrollBar;
		public Scrollbar zoomScrollBar;
		public DebugTool_AvatarCustomizeContent customizeContent;
		public DebugTool_AvatarSlotContent slotContent;

		public float sliderRatio = 1.0f;
		public float zoomRatio = 300.0f;
		private string json = string.Empty;
		private string animationName = "アニメーションの名前を入力";
		private SCustomizationSlot currentSlot;
		private bool showJson = false;

		private void Awake() {
			KwServiceManager.Initialize();
		}

		// Use this for initialization
		private void Start() {
			Initialize();
		}

		// Update is called once per frame
		private void Update() {
			avatar.gameObject.SetActive(true);
			// Each scrollbar value in 0..1 is centered to -0.5..0.5 and scaled by sliderRatio. For
			// example, lr at 1 and ud at 0 with ratio 1 gives down*(-0.5) + right*0.5, placing the
			// camera at (0.5, 0.5, -10).
			sceneCamera.transform.position = (Vector3.down * (udScrollBar.value - 0.5f) + Vector3.right * (lrScrollBar.value - 0.5f)) * sliderRatio + Vector3.back * 10;
			sceneCamera.SetZoom(zoomScrollBar.value * zoomRatio);

			// Buttons are matched by label text, so entries sharing a name are highlighted
			// together. Each Text's parent must hold an Image, or the color assignment throws.
			foreach (Text textComponent in slotContent.GetComponentsInChildren<Text>()) {
				if (textComponent.text == currentSlot.name) {
					textComponent.transform.parent.GetComponentInChildren<Image>().color = Color.green;
				} else {
					textComponent.transform.parent.GetComponentInChildren<Image>().color = Color.white;
				}
			}

			foreach (Text textComponent in customizeContent.GetComponentsInChildren<Text>()) {
				if (textComponent.text == currentSlot.GetDisplayedCustomizationName) {
					textComponent.transform.parent.GetComponentInChildren<Image>().color = Color.green;
				} else {
					textComponent.transform.parent.GetComponentInChildren<Image>().color = Color.white;
				}
			}
		}

		/// <summary>
		/// Slot buttons are built first. The first slot then becomes current and fills the
		/// customization list, so scene data with no slots throws here.
		/// </summary>
		private void Initialize() {
			InitializeCustomizeSlot();
			currentSlot = avatar.GetSceneData().slots[0];
			InitializeCustomization(currentSlot);
		}

		private void InitializeCustomization(SCustomizationSlot slot) {
			// The leading None entry is registered without user data, so button positions run one
			// ahead of slot.customizations.
			customizeContent.AddCustomization(null, OnClickCustomizeButton);
			foreach (SCustomization customization in slot.customizations) {
				customizeContent.AddCustomization(customization, OnClickCustomizeButton);
			}
		}

		private void InitializeCustomizeSlot() {
			foreach (SCustomizationSlot customizeSlot in avatar.GetSceneData().slots) {
				slotContent.AddSlot(customizeSlot, OnClickSlotButton);
			}
		}

		private void OnClickCustomizeButton(gtEvent obj) {
			if (obj == null) currentSlot.ChangeCustomization(0, avatar);
			else {
				SCustomization customization = (SCustomization)obj.UserData;
				// Index 0 means no customization, so list position i maps to i + 1; the first
				// customization passes 1. An item missing from the list gives IndexOf -1, which
				// also maps to 0.
				currentSlot.ChangeCustomization(currentSlot.customizations.IndexOf(customization) + 1, avatar);
			}
		}

		private void OnClickSlotButton(gtEvent obj) {
			// The old buttons are cleared before the new slot's list is built, and currentSlot
			// switches only after that.
			customizeContent.ClearContents();
			SCustomizationSlot slot = (SCustomizationSlot)obj.UserData;
			InitializeCustomization(slot);
			currentSlot = slot;
		}

		private void OnGUI() {
			GUILayout.BeginArea(new Rect(Screen.width / 2 + 130, 40, 200, 400));
			GUILayout.BeginVertical();
			animationName = GUILayout.TextField(animationName, GUILayout.Height(30));
			if (GUILayout.Button("再生", GUILayout.Height(88))) {
				avatar.GetComponent<Animator>().Play(animationName);
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();

			if (showJson) {
				json = GUI.TextArea(new Rect(Screen.width / 2 - 300, Screen.height / 2, 600, Screen.height / 2 - 50), json);
				if (GUI.Button(new Rect(Screen.width / 2 - 350, 40, 160, 88), "Hide Params")) {
					showJson = false;
				}
				if (GUI.Button(new Rect(Screen.width / 2 - 350, 128, 160, 88), "Import By Json")) {
					AvatarService.GetInstance().LoadAvatarData(avatar, json, false);
				}
			} else {
				if (GUI.Button(new Rect(Screen.width / 2 - 350, 40, 160, 88), "Show Params")) {
					// Newlines are stripped from the exported string before it is shown. Import By
					// Json passes the edited text, as it stands, to LoadAvatarData.
					json = AvatarService.GetInstance().GetAvatarDataString(avatar).Replace("\n", string.Empty);
					showJson = true;
				}
			}
		}
	}
}
