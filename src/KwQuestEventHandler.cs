/*
 * Routes quest-system events and quest variable changes to the game's subsystems. QuestEvent looks
 * up a handler by its event-type string in a static dictionary, which InitializeEvent fills on the
 * first call to QuestEvent or QuestEventActionCallback. QuestEventActionCallback builds an
 * "AFTERDO" event from a callback dictionary whose JSON array names the handler in its first
 * element. Handlers read positional string parameters from eventParams and call HUD, chat, camera,
 * audio, room, friend and hint services. Some of them finish later, through a coroutine, a dialog
 * callback or network callbacks. VariableChange writes quest variables into the variable table,
 * keyed by the hash of the variable name.
 */
using UnityEngine;
using System.Collections;
using pellaNo;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.GameSystems;
using MiniJSON;
using System;
using System.Collections.Generic;

/// <summary>
/// クエストで発生するイベントをハンドルしてくれる。
/// </summary>
public class KwQuestEventHandler
{
    #region callback handler
    /// <summary>
    /// Set overwrites the hashed variable, and Change adds a delta to its current value. For
    /// example, a current value of 3 and a variableValue of 2 store 5. Any other change type
    /// matches no case and does nothing.
    /// </summary>
    public static void VariableChange(QuestVarChangeData varChanged)
    {
        switch (varChanged.changeType)
        {
        case VarChangeType.Set:
            gtVariableTable.SetValue(gtHelpers.Hash(varChanged.variableName), varChanged.variableValue);
            break;
        case VarChangeType.Change:
            // Both the read and the write hash the same name, so they address the same table key.
            int nowValue = gtVariableTable.GetValue(gtHelpers.Hash(varChanged.variableName));
            gtVariableTable.SetValue(gtHelpers.Hash(varChanged.variableName), nowValue + varChanged.variableValue);
            break;
        }
    }

    /// <summary>
    /// Guards the lazy fill of eventDictionary. InitializeEvent uses Add, which throws on a key
    /// that already exists, so the table must be filled only once. The flag becomes true only after
    /// every handler is registered.
    /// </summary>
    private static bool initialized = false;
    /// <summary>
    /// Maps event-type strings to handlers. It uses the default comparer, so lookups are ordinal
    /// and case-sensitive.
    /// </summary>
    private static Dictionary<string, Action<QuestEventData>> eventDictionary = new Dictionary<string, Action<QuestEventData>>();

