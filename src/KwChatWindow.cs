/// <summary>
/// Shows a chat node's pages and answer buttons in a KwChatUIObject, and turns the chat into camera
/// moves, HUD changes and queued actions. Start creates the UI object through Init, wires its
/// click, off-touch and closed callbacks, and registers with KwChatUIManager. RefreshUI then styles
/// the window for the node, and SetCurrentWindow shows pages through NextPage. Clicks open the
/// window, page forward or fire the single blank option, while Open and Close zoom the camera in
/// and out and toggle the talking flag. The path list holds the option indices chosen since Open;
/// it is sent with each chat option action and decides whether Close posts the action queue.
/// </summary>
public class KwChatWindow : pellaNo.GameSystems.BaseChatWindow
{
	/// <summary>
	/// Init clones this prefab, or with create false uses it directly as the chat UI object.
	/// </summary>
	public KwChatUIObject chatPrefab;

	/// <summary>
	/// Picks the side: it sets the canvas x offset in RefreshUI and the sign of the 300 unit camera
	/// shift in ZoomCameraToChat and Close.
	/// </summary>
	public bool onRight;

	/// <summary>
	/// When true, ClearChat leaves the window state alone after the UI reports it closed.
	/// </summary>
	public bool IsManual;

	/// <summary>
	/// HUD windows move their children to the UI layer and draw on the Hud sorting layer at the
	/// canvas origin.
	/// </summary>
	public bool IsHud;

	/// <summary>
	/// While true, RefreshUI ignores every node, null included.
	/// </summary>
	public bool Lock;

	private KwChatUIObject m_chatWindow;

	public pellaNo.Manager.ChatNodeData nodeData;

	/// <summary>
	/// Guard checked by ChatOptionSelected; Open and NextPage reset it to false.
	/// </summary>
	private bool optionSelected;

	/// <summary>
	/// Seconds since 1970 of the last accepted option click, used for the one second debounce.
	/// </summary>
	private uint lastTime;

	/// <summary>
	/// Option indices chosen since Open, in order; Open clears it and CannotAffordOption drops its
	/// last entry.
	/// </summary>
	private System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();

	public KwChatUIObject ChatWindow
	{
		get
		{
			return m_chatWindow;
		}
	}

	/// <summary>
	/// Opens the first found window whose active node is marked autoOpen, so at most one window
	/// opens per call.
	/// </summary>
	public static void SearchAndPlayAutoOpenNode()
	{
		KwChatWindow[] chatWindows = UnityEngine.Object.FindObjectsOfType<KwChatWindow>();
		for (int i = 0; i < chatWindows.Length; i++)
		{
			KwChatWindow kwChatWindow = chatWindows[i];
			if (kwChatWindow.ActiveChatNode != null && kwChatWindow.ActiveChatNode.autoOpen)
			{
				kwChatWindow.Open();
				break;
			}
		}
	}

	public void Start()
	{
		base.Start();
		Init(true);
		if (this.IsHud)
		{
			for (int i = 0; i < base.GetComponentsInChildren<UnityEngine.Transform>().Length; i++)
			{
				UnityEngine.Transform child = base.GetComponentsInChildren<UnityEngine.Transform>()[i];
				child.gameObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
			}
		}
		// Registering lets the manager track this window; OnDestroy unregisters it.
		pellaNo.Objects.gtSingleton<KwChatUIManager>.Instance.RegisterWindow(this);
	}

