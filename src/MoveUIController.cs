/*
 * Shows a scrollable travel panel of MoveUIContentController entries. Entries are built once, when
 * the first show animation completes. A normal panel builds them from the current scene's map
 * connections. An entrance panel builds them from the list given to InitializeTargetLocation.
 * Showing pans the camera, hides navigation buttons and the bottom HUD, and scales the panel in;
 * closing reverses this.
 */
using System;
using System.Collections.Generic;
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine;
using UnityEngine.UI;

public class MoveUIController : MonoBehaviour
{
	[SerializeField]
	private Transform contentParent;

	[SerializeField]
	private GameObject moveUIContentPrefab;

	[SerializeField]
	private List<string> targetLocationSceneName;

	[SerializeField]
	private KwMapData mapData;

	[SerializeField]
	private ScrollRect scrollRect;

	private Vector2 defaultNormalizedPosition;

	private bool initialized;

	public bool isEntranceUI;

	private KwMapData[] targetMapArray;

	private List<GameObject> scrollContentList = new List<GameObject>();

	private NavigationButton[] buttons;

	private bool isShow;

	private void Awake()
	{
		// Any Canvas component on the content parent is destroyed before entries are added.
		Canvas canvas = this.contentParent.GetComponent<Canvas>();
		if (canvas != null)
		{
			UnityEngine.Object.Destroy(canvas);
		}
	}