    private static void InitializeEvent()
    {
        // Parameters: [0] is the spotlight target, and [1] is the open delay, parsed with
        // float.Parse, which throws on non-numeric text. [2] is an optional unlock function name,
        // and [3] is an optional integer clearTween that defaults to 0.
        eventDictionary.Add("show_spotlight", (QuestEventData eventData) =>
        {
            float openDelay = float.Parse(eventData.eventParams[1]);
            string unlockFunName = string.Empty;
            int clearTween = 0;
            if (eventData.eventParams.Count >= 3)
            {
                unlockFunName = eventData.eventParams[2].ToString();
            }
            if (eventData.eventParams.Count >= 4)
            {
                // TryParse writes 0 when it fails, so an unparsable fourth parameter also gives 0.
                int.TryParse(eventData.eventParams[3].ToString(), out clearTween);
            }
            HudController.GetInstance().InitializeSpotLight(eventData.eventParams[0].ToString(), openDelay, unlockFunName, clearTween);
        });

        eventDictionary.Add("hide_spotlight", (QuestEventData eventData) =>
        {
            HudController.GetInstance().StartHideSpotLight();
        });

        eventDictionary.Add("load_scene", (QuestEventData eventData) =>
        {
            gtGameManager.StartSceneTransition(eventData.eventParams[0], null, true);
        });

        eventDictionary.Add("refresh_entrances", (QuestEventData eventData) =>
        {
            NavigationButton.RefreshAllNavButtons();
        });

        eventDictionary.Add("refresh_chats", (QuestEventData eventData) =>
        {
            KwChatUIManager.Instance.RefreshChatWindows();
        });

        eventDictionary.Add("shake_screen", (QuestEventData eventData) =>
        {
            // Skips the shake when there are no parameters. The amount is (2,2,0)*20 = (40,40,0),
            // and parameter 0 gives the iTween time.
            if (Camera.main.gameObject != null && eventData.eventParams.Count > 0)
            {
                iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(2f, 2f, 0f) * 20f, "time", float.Parse(eventData.eventParams[0])));
            }
        });
        
        eventDictionary.Add("start_project", (QuestEventData eventData) =>
        {
            // Parameter 0 is passed to StartProject, with 0 as the second argument.
            gtProjectManager.Instance.StartProject(eventData.eventParams[0], 0);
        });
        
        eventDictionary.Add("focus_camera", FocusCamera);
        
        // new_quest_notification and pop_user_close map to empty methods. Those events are
        // therefore accepted without the unknown-event warning, but they have no effect.
        eventDictionary.Add("new_quest_notification", GetNewQuest);
        eventDictionary.Add("add_npc_contact", AddNpcContact);
        eventDictionary.Add("become_friend", BecomeFriend);
        eventDictionary.Add("visit_friend_home", VisitFriendHome);
        eventDictionary.Add("pop_user_close", PopUserClose);

        eventDictionary.Add("play_sound", (QuestEventData eventData) =>
        {
            string seName = eventData.eventParams[0];
            KwAudioManager.GetInstance().PlayAudioByName(seName);
        });
        
        eventDictionary.Add("show_directivetutorial", (QuestEventData eventData) =>
        {
            // Converts the tutorial name in parameter 0 to a DirectiveTutorialType before showing
            // it.
            DirectiveTutorialType type = DirectiveTutorialDialogController.GetDirectiveTutorialTypeByName(eventData.eventParams[0]);
            HudController.GetInstance().ShowDirectiveTutorialByType(type);
        });

        eventDictionary.Add("show_directivetutorial_byurl", (QuestEventData eventData) =>
        {
            // Parameter 1 is passed only when there are exactly two parameters. Any other count
            // passes an empty string, so a third parameter also causes parameter 1 to be dropped.
            if (eventData.eventParams.Count == 2)
            {
                HudController.GetInstance().ShowDirectiveTutorialByURL(eventData.eventParams[0], eventData.eventParams[1]);
            }
            else
            {
                HudController.GetInstance().ShowDirectiveTutorialByURL(eventData.eventParams[0], string.Empty);
            }
        });
        
        // Same body as show_directivetutorial_byurl; only the key differs.
        eventDictionary.Add("show_directivetutorial_byurl_forAndroid", (QuestEventData eventData) =>
        {
            if (eventData.eventParams.Count == 2)
            {
                HudController.GetInstance().ShowDirectiveTutorialByURL(eventData.eventParams[0], eventData.eventParams[1]);
            }
            else
            {
                HudController.GetInstance().ShowDirectiveTutorialByURL(eventData.eventParams[0], string.Empty);
            }
        });
        
        // Applies only to chat windows whose state is Opened. A value of 0 or more becomes the
        // open-tween time, so "0" sets zero, while a negative value such as "-1" resets it. The
        // parse happens inside the loop, so parameter 0 is never parsed when no window is open.
        eventDictionary.Add("set_open_tween", (QuestEventData eventData) =>
        {
            foreach (KwChatWindow chatW in KwChatUIManager.Instance.m_chatWindows)
            {
                if (chatW.ChatWindow.animState != KwChatUIObject.ChatWindowState.Opened)
                    continue;
                
                int speedTime = int.Parse(eventData.eventParams[0]);
                
                if (speedTime >= 0)
                {
                    chatW.ChatWindow.nowOpenTweenTime = speedTime;
                }
                else
                {
                    chatW.ChatWindow.ResetOpenTweenTime();
                }
            }
        });
        
        // Same pattern as set_open_tween, but for the fade in/out tween time of opened chat
        // windows.
        eventDictionary.Add("set_fade_tween", (QuestEventData eventData) =>
        {
            foreach (KwChatWindow chatW in KwChatUIManager.Instance.m_chatWindows)
            {
                if (chatW.ChatWindow.animState != KwChatUIObject.ChatWindowState.Opened)
                    continue;
                
                int speedTime = int.Parse(eventData.eventParams[0]);

                if (speedTime >= 0)
                {
                    chatW.ChatWindow.nowFadeInOutTweenTime = speedTime;
                }
                else
                {
                    chatW.ChatWindow.ResetFadeInOutTweenTime();
                }
            }
        });

        // The keys without a suffix drive the left-move finger, and the "2" keys drive the
        // right-move finger.
        eventDictionary.Add("tut_show_finger", ShowMoveLeftFinger);
        eventDictionary.Add("tut_show_finger2", ShowMoveRightFinger);
        eventDictionary.Add("tut_hide_finger", HideMoveLeftFinger);
        eventDictionary.Add("tut_hide_finger2", HideMoveRightFinger);
        
        eventDictionary.Add("set_speaker_name", (QuestEventData eventData) =>
        {
            foreach (KwChatWindow chatW in KwChatUIManager.Instance.m_chatWindows)
            {
                if (chatW.ChatWindow.animState != KwChatUIObject.ChatWindowState.Opened)
                    continue;
                
                // Sets the speaker name from parameter 0 on every opened chat window.
                chatW.ChatWindow.SetSpeakerName(eventData.eventParams[0]);
            }
        });

        // Parameter 0 is a variable name. When the dialog callback fires, that hashed variable is
        // set to 1 and the chat windows are refreshed, so chat conditions can see the change. The
        // entered name itself is only logged here.
        eventDictionary.Add("input_username", (QuestEventData eventData) =>
        {
            Debug.Log("Event " + eventData.eventParams[0].ToString());
            
            HudController.GetInstance().ShowInputUserNameDialog(true, (name) =>
                {
                    string value_hash = eventData.eventParams[0];
                    Debug.Log(name +" Event " + eventData.eventParams[0].ToString());
                    gtVariableTable.SetValue(gtHelpers.Hash(value_hash), 1);
                    KwChatUIManager.Instance.RefreshChatWindows();

                }, null);
        });

        eventDictionary.Add("show_ranking_first_time", (QuestEventData eventData) =>
        {
            // Sets TotalFan to the fixed value 2 before the ranking object is shown.
            KwGameManager.Instance.PlayerInfo.TotalFan = 2;
            RankingController.Instance.ShowRankingObject(true);
        });
        
        eventDictionary.Add("input_birthday", (QuestEventData eventData) =>
        {
            // Parameter 0 is handed to the dialog along with InputUserBirthdayDialogButtonClicked,
            // which treats its data argument as a variable name.
            HudController.GetInstance().ShowInputUserBirthdayDialog(InputUserBirthdayDialogButtonClicked, null, eventData.eventParams[0]);
        });

        eventDictionary.Add("show_emotion", ShowEmotionEvent);
        
        eventDictionary.Add("hide_emotion", HideEmotionEvent);
        
        eventDictionary.Add("show_main_ui", (QuestEventData eventData) =>
        {
            // Sets the show_main_ui variable as well as showing the HUD, so quest conditions can
            // test that flag.
            gtVariableTable.SetValue(gtHelpers.Hash("show_main_ui"), 1);
            HudController.GetInstance().ShowAllHud(true);
        });
        
        eventDictionary.Add("show_hint", (QuestEventData eventData) =>
        {
            HintDataManager.Instance.StartHint(eventData.eventParams[0]);
        });

        // Reads parameter 1, not parameter 0. With fewer than two parameters, StopHint receives an
        // empty string.
        eventDictionary.Add("hidden_hint", (QuestEventData eventData)=>
        {
            string param = string.Empty;
            if (eventData.eventParams.Count >= 2)
            {
                param = eventData.eventParams[1];
            }
            HintDataManager.Instance.StopHint(param);
        });

        eventDictionary.Add("register_notification", (QuestEventData eventData)=>
        {
            LocalNotificationManager.GetInstance().RegisterLocalNotification();
        });

		// Tolerates a null or empty parameter list. This class has no base type, so the delayed
		// coroutine is started on gtGameManager.instance.
		eventDictionary.Add("event_improve_update_status", (eventData) =>
		{
			string strParam = string.Empty;
			if(eventData.eventParams != null && eventData.eventParams.Count > 0)
			{
				strParam = eventData.eventParams[0];
			}
			gtLogger.Log("event_improve_update_status : " + strParam);

			gtGameManager.instance.StartCoroutine(EventImproveUpdateStatus(eventData, strParam));			
		});
		
        initialized = true;
    }
    
    /// <summary>
    /// Fills the table on first use. An unknown event type is logged as a warning rather than
    /// thrown.
    /// </summary>
    public static void QuestEvent(QuestEventData eventData)
    {
        if (!initialized)
        {
            InitializeEvent();
        }
        
        if (eventDictionary.ContainsKey(eventData.eventType))
        {
            eventDictionary[eventData.eventType](eventData);
        }
        else
        {
            gtLogger.LogWarning("quest", "invalid event name: " + eventData.eventType);
        }
    }
    
    /// <summary>
    /// Expects param to be a Dictionary&lt;string, object&gt; with "chat_node_name" and
    /// "event_param" keys. event_param holds a JSON array such as ["play_sound","bell"]. Element 0
    /// picks the handler, and the whole array, including that name, becomes eventParams. In that
    /// example, eventParams[0] is "play_sound" and eventParams[1] is "bell".
    /// </summary>
    public static void QuestEventActionCallback(object param)
    {
        if (!initialized)
        {
            InitializeEvent();
        }
        
        var eventData = new QuestEventData();
        // The event type is fixed to "AFTERDO". Dispatch below uses paramName, not eventType.
        eventData.eventType = "AFTERDO";
        eventData.eventParams = new List<string>();
        var callbackData = (param as Dictionary<string, object>);
        var chatNodeName = Convert.ToString(callbackData["chat_node_name"]); //これでイベント起動したチャット名が取れます
        var eventParamJson = Convert.ToString(callbackData["event_param"]); //配列
        // MiniJSON returns a List<object> for a JSON array; for any other JSON value, the "as"
        // cast yields null.
        List<object> paramsArray = Json.Deserialize(eventParamJson) as List<object>;
        if (paramsArray.Count > 0)
        {
            string paramName = Convert.ToString(paramsArray[0]);
            foreach (object parameter in paramsArray)
            {
                eventData.eventParams.Add(Convert.ToString(parameter));
            }
            if (eventDictionary.ContainsKey(paramName))
            {
                // Logged at warning level even when the handler is found and runs.
                gtLogger.LogWarning("quest", "afterdo run event name: " + paramName);
                eventDictionary[paramName](eventData);
            }
            else
            {
                gtLogger.LogWarning("quest", "afterdo invalid event name: " + paramName);
            }
        }
        else
        {
            gtLogger.LogWarning("quest", "afterdo invalid paramters number");
        }
    }

    /// <summary>
    /// FindObjectsOfType returns only active EmotionControllers. Each one whose parent GameObject
    /// is named by parameter 0 generates the emotion named by parameter 1, and every match is
    /// affected.
    /// </summary>
    private static void ShowEmotionEvent(QuestEventData eventData)
    {
        EmotionController[] emotionControllers = UnityEngine.Object.FindObjectsOfType<EmotionController>();
        foreach (var emotionCtrl in emotionControllers)
        {
            if (emotionCtrl.transform.parent.gameObject.name == eventData.eventParams[0])
            {
                emotionCtrl.GenerateEmotion(eventData.eventParams[1]);
            }
        }
    }
    
    private static void HideEmotionEvent(QuestEventData eventData)
    {
        // Same matching as ShowEmotionEvent on parameter 0. Every matching controller removes its
        // emotion.
        EmotionController[] emotionControllers = UnityEngine.Object.FindObjectsOfType<EmotionController>();
        foreach (var emotionCtrl in emotionControllers)
        {
            if (emotionCtrl.transform.parent.gameObject.name == eventData.eventParams[0])
            {
                emotionCtrl.RemoveEmotion();
            }
        }
    }  

    private static void ShowMoveLeftFinger(QuestEventData eventData)
    {
		// Passing true to GetComponentsInChildren includes inactive objects, so a hidden finger
		// can still be found. Only the first match is shown.
		Finger_MoveLeft[] finger = gtGameManager.currentLocation.mainScene.GetComponentsInChildren<Finger_MoveLeft>(true);
        if(finger.Length > 0)
        {
            finger[0].Show();
        }
    }   
    
    private static void HideMoveLeftFinger(QuestEventData eventData)
    {
		// Uses the same inactive-inclusive search, and only the first left finger is hidden.
		Finger_MoveLeft[] finger = gtGameManager.currentLocation.mainScene.GetComponentsInChildren<Finger_MoveLeft>(true);
        if(finger.Length > 0)
        {
            finger[0].Hide();
        }
    }  
    
    private static void ShowMoveRightFinger(QuestEventData eventData)
    {
		// Same search for the right-move finger. Only the first one found is shown.
		Finger_MoveRight[] finger = gtGameManager.currentLocation.mainScene.GetComponentsInChildren<Finger_MoveRight>(true);
        if(finger.Length > 0)
        {
            finger[0].Show();
        }
    }   
    
    private static void HideMoveRightFinger(QuestEventData eventData)
    {
		// Hides only the first right-move finger found, including inactive ones.
		Finger_MoveRight[] finger = gtGameManager.currentLocation.mainScene.GetComponentsInChildren<Finger_MoveRight>(true);
        if(finger.Length > 0)
        {
            finger[0].Hide();
        }
    }                  

    /// <summary>
    /// Treats the dialog's data as a variable name, sets that hashed variable to 1, and refreshes
    /// chats so the change takes effect in the conversation.
    /// </summary>
    private static void InputUserBirthdayDialogButtonClicked(object data)
    {
        string variableHash = data as string;
        gtVariableTable.SetValue(gtHelpers.Hash(variableHash), 1);
        KwChatUIManager.Instance.RefreshChatWindows();
    }

    /// <summary>
    /// Uses only the first non-empty parameter, parsed as an integer character ID. For example,
    /// ["", "12", "7"] adds a notification for 12 only. A non-numeric value makes Convert.ToInt32
    /// throw.
    /// </summary>
    private static void AddNpcContact(QuestEventData eventData)
    {
        for (int i = 0; i < eventData.eventParams.Count; i++)
        {
            string characterId = eventData.eventParams[i];
            if (!characterId.Equals(string.Empty))
            {
                HudController.GetInstance().AddNewContactNotification(Convert.ToInt32(characterId));
                break;
            }
        }
    }

    private static void PopUserClose(QuestEventData eventData)
    {
    }

    /// <summary>
    /// Parameter 0 is the friend ID, and parameter 1 is passed as the second GetRoomData argument.
    /// On success, the serialized room content and the friend ID are stored in RoomInitializer's
    /// static fields before the scene transition. Both the error-response and the exception
    /// callbacks show the same "communication error: could not get room data" dialog.
    /// </summary>
    private static void VisitFriendHome(QuestEventData eventData)
    {
        RoomService.GetInstance().GetRoomData(eventData.eventParams[0], eventData.eventParams[1],
                (response) =>
                {
                    RoomInitializer.friendRoomJson = Json.Serialize(response.Content, false);
                    RoomInitializer.friendID = Convert.ToInt32(eventData.eventParams[0]);
                    gtGameManager.StartSceneTransition("Shibuya_Building_3", null, true);
                },
                (response) =>
                {
                    HudController.GetInstance().ShowModalDialog("通信エラー", "部屋情報が取得できませんでした", null, null, "はい");
                },
                (exception) =>
                {
                    HudController.GetInstance().ShowModalDialog("通信エラー", "部屋情報が取得できませんでした", null, null, "はい");
                });
    }


    /// <summary>
    /// Parameter 0 is the user to follow, and it is passed as the last argument. On success, a
    /// dialog offers a visit to that user's room with "1". Error 5001 reports the 100-follow limit,
    /// and error 5002 reports that the other user's followers are full. Other errors and exceptions
    /// offer a retry that calls BecomeFriend again with the same eventData.
    /// </summary>
    private static void BecomeFriend(QuestEventData eventData)
    {
        KwUserDataService.GetInstance().BecomeFrinend(
                (response) =>
                {
                    HudController.GetInstance().ShowYesNoModalDialog(
                            "フォロー完了",
                            "フォローしました",
                            (data) =>
                            {
                                RoomService.GetInstance().TravelToFriendRoom(Convert.ToInt32(eventData.eventParams[0]), "1");
                            },
                            null,
                            (a) =>
                            {
                            },
                            "部屋に遊びに行く",
                            "OK");
                },
                (response) =>
                {
                    if (response.ErrorCode == 5001)
                    {
                        HudController.GetInstance().ShowModalDialog(
                            "確認",
                            "フォローできるのは100人までです",
                            null,
                            null,
                            "はい");
                    }
                    else if (response.ErrorCode == 5002)
                    {
                        HudController.GetInstance().ShowModalDialog(
                            "確認",
                            "相手のフォロワーが上限に達しています",
                            null,
                            null,
                            "はい");
                    }
                    else
                    {
                        HudController.GetInstance().ShowYesNoModalDialog(
                            "エラー",
                            "エラーが発生しました\n再試行しますか?",
                            (data) =>
                            {
                                BecomeFriend(eventData);
                            },
                            null,
                            (data) =>
                            {
                            },
                            "はい",
                            "いいえ");
                    }
                },
                (exception) =>
                {
                    HudController.GetInstance().ShowYesNoModalDialog(
                            "エラー",
                            "エラーが発生しました\n再試行しますか?",
                            (data) =>
                            {
                                BecomeFriend(eventData);
                            },
                            null,
                            (data) =>
                            {
                            },
                            "はい",
                            "いいえ");

                }, 
                eventData.eventParams[0]);

    }

    /// <summary>
    /// Not registered in the event table; callers invoke it directly. Parameters: [0] detail text,
    /// [1] location, [2] sender ID parsed as an integer. OnComplete is passed through to the HUD
    /// notification.
    /// </summary>
    public static void ShowFeedNotification(QuestEventData eventData, Action OnComplete)
    {
        var gameNotificationContent = new GameNotificationContent();
        gameNotificationContent.detail_text = eventData.eventParams[0];
        gameNotificationContent.notificationType = GameNotificationType.FeedQuestClear;
        gameNotificationContent.location = eventData.eventParams[1];
        gameNotificationContent.from_id = Convert.ToInt32(eventData.eventParams[2]);
        HudController.GetInstance().ShowGameNotification(gameNotificationContent, OnComplete);
    }

    private static void GetNewQuest(QuestEventData eventData)
    {
    }

    /// <summary>
    /// Does nothing unless the main camera has a SceneCamera and the object named by parameter 0
    /// has a Marker.
    /// </summary>
    private static void FocusCamera(QuestEventData eventData)
    {
        var sceneCam = Camera.main.GetComponent<SceneCamera>();
        var targetObj = GameObject.Find(eventData.eventParams[0].ToString());
        Marker targetMarker = null;
        if (targetObj != null)
        {
            targetMarker = targetObj.GetComponent<Marker>();
        }
        if (sceneCam != null && targetMarker != null)
        {
            // The default duration is 0.5 seconds. If parameter 1 is present but unparsable,
            // TryParse sets it to 0, not 0.5.
            float moveDuration = 0.5f;
            if (eventData.eventParams.Count >= 2)
            {
                float.TryParse(eventData.eventParams[1].ToString(), out moveDuration);
            }
            // The HUD is hidden before panning and is not shown again here.
            HudController.GetInstance().HideAllHud();

            // The pan target is the marker position adjusted for parallax against the current
            // location's main scene.
            Vector3 targetPosition = sceneCam.GetParallaxedMarkerPosition(targetMarker, gtGameManager.currentLocation.mainScene);
            sceneCam.PanCameraTo(targetPosition, moveDuration);
        }
        
    }

	/// <summary>
	/// Waits one second, then updates the improve event's status only if that event is open.
	/// Otherwise it logs and stops.
	/// </summary>
	private static IEnumerator EventImproveUpdateStatus(QuestEventData eventData, string strParam)
	{
		yield return new WaitForSeconds(1f);
		if (!GameEventManager.ImproveInstance.GetImproveOpened())
        {
			gtLogger.Log("EventImproveUpdateStatus, but not in event time, dont update status");
			yield break;
		}

		GameEventManager.ImproveInstance.UpdateStatus();
	}
    #endregion
}