	public void Init(bool create = true)
	{
		// With create true the base class clones chatPrefab; with false the prefab reference
		// itself becomes the window, and its Start is called by hand.
		if (create)
		{
			this.m_chatWindow = base.CreateChatWindow<KwChatUIObject>(this.chatPrefab);
		}
		else
		{
			this.m_chatWindow = this.chatPrefab;
			this.m_chatWindow.Start();
		}
		this.m_chatWindow.rectTransform.anchoredPosition = new UnityEngine.Vector2(0f, 60f);
		this.m_chatWindow.transform.localScale = UnityEngine.Vector3.one;
		// On 2x devices the offset doubles, so (0, 60) becomes (0, 120).
		if (gtHelpers.GetIs2xDevice())
		{
			this.m_chatWindow.rectTransform.anchoredPosition *= 2f;
		}
		// The UI starts hidden; SetCurrentWindow shows it.
		this.SetActive(false);
		// Click opens or advances, Off closes an opened window, and Closed resets state through
		// ClearChat.
		this.m_chatWindow.AddCallback(pellaNo.ETouchEvent_Type.Click, new pellaNo.gtEventHandler.CallbackFunction(this.OnClick), null);
		this.m_chatWindow.AddCallback(pellaNo.ETouchEvent_Type.Off, new pellaNo.gtEventHandler.CallbackFunction(this.OnTouchDown_Off), null);
		this.m_chatWindow.AddCallback(stKwChatEventType.Closed, new pellaNo.gtEventHandler.CallbackFunction(this.ClearChat), null);
	}

	public void OnDestroy()
	{
		// m_chatWindow is null if Init never ran, so there is nothing to tear down.
		if (this.m_chatWindow == null)
		{
			return;
		}
		this.Destroy();
		// Removal passes new delegates over the same method and target, which compare equal to the
		// ones added in Init.
		this.m_chatWindow.RemoveCallbacks(pellaNo.ETouchEvent_Type.Click, new pellaNo.gtEventHandler.CallbackFunction(this.OnClick));
		this.m_chatWindow.RemoveCallbacks(pellaNo.ETouchEvent_Type.Off, new pellaNo.gtEventHandler.CallbackFunction(this.OnTouchDown_Off));
		this.m_chatWindow.RemoveCallbacks(stKwChatEventType.Closed);
		pellaNo.Objects.gtSingleton<KwChatUIManager>.Instance.UnRegisterWindow(this);
	}

	private void Destroy()
	{
		// Resets to idle: no option buttons, hidden UI, and no current window or active node.
		this.m_chatWindow.DeleteAllOptionButtons(null);
		this.SetActive(false);
		this.CurrentWindow = null;
		this.ActiveChatNode = null;
	}

	public override void RefreshUI(pellaNo.Manager.ChatNodeData chatNode)
	{
		if (this.Lock)
		{
			return;
		}
		// A null node clears a chat that is being shown; with no chat shown it is ignored.
		if (chatNode == null && this.CurrentWindow != null)
		{
			this.Destroy();
		}
		else
		{
			if (chatNode == null)
			{
				return;
			}
			this.nodeData = chatNode;
			// Styling runs only for non-call nodes while the window is fully closed, so a chat
			// already on screen keeps its look.
			if (!chatNode.isCall && this.m_chatWindow.animState == KwChatUIObject.ChatWindowState.Closed)
			{
				// The exclamation style turns on the active variant passed to SetStyle.
				bool active = chatNode.style == "exclamation";
				this.m_chatWindow.SetSpeakerName(chatNode.speakerName);
				int npcId = 0;
				// Reset to rank 0 first; only an entityName that parses as an int and matches
				// known NPC data restyles by that NPC's rank.
				this.ChatWindow.StyleForNPC(0);
				if (int.TryParse(chatNode.entityName, out npcId))
				{
					KwNPCData npcDataById = KwMasterData.GetNPCDataById(npcId);
					if (npcDataById != null)
					{
						this.ChatWindow.StyleForNPC(npcDataById.Rank);
					}
				}
				this.m_chatWindow.SetStyle(!this.onRight, active);
				// The canvas sits at x -140 on the left or 100 on the right; on a 2x device these
				// become -280 or 200, while a HUD window stays at zero.
				this.ChatWindowCanvas.transform.localPosition = new UnityEngine.Vector2((float)((!this.onRight) ? -140 : 100), 0f);
				this.ChatWindowCanvas.SortingOrder = 110;
				if (this.IsHud)
				{
					this.ChatWindowCanvas.SortingLayerName = "Hud";
					this.ChatWindowCanvas.canvas.overrideSorting = true;
					this.ChatWindowCanvas.transform.localPosition = UnityEngine.Vector3.zero;
				}
				if (gtHelpers.GetIs2xDevice())
				{
					this.ChatWindowCanvas.transform.localPosition *= 2f;
				}
			}
			// A start sound plays as background music through a coroutine before the base class
			// refreshes.
			if (!string.IsNullOrEmpty(chatNode.startSoundId))
			{
				KwGameManager.BeginCoroutine(KwAudioManager.GetInstance().PlayBGMRoutine(chatNode.startSoundId));
			}
			base.RefreshUI(chatNode);
		}
	}