	private void Start()
	{
		// A non-entrance panel hides its parent when the scene's "_Travel" variable is 0. The
		// panel itself always starts inactive.
		if (!this.isEntranceUI && pellaNo.gtVariableTable.GetValue(gtGameManager.currentLocation.SceneName + "_Travel") == 0)
		{
			base.transform.parent.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Must be called before an entrance panel is first shown, since Initialize reads this array.
	/// </summary>
	public void InitializeTargetLocation(List<KwMapData> targetMapList)
	{
		this.targetMapArray = targetMapList.ToArray();
	}

	public void Initialize()
	{
		if (this.initialized)
		{
			return;
		}
		if (!this.isEntranceUI)
		{
			this.mapData = KwMasterData.GetMapDataBySceneName(gtGameManager.currentLocation.SceneName);
			// An empty targetLocationSceneName list hides the parent, though the entries below are
			// still built.
			if (this.targetLocationSceneName.Count == 0)
			{
				base.transform.parent.gameObject.SetActive(false);
			}
			foreach (KwMapConnection connection in this.mapData.ListConnection)
			{
				KwMapData targetMap = KwMasterData.GetMapDataBySpotId(connection.MapId);
				// Walk, date, event and entrance destinations are left out. Every other connection
				// becomes an entry priced by the connection's coin value.
				if (!(targetMap.way2go == "walk") && !(targetMap.way2go == "date") && !(targetMap.way2go == "event") && !(targetMap.way2go == "entrance"))
				{
					GameObject entry = UnityEngine.Object.Instantiate<GameObject>(this.moveUIContentPrefab);
					MoveUIContentController entryController = entry.GetComponent<MoveUIContentController>();
					entryController.Initialize(targetMap, connection.Coin);
					entry.transform.SetParent(this.contentParent);
					entry.transform.localScale = Vector3.one;
					this.scrollContentList.Add(entry);
				}
			}
		}
		else
		{
			KwMapData[] targetMaps = this.targetMapArray;
			for (int i = 0; i < targetMaps.Length; i++)
			{
				KwMapData targetMap = targetMaps[i];
				GameObject entry = UnityEngine.Object.Instantiate<GameObject>(this.moveUIContentPrefab);
				MoveUIContentController entryController = entry.GetComponent<MoveUIContentController>();
				// way2go is rewritten on the map data: "date" wins if the scene name contains it.
				// An event scene is kept only if the event manager reports it enterable; otherwise
				// its entry is destroyed and skipped. Everything else is "entrance", and these
				// entries are always free.
				targetMap.way2go = "entrance";
				if (targetMap.scene_name.Contains("date"))
				{
					targetMap.way2go = "date";
				}
				else
				{
					if (targetMap.scene_name.Contains("event"))
					{
						if (!GameEventManager.Instance.CheckEventSceneEnterable(targetMap.scene_name))
						{
							UnityEngine.Object.Destroy(entry);
							continue;
						}
						targetMap.way2go = "event";
					}
				}
				entryController.Initialize(targetMap, 0);
				entry.transform.SetParent(this.contentParent);
				entry.transform.localScale = Vector3.one;
				this.scrollContentList.Add(entry);
			}
		}
		this.initialized = true;
	}

	private void StartShow()
	{
		if (this.isShow)
		{
			return;
		}
		// Entries stay hidden while the panel scales in and are switched on again in
		// OnCompleteShow.
		foreach (GameObject entry in this.scrollContentList)
		{
			entry.SetActive(false);
		}
		SceneCamera sceneCamera = Camera.main.GetComponent<SceneCamera>();
		if (sceneCamera != null)
		{
			sceneCamera.constrainX = true;
			Vector3 position = base.transform.position;
			position.y = 0f;
			position.z = -10f;
			// Locks the camera on x and pans it 300 units right of the panel, at y 0 and z -10,
			// over 0.5 seconds.
			sceneCamera.PanCameraTo(position + Vector3.right * 300f, 0.5f);
		}
		this.isShow = true;
		base.transform.localScale = Vector3.zero;
		base.gameObject.SetActive(true);
		// iTween reaches OnCompleteShow by name, so renaming it skips building and showing the
		// entries.
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			Vector3.one,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeOutCirc,
			"oncomplete",
			"OnCompleteShow"
		}));
	}

	public void OnClickShowButton()
	{
		// Ignored while a character talks or the phone chat is open. Otherwise the button toggles
		// between show and close.
		if (KwGameManager.GetInstance().IsCharacterTalking || HudController.GetInstance().bottomHudController.phoneChatOpened)
		{
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if (this.isShow)
		{
			this.OnClickCloseButton();
			return;
		}
		this.StartShow();
		if (!this.isEntranceUI)
		{
			// The navigation buttons found here are cached so that closing re-enables the same
			// objects.
			this.buttons = UnityEngine.Object.FindObjectsOfType<NavigationButton>();
			NavigationButton[] navigationButtons = this.buttons;
			for (int i = 0; i < navigationButtons.Length; i++)
			{
				NavigationButton navigationButton = navigationButtons[i];
				navigationButton.gameObject.SetActive(false);
			}
		}
		HudController.GetInstance().HideBottomHud();
	}

	public void OnClickCloseButton()
	{
		if (HudController.GetInstance().bottomHudController.phoneChatOpened)
		{
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
		this.StartHide();
		if (!this.isEntranceUI)
		{
			NavigationButton[] navigationButtons = this.buttons;
			for (int i = 0; i < navigationButtons.Length; i++)
			{
				NavigationButton navigationButton = navigationButtons[i];
				navigationButton.gameObject.SetActive(true);
			}
		}
		HudController.GetInstance().ShowBottomHud();
	}

	public void StartHide()
	{
		SceneCamera sceneCamera = Camera.main.GetComponent<SceneCamera>();
		if (sceneCamera != null)
		{
			sceneCamera.constrainX = false;
		}
		this.isShow = false;
		// When shrinking finishes, iTween calls OnCompleteHide by name, which deactivates the
		// panel and restores scale one.
		iTween.ScaleTo(base.gameObject, iTween.Hash(new object[]
		{
			"islocal",
			true,
			"scale",
			Vector3.zero,
			"time",
			0.2f,
			"easetype",
			iTween.EaseType.easeOutCirc,
			"oncomplete",
			"OnCompleteHide",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnCompleteShow()
	{
		if (this.scrollRect == null)
		{
			this.scrollRect = base.GetComponentInChildren<ScrollRect>();
		}
		// The scroll resets to its normalized origin on every show. Initialize does nothing after
		// its first run.
		this.scrollRect.normalizedPosition = Vector2.zero;
		this.Initialize();
		foreach (GameObject entry in this.scrollContentList)
		{
			entry.SetActive(true);
		}
	}

	private void OnCompleteHide()
	{
		base.gameObject.SetActive(false);
		base.gameObject.transform.localScale = Vector3.one;
	}
}
