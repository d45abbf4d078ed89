using UnityEngine;
using pellaNo.UI;
using pellaNo.Sound;
using pellaNo.Manager;
using pellaNo;
using pellaNo.Objects;
using System;
using System.Collections.Generic;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// Initial location entrance setup class.
	/// Gives initial setup to button when you enter a flashScene or loaded unityScene.
	/// </summary>
	public class NavigationButton : gtBehaviour
	{
		/// <summary>
		/// The scene names of the locations this button leads to
		/// </summary>
		[HideInInspector]
		public string[] targetLocationNames;

		/// <summary>
		/// The normal button of this navigation button
		/// </summary>
		public gtButton normalButton;

		/// <summary>
		/// The button used when there are multiple locations to choose from
		/// </summary>
		public gtButton multipleOptionsButton;

		/// <summary>
		/// The button used when this navigation button is locked
		/// </summary>
		public gtButton lockedButton;

		/// <summary>
		/// The project button of this navigation button
		/// 
		/// </summary>
		public gtButton projectButton;

		public MoveUIController entranceUI;

		/// <summary>
		/// This button's sorting layer (optional)
		/// </summary>
		public string sortingLayer = "Hud";

		public int sortingOrder;

		/// <summary>
		/// Should the entrance button prefab have an extra arrow indicating that there are multiple locations to choose from?
		/// </summary>
		public bool alwaysShowLocationList;

		/// <summary>
		/// Indcates that this button is disabled. Player won't be able to click on it
		/// </summary>
		public bool startLocked;

		private bool locked;

		
		private gtButton entranceButtonFlashScene;
		
		private NavButtonOptions navButtonOptions;

		private gtCanvas buttonCanvas;

		private bool hasActiveProject;
		private int hasActiveProjectLocationIndex = -1;

		private ButtonTypes buttonType;

		private List<KwMapData> mapList = new List<KwMapData>();

		/// <summary>
		/// Every NavigationButton in the scene rebuilds its button from current variables and
		/// location data.
		/// </summary>
		public static void RefreshAllNavButtons()
		{
			NavigationButton[] navButtons = GameObject.FindObjectsOfType<NavigationButton>();
			for(int i=0; i<navButtons.Length; i++) {
				navButtons[i].RefreshNavButton();
			}
		}

		public void Start()
		{
			RefreshNavButton();
			foreach(string locationName in targetLocationNames)
			{
				// Scenes that have no map data still add whatever the lookup returns, so mapList
				// holds one entry per target name.
				mapList.Add(KwMasterData.GetMapDataBySceneName(locationName));
			}
			// Enterable event scenes are appended after the plain targets, so one target with an
			// event gives two entries and fills the location list.
			UpdateMapListWithEvent();
			if (mapList.Count >= 2)
			{
				entranceUI.InitializeTargetLocation(mapList);
			}
		}

		void UpdateMapListWithEvent() {
			foreach(string locationName in targetLocationNames)
			{
				if(GameEventManager.Instance.CheckNormalSceneEventEnterable(locationName))
				{
					mapList.Add(KwMasterData.GetMapDataBySceneName(GameEventManager.ImproveInstance.GetEventSceneName(locationName)));
				}
			}
		}
		
		public void RefreshNavButton() {
			// The hide flag key is the current scene name joined with the parent object name; a
			// value of 1 hides the button by scaling it to zero while keeping it active.
			if (gtVariableTable.GetValue(gtGameManager.currentLocation.SceneName + transform.parent.gameObject.name) == 1)
			{
				gameObject.transform.localScale = Vector3.zero;
			}
			else {
				gameObject.transform.localScale = Vector3.one;
			}

			// Without a normal button there is nothing to compare prefabs against or fall back to,
			// so the refresh stops.
			if(!normalButton) {
				gtLogger.LogWarning("game", "No button graphic attached to this nav button! ({0})", gameObject.name);
				return;
			}

			//get navoptions
			navButtonOptions = gameObject.GetComponent<NavButtonOptions>();

            //remove previous child canvases
            for (int i = 0; i < transform.childCount; i++) {
                gtCanvas canvas = transform.GetChild(i).gameObject.GetComponent<gtCanvas>();
                if (canvas != null) {//this is canvas
                    if (buttonCanvas == null) {//this is first canvas
                        buttonCanvas = canvas;
                    }
                    else {//more than one canvas exists
                        // Only the first child canvas is reused; extra ones are destroyed at once
                        // so the loop below sees a single canvas.
                        DestroyImmediate(canvas.gameObject);
                    }
                }
            }

			//calculate availability of options
			locked = startLocked;
			// An enterable event also adds to this count, so a target list that is otherwise fully
			// locked still counts as 1.
			int availOptions = GetNumAvailableOptions();
			if(availOptions == 0 && !alwaysShowLocationList) {
				locked = true;
			}

			hasActiveProject = false;
			if (navButtonOptions != null){
				hasActiveProjectLocationIndex = navButtonOptions.CheckLocationForProject();
            }
		
			// The index from an earlier refresh survives when no NavButtonOptions is found.
			hasActiveProject = hasActiveProjectLocationIndex != -1;

			//create the right button
			ButtonTypes btnType = ButtonTypes.NORMAL;
			// Priority order: project, then locked, then multi; each needs its prefab to be
			// assigned, otherwise normal is used.
			if (hasActiveProject && projectButton != null) {
				btnType = ButtonTypes.PROJECT;
			}
			else if (locked && lockedButton) {
				btnType = ButtonTypes.LOCKED;
			}
			else if(multipleOptionsButton) {
				if(availOptions > 1 || alwaysShowLocationList) {
					btnType = ButtonTypes.MULTI;
				}
			}

			// A "_locked" variable set to 1 overrides every choice above when a lockedButton is
			// assigned.
			if (lockedButton && gtVariableTable.GetValue(gtGameManager.currentLocation.SceneName + transform.parent.gameObject.name + "_locked") == 1)
			{
				btnType = ButtonTypes.LOCKED;
			}

			bool buttonExists = false;
			gtButton newButton = null;
			NavButtonBalloon navButtonBalloon = null;

			//create initial button
			if(!buttonCanvas) {
				buttonCanvas = gtCanvas.CreateUICanvas("button_canvas", RenderMode.WorldSpace);
			}
			//remove any other kind of button
			else {
				// Existing buttons are matched to prefabs by name with "(Clone)" stripped. A
				// matching button is kept; any other is destroyed, and i is stepped back because
				// the children shift down.
				for(int i=0; i<buttonCanvas.transform.childCount; i++) {
					GameObject buttonObj = buttonCanvas.transform.GetChild(i).gameObject;
					//its a nav button
					if(buttonObj.tag == "NavButton") {
						//if this button should be a normal button
						if(buttonObj.name.Replace("(Clone)", string.Empty) == normalButton.name) {
							//but its a different kind of nav button, delete it
							if(btnType == ButtonTypes.NORMAL) {
								newButton = buttonObj.GetComponent<gtButton>();
                                buttonExists = true;
                            }
							else {
								DestroyImmediate(buttonObj);
								i--;
							}
						}
						else if(lockedButton && buttonObj.name.Replace("(Clone)", string.Empty) == lockedButton.name) {
							if(btnType == ButtonTypes.LOCKED) {
								newButton = buttonObj.GetComponent<gtButton>();
								buttonExists = true;
							}
							else {
								DestroyImmediate(buttonObj);
								i--;
							}
						}
						else if(multipleOptionsButton && buttonObj.name.Replace("(Clone)", string.Empty) == multipleOptionsButton.name) {
							if(btnType == ButtonTypes.MULTI) {
								newButton = buttonObj.GetComponent<gtButton>();
								buttonExists = true;
							}
							else {
								DestroyImmediate(buttonObj);
								i--;
							}
						}
						else if(projectButton && buttonObj.name.Replace("(Clone)", string.Empty) == projectButton.name) {
							if(btnType == ButtonTypes.PROJECT)
							{
								newButton = buttonObj.GetComponent<gtButton>();
								buttonExists = true;
							}
							else {
								DestroyImmediate(buttonObj);
								i--;
							}
						}
					}
				}
			}

			// The canvas is started before being reparented and having its sorting set.
			buttonCanvas.Start();

			buttonCanvas.transform.SetParent(transform);
			buttonCanvas.transform.localPosition = Vector3.zero;
			buttonCanvas.canvas.sortingLayerName = sortingLayer;
			buttonCanvas.canvas.sortingOrder = sortingOrder;

			//create new button
			if(!buttonExists) {
				switch(btnType) {
					case ButtonTypes.NORMAL:
					default:
						newButton = gtButton.CreateUIButton(normalButton);
						break;
					case ButtonTypes.LOCKED:
						newButton = gtButton.CreateUIButton(lockedButton);
						break;
					case ButtonTypes.MULTI:
						newButton = gtButton.CreateUIButton(multipleOptionsButton);
						break;
					case ButtonTypes.PROJECT:
						newButton = gtButton.CreateUIButton(projectButton);
						break;
				}
				newButton.transform.SetParent(buttonCanvas.transform);
				newButton.transform.localPosition = Vector3.zero;
				newButton.tag = "NavButton";
			}

			// This runs on every refresh, reused buttons included.
			newButton.AddCallback(ETouchEvent_Type.Up, OnNavButtonClicked, null);

			//set locations
			if(targetLocationNames.Length > 1 && Application.isPlaying && !hasActiveProject && navButtonOptions != null) {
				navButtonOptions.SetupLocationChoices();
			}
			
			entranceButtonFlashScene = newButton;
			buttonType = btnType;

			//Add Notice Only In Single Location Mode
			if(navButtonBalloon==null){
				if(buttonType==ButtonTypes.NORMAL||buttonType==ButtonTypes.MULTI) {
					navButtonBalloon = GetNavButtonBalloon(newButton.gameObject);
				}
			}
			//NoticeNavButtonEvents
			if(navButtonBalloon!=null){
				// The balloon is looked up only on normal or multi buttons, and it shows whenever
				// any target has an enterable event.
				if(GameEventManager.Instance.CheckAnyOneEventEnterable(targetLocationNames,true)){
					navButtonBalloon.ShowBalloon(true);
				}else{
					navButtonBalloon.ShowBalloon(false);
				}
			}
		}

		/// <summary>
		/// Sets the button locked status. Refreshes the button in the process
		/// </summary>
		public void SetLocked(bool _locked)
		{
			//don't need to change anything
			if(_locked == locked) {
				// An unchanged lock state skips the rebuild.
				return;
			}

			locked = startLocked = _locked;

			//destroy old button
			if(entranceButtonFlashScene) {
				// Destroy is deferred, so RefreshNavButton below may still find the old button
				// under the canvas and either reuse it or destroy it.
				Destroy(entranceButtonFlashScene.gameObject);
			}

			RefreshNavButton();
		}

		/// <summary>
		/// Called when one of the choice buttons is pressed
		/// </summary>
		public void OnOptionButtonClick(gtEvent pEvent)
		{
			//if phonechat is opened, don't allow moving by naVigatin options
			if(HudController.GetInstance().bottomHudController.phoneChatOpened)
			{
				return;
			}

			//grab the data
		    if (pEvent.UserData == null)
			{
				return;	
			}

				
			LocationData locData = (LocationData)pEvent.UserData;

			// These checks repeat GetNumAvailableOptions, except that a varLock value other than 0
			// passes here while that method needs exactly 1.
			if (locData == null || locked || locData.locked || locData.levelReq > gtGameManager.instance.PlayerLevel || (!string.IsNullOrEmpty(locData.varLock) && gtVariableTable.GetValue(gtHelpers.Hash(locData.varLock)) == 0)) {
				KwAudioManager.GetInstance().PlayAudioByName("button_negative");
				gtLogger.Log("game", "Nav button locked!");
				return;
			}

			//enter it!
			KwAudioManager.GetInstance().PlayAudioByName("move_footsteps");
			ChangeScene(locData);
		
		}

		/// <summary>
		/// Called if button is clicked and only 1 destination is available
		/// </summary>
		protected void OnNavButtonClicked(gtEvent pEvent)
		{
			//if phonechat is opened, don't allow moving by naVigatin options
			if(HudController.GetInstance().bottomHudController.phoneChatOpened)
			{
				return;
			}

			//check lock
            if (buttonType == ButtonTypes.LOCKED && !hasActiveProject) {
				// A project keeps a locked button usable.
				KwAudioManager.GetInstance().PlayAudioByName("button_negative");
				gtLogger.Log("game", "Nav button locked!");
				return;
			}

			KwAudioManager.GetInstance().PlayAudioByName("move_footsteps");
			int numOptions = 0;
            
			//get a list of locations we can go to
			numOptions = GetNumAvailableOptions();			
                
			//if only 1 option, just change scene (C-A-N)
			if(numOptions == 1) {
				// A single option leads to the open target, or to the event scene when the count
				// came only from an event.
				LocationData openLocation;
				GetNumAvailableOptions(out openLocation);
				if(openLocation == null) {
					foreach(string locationName in targetLocationNames) {
						if(GameEventManager.Instance.CheckNormalSceneEventEnterable(locationName)) {
							openLocation = gtGameManager.GetLocationDataFromSceneName(GameEventManager.ImproveInstance.GetEventSceneName(locationName));
							break;
						}
					}
				}
				ChangeScene(openLocation);
			}
			//either the user is on the region screen and there are more options
			//or ambiguous location with original navigation
			else if(buttonType == ButtonTypes.PROJECT && targetLocationNames.Length > 1) {
                // hasActiveProjectLocationIndex is never -1 here, because the PROJECT type
                // requires an active project.
                ChangeScene(gtGameManager.GetLocationDataFromSceneName(targetLocationNames[hasActiveProjectLocationIndex]));
			}
            else if (numOptions > 1) {
                entranceUI.OnClickShowButton();
            }
		}

		private int GetNumAvailableOptions() {
			int count = 0;
			
			// In the editor the count is always 1, so buttons never show as locked while editing.
			if(!Application.isPlaying) {
				//in editor mode, always show this button
				return 1;
			}
			
			//no game manager!
			if(gtGameManager.instance == null) {
				// The lookups below need a game manager.
				gtGameManager.CreateGameManager();
			}
			
			for(int i=0; i<targetLocationNames.Length; i++) {
				
				LocationData location = gtGameManager.GetLocationDataFromSceneName(targetLocationNames[i]);
				if(location == null) {
					continue;
				}
				
				if(!location.locked && location.levelReq <= gtGameManager.instance.PlayerLevel) {
					if(string.IsNullOrEmpty(location.varLock) || gtVariableTable.GetValue(gtHelpers.Hash(location.varLock)) == 1) {
						//can enter the location
						count++;
					}
				}
			}
			
			// All events add at most one to the count, however many targets have one.
			if (targetLocationNames.Length > 0 && GameEventManager.Instance.CheckAnyOneEventEnterable(targetLocationNames, true))
			{
				count++;
			}
			
			return count;
		}
		
		/// <summary>
		/// locationOut holds the last enterable target, or null when none qualifies.
		/// </summary>
		private int GetNumAvailableOptions(out LocationData locationOut) {
			int count = 0;
			locationOut = null;
			
			for(int i=0; i<targetLocationNames.Length; i++) {
				
				LocationData location = gtGameManager.GetLocationDataFromSceneName(targetLocationNames[i]);
				if(location == null) {
					continue;
				}
				
				if(!location.locked && location.levelReq <= gtGameManager.instance.PlayerLevel) {
					if(string.IsNullOrEmpty(location.varLock) || gtVariableTable.GetValue(gtHelpers.Hash(location.varLock)) == 1) {
						//can enter the location
						count++;
						locationOut = location;
					}
				}
			}
			
			if (targetLocationNames.Length > 0 && GameEventManager.Instance.CheckAnyOneEventEnterable(targetLocationNames, true))
			{
				count++;
			}
			return count;
		}

		private void ChangeScene(LocationData location) {
			if(location != null) {
				// A null location changes nothing.
				gtGameManager.StartSceneTransition(location.GetUnitySceneName(), null, true);
			}
		}
		
		private NavButtonBalloon GetNavButtonBalloon(GameObject buttonObject) {
			if(buttonObject == null)
			{
				return null;
			}
			
			if(buttonObject.transform.childCount == 0)
			{
				return null;
			}
			
			for(int i=0; i<buttonObject.transform.childCount; i++)
			{
				Transform child =  buttonObject.transform.GetChild(i);
				if(child.name == "NavButtonBalloon")
				{
					return child.GetComponent<NavButtonBalloon>();
				}
			}
			
			return null;
		}
		
		private enum ButtonTypes {
			PROJECT,
			LOCKED,
			MULTI,
			NORMAL
		}
	}
}