	public override void SetCurrentWindow(pellaNo.GameSystems.BaseChatWindow.Window window)
	{
		// The base sets the window first; NextPage then shows its first page on the now active UI.
		base.SetCurrentWindow(window);
		this.SetActive(true);
		this.NextPage();
	}

	public override void CannotAffordOption(pellaNo.Manager.ChatOptionData optionData)
	{
		// Undoes ChatOptionSelected for an option the player cannot pay for: it drops the queued
		// co action and the index just added to path.
		KwActionService.GetInstance().RemoveLastActionFromQueue("co");
		this.path.RemoveAt(this.path.Count - 1);
	}

	public override void LastChatOptionSelected()
	{
		this.Close();
	}

	public override void AutoOpen()
	{
		// No auto open while the bottom HUD feed is showing.
		if (HudController.GetInstance().bottomHudController.IsShowFeed)
		{
			return;
		}
		this.Open();
	}

	public override void ChatOptionSelected(pellaNo.gtEvent e)
	{
		if (this.optionSelected)
		{
			return;
		}
		// Seconds are unsigned: with lastTime 1000, clicks at 1000 or 1001 are dropped and one at
		// 1002 is taken; since lastTime starts at 0, the first click passes.
		if (gtHelpers.SecondsSince1970(false) - this.lastTime <= 1u)
		{
			return;
		}
		this.lastTime = gtHelpers.SecondsSince1970(false);
		pellaNo.Manager.ChatOptionData chatOptionData = (pellaNo.Manager.ChatOptionData)e.UserData;
		int optionIndex = chatOptionData.optionIndex;
		pellaNo.Manager.ChatTreeData chatTree = pellaNo.Objects.gtSingleton<pellaNo.Manager.ChatDataManager>.Instance.GetChatTree(this.nodeData.chatTreeName);
		// Noncommittal trees queue nothing. Otherwise the action gets the path before this choice,
		// so picking 2 then 0 sends [] with 2, then [2] with 0.
		if (chatTree != null && !chatTree.noncommittal)
		{
			KwActionService.GetInstance().AddChatOptionAction(this.nodeData.chatTreeName, this.path.ToArray(), optionIndex);
		}
		// The index is added even for noncommittal trees, so Close still posts the queue once any
		// option was chosen.
		this.path.Add(chatOptionData.optionIndex);
		base.ChatOptionSelected(e);
	}

	public void Open()
	{
		// Opening a window that is open or opening does nothing, so its path and flags survive.
		if (this.m_chatWindow.animState == KwChatUIObject.ChatWindowState.Opened || this.m_chatWindow.animState == KwChatUIObject.ChatWindowState.Opening)
		{
			return;
		}
		// While open, the talking flag is on, bottom notifications are held back, the path is
		// fresh, hints are hidden and jump objects ignore touch.
		KwGameManager.GetInstance().IsCharacterTalking = true;
		SystemNotificationController.Instance.showBottomHideFlag = true;
		this.optionSelected = false;
		this.path.Clear();
		this.m_chatWindow.Open();
		pellaNo.Objects.gtSingleton<HintUIManager>.Instance.HideAllHint();
		pellaNo.Objects.gtSingleton<QuestUIManager>.Instance.HideAllHint();
		JumpObjectController[] jumpObjects = UnityEngine.Object.FindObjectsOfType<JumpObjectController>();
		for (int i = 0; i < jumpObjects.Length; i++)
		{
			JumpObjectController jumpObjectController = jumpObjects[i];
			jumpObjectController.DisableTouch();
		}
		this.ZoomCameraToChat();
		pellaNo.Manager.ChatTreeData chatTree = pellaNo.Objects.gtSingleton<pellaNo.Manager.ChatDataManager>.Instance.GetChatTree(this.nodeData.chatTreeName);
		if (chatTree != null && !chatTree.noncommittal)
		{
			// For committal trees the chat start is queued ahead of the option actions that
			// ChatOptionSelected adds.
			KwActionService.GetInstance().AddChatStartAction(this.nodeData.chatTreeName);
		}
	}

	public void ZoomCameraToChat()
	{
		pellaNo.Objects.SceneCamera sceneCamera = UnityEngine.Camera.main.GetComponent<pellaNo.Objects.SceneCamera>();
		if (sceneCamera != null)
		{
			pellaNo.Objects.Marker marker = null;
			// A phone chat window centres on the marker of the player avatar's parent; other
			// windows use the marker on this object.
			if (base.gameObject.GetComponent<KwPhoneChatWindow>() != null)
			{
				marker = KwGameManager.Instance.PlayerAvatarObject.transform.parent.GetComponent<pellaNo.Objects.Marker>();
			}
			else
			{
				marker = base.GetComponent<pellaNo.Objects.Marker>();
			}
			if (marker != null)
			{
				HudController.GetInstance().HideAllHud();
				UnityEngine.Vector3 pos = marker.transform.position;
				// The target keeps the marker's x, sets y to 0 and z to -10, then shifts 300
				// toward the window side: marker x 120 on the left gives x -180.
				pos.y = 0f;
				pos.z = -10f;
				sceneCamera.PanCameraToAndZoom(pos + UnityEngine.Vector3.right * ((!this.onRight) ? -300f : 300f), 50f, 0.5f);
			}
		}
	}

	public void Close()
	{
		this.m_chatWindow.Close();
		if (this.nodeData != null && !string.IsNullOrEmpty(this.nodeData.chatTreeName))
		{
			// The _deny suffix is stripped so a tree and its deny variant share one key, which is
			// set to the current seconds since 1970.
			string key = this.nodeData.chatTreeName.Replace("_deny", string.Empty);
			pellaNo.gtVariableTable.SetValue(key, (int)gtHelpers.SecondsSince1970(false));
		}
		KwGameManager.Instance.MarkForSave(false);
		foreach (JumpObjectController jumpObjectController in UnityEngine.Object.FindObjectsOfType<JumpObjectController>())
		{
			jumpObjectController.DisableTouch();
		}
		pellaNo.Objects.SceneCamera sceneCamera = UnityEngine.Camera.main.GetComponent<pellaNo.Objects.SceneCamera>();
		if (sceneCamera != null)
		{
			pellaNo.Objects.Marker marker = null;
			if (base.gameObject.GetComponent<KwPhoneChatWindow>() != null)
			{
				marker = KwGameManager.Instance.PlayerAvatarObject.transform.parent.GetComponent<pellaNo.Objects.Marker>();
			}
			else
			{
				marker = base.GetComponent<pellaNo.Objects.Marker>();
			}
			if (marker != null)
			{
				HudController.GetInstance().ShowAllHud(true);
				UnityEngine.Vector3 pos = marker.transform.position;
				pos.y = 0f;
				pos.z = -10f;
				// Same target as ZoomCameraToChat but with 0 as the second argument, undoing the
				// zoom while the HUD comes back.
				sceneCamera.PanCameraToAndZoom(pos + UnityEngine.Vector3.right * ((!this.onRight) ? -300f : 300f), 0f, 0.5f);
			}
		}
		// Talking ends 0.5 seconds after closing, and pending notifications are checked 0.5
		// seconds after that.
		KwGameManager.BeginCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.5f, delegate
		{
			KwGameManager.GetInstance().IsCharacterTalking = false;
			KwGameManager.BeginCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.5f, delegate
			{
				if (SystemNotificationController.Instance.CheckShowNotifi())
				{
					SystemNotificationController.Instance.ShowNotification();
				}
			}));
		}));
		// The action queue is posted only when an option was chosen since Open.
		if (this.path.Count != 0)
		{
			KwActionService.GetInstance().PostAction(false);
		}
	}

	/// <summary>
	/// A single option with empty text means continue rather than a real choice, so NextPage draws
	/// no button for it.
	/// </summary>
	public bool HasOneBlankOption()
	{
		return this.CurrentWindow.Options.Count == 1 && string.IsNullOrEmpty(this.CurrentWindow.Options[0].Text);
	}

	/// <summary>
	/// Shows the current page and then advances the window. On the last page it shows the next page
	/// button for a blank option, or else one button per option.
	/// </summary>
	public void NextPage()
	{
		this.m_chatWindow.SetMainChatContent(this.CurrentWindow.GetCurrentPage());
		if (this.CurrentWindow.OnLastPage())
		{
			if (this.HasOneBlankOption())
			{
				this.m_chatWindow.ShowNextPageButton();
				this.m_chatWindow.RemoveAllOptionButtons();
			}
			else
			{
				this.m_chatWindow.HideNextPageButton();
				for (int i = 0; i < this.CurrentWindow.Options.Count; i++)
				{
					this.m_chatWindow.AddOptionButton(this.CurrentWindow.Options[i].Text, this.CurrentWindow.Options[i].Callback, this.CurrentWindow.Options[i].CallbackData);
				}
				this.m_chatWindow.SetNewOptionButtonsActive();
				// Resetting here re-arms ChatOptionSelected for the new buttons.
				this.optionSelected = false;
			}
		}
		else
		{
			this.m_chatWindow.ShowNextPageButton();
			this.m_chatWindow.RemoveAllOptionButtons();
		}
		this.CurrentWindow.NextPage();
	}

	protected virtual void ClearChat(pellaNo.gtEvent e)
	{
		// Runs on the UI's Closed event; non-manual windows reset and report completion to
		// KwChatUIManager.
		if (!this.IsManual)
		{
			this.Destroy();
			pellaNo.Objects.gtSingleton<KwChatUIManager>.Instance.ChatComplete(this);
		}
	}

	public void SetActive(bool active)
	{
		this.m_chatWindow.gameObject.SetActive(active);
	}

	private void OnTouchDown_Off(pellaNo.gtEvent pEvent)
	{
		switch (this.m_chatWindow.animState)
		{
		// An off touch closes the chat only when it is fully opened.
		case KwChatUIObject.ChatWindowState.Opened:
			this.Close();
			break;
		}
	}

	private void OnClick(pellaNo.gtEvent pEvent)
	{
		switch (this.m_chatWindow.animState)
		{
		// A closed window opens, an opened window advances or answers, and other states ignore the
		// click.
		case KwChatUIObject.ChatWindowState.Closed:
			this.Open();
			break;
		case KwChatUIObject.ChatWindowState.Opened:
			if (this.CurrentWindow.OnLastPage() && this.HasOneBlankOption())
			{
				// Past the last page, the blank option's callback fires with the node's first
				// option as user data.
				if (this.CurrentWindow.CurrentPage >= this.CurrentWindow.Pages.Count)
				{
					pellaNo.gtEvent e = new pellaNo.gtEvent(pEvent.Type, pEvent.Target, this.ActiveChatNode.options[0]);
					this.CurrentWindow.Options[0].Callback(e);
				}
				else
				{
					this.NextPage();
				}
			}
			else if (this.CurrentWindow.Pages.Count > 0)
			{
				this.NextPage();
			}
			break;
		}
	}
}
