/*
 * Runs app startup as a coroutine state machine: Start checks free storage and the stored
 * registration flag, then StartInitializeRoutine loops on the phase field until it reaches
 * Finished. Most phases start a helper routine that sets phase to Pause, sends an asynchronous
 * server request, and lets the callbacks set the next phase on success or the same phase again on
 * failure, so the loop retries that step. The Pause case only waits a frame. The steps are bridge
 * authentication, user authentication (with registration of a new user when the server asks for
 * it), master data from a disk cache or the server, asset downloads when the stored master version
 * differs, HUD and avatar setup, avatar closet, and feature status. The loading bar moves through
 * a fixed range for each phase, and OnCompleteInitializeRoutine loads save data and syncs it to
 * the server when needed before it sets IsComplete.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using JsonFx;
using UnityEngine;
using UnityEngine.UI;

using pellaNo;
using ICSharpCode.SharpZipLib.Zip;
using pellaNo.Objects;
using pellaNo.Manager;

public class AppInitializer : MonoBehaviour
{
    /// <summary>
    /// Start reads this from PlayerPrefs with a default of 1, so a fresh install counts as
    /// unregistered. It becomes true on a 403 response with error code 3000 and is cleared when the
    /// owned-avatar check finds avatars.
    /// </summary>
    public bool IsNotRegister = false;
    /// <summary>
    /// Set once RegisterUser succeeds in this session, so the owned-avatar repair check does not
    /// run right after a fresh registration.
    /// </summary>
    protected bool isRegisteredThisTime = false;
    public bool IsOnProcess { get; private set; }
    /// <summary>
    /// Becomes true only in OnCompleteInitializeRoutine, possibly later, inside the save-sync
    /// callback.
    /// </summary>
    public bool IsComplete { get; private set; }
    public ModalDialogController modalDialog;
    public Text UidText;
    [SerializeField]
    private TitleLoadingBarController loadingBarController;
    public bool doLoadTest = false;
    [SerializeField]
    private GameObject updateVersionPrefab;
    VersionUpdatePopup versionUpdatePopupCtr;
    /// <summary>
    /// Set for auth error code 9999. Player info is then not loaded and phase stays Pause, so the
    /// main loop keeps waiting frame by frame while the update dialog is shown.
    /// </summary>
    bool isNeedUpdateVersion;
    /// <summary>
    /// Pause (-1) is the waiting state while a request is in flight. Callbacks replace it with the
    /// next phase, or with the current one to retry.
    /// </summary>
    private enum Phase {
        Init,
        AuthBridge,
        AuthUser,
        CheckSaveData,
        DownloadMaster,
        DownloadResource,
        InitializeHudAndAvatar,
        LoadAvatarCloset,
        LoadFeatureStatus,
        Finished,
        Pause = -1,
    }
    Phase phase;

    /// <summary>
    /// Comes from the auth response. It is compared with PlayerPrefs "MasterVersion" to choose
    /// cache or server for master data and to decide whether resources are downloaded. It is saved
    /// only after DownloadResourceRoutine finishes.
    /// </summary>
    int masterVersion;
    /// <summary>
    /// Counts running DownloadInitalAssets coroutines. The loop in DownloadResourceRoutine keeps
    /// this at 4 or fewer.
    /// </summary>
    int parallelDLCount = 0;
    /// <summary>
    /// Counts finished initial sprite downloads, used only for the loading bar.
    /// </summary>
    int loadedInitialAssetsCount = 0;

    /// <summary>
    /// Filled by GenerateAssetDefinition and passed to the downloader as the list of files to
    /// fetch.
    /// </summary>
    List<string> pathList = new List<string>();
    TextAsset playerText = null;
    TextAsset femaleText = null;
    TextAsset maleText = null;
    /// <summary>
    /// Separators for parsing the external asset list: one entry per line, with comma-separated
    /// columns held in contents.
    /// </summary>
    char[] lineend = { '\n' };
    char[] split = { ',' };
    string[] contents;


    public IEnumerator StartInitializeRoutine()
    {
        Input.multiTouchEnabled = false;
        IsOnProcess = true;
        phase = Phase.Init;
        // The wait lets the additively loaded audio scene finish loading before the config and the
        // audio manager instance are used.
        Application.LoadLevelAdditive("AudioManager");
        yield return new WaitForSeconds(0.3f);
        KwConfigManager.Initialize();

        KwAudioManager.GetInstance().PlayAudioByName("bgm_A008");;
        // Each pass handles one phase. A phase left unchanged runs again on the next pass, which
        // is how failed steps are retried.
        while (phase != Phase.Finished) {
            switch (phase) {
                case Phase.Init:
                    gtLogger.Log ("AppInit", "init");
                    loadingBarController.InitializeProgress (0);
                    yield return new WaitForEndOfFrame ();
                    loadingBarController.InitializeProgress (0.05f);
                    phase = Phase.AuthBridge;
                    GC.Collect ();

                    break;
                // setup bridge
                case Phase.AuthBridge:
                    gtLogger.Log ("AppInit", "bridge");
                    yield return StartCoroutine (AuthenticateBridgeRoutine ());
                    // AuthenticateBridgeRoutine returns right after sending its request, with
                    // phase set to Pause. So this check usually fails, and the Pause case waits
                    // for a callback to set AuthUser or AuthBridge.
                    if (phase != Phase.AuthBridge && phase != Phase.Pause) {
                        loadingBarController.InitializeProgress (0.1f);
                    }
                    GC.Collect ();
                    break;
                case Phase.AuthUser:
                    gtLogger.Log ("AppInit", "user");
                    loadingBarController.InitializeProgress (0.2f);
                    yield return StartCoroutine (AuthenticateUserRoutine ());
                    if (phase != Phase.AuthUser && phase != Phase.Pause) {
                        loadingBarController.InitializeProgress (0.2f);
                    }
                    // Runs on every AuthUser pass, including retries after an error dialog.
                    KwServiceManager.Initialize ();
                    GC.Collect ();
                    break;

                case Phase.DownloadMaster:
                    gtLogger.Log ("AppInit", "DL master");
                    yield return StartCoroutine (LoadMasterDataRoutine ());
                    loadingBarController.InitializeProgress (0.3f);

                    GC.Collect ();
                    break;

                case Phase.DownloadResource:
                    gtLogger.Log ("AppInit", "DL resource");
                    bool foundInvalidData = false;
                    // Resources are downloaded only when the stored master version differs from
                    // the server's. Otherwise only the BL2D data is loaded and the bar jumps to
                    // 0.8.
                    if (PlayerPrefs.GetInt ("MasterVersion", 0) != masterVersion || foundInvalidData) {
                        float t = Time.realtimeSinceStartup;
                        yield return StartCoroutine(DownloadResourceRoutine());
                    } else {
                        yield return StartCoroutine (DownloadBl2d ());
                        loadingBarController.InitializeProgress (0.8f);
                        phase = Phase.InitializeHudAndAvatar;
                    }

                    KwGameManager.Instance.MarkForSave (false);
                    break;

                case Phase.InitializeHudAndAvatar:
                    // The HUD scene starts loading in the background while the avatar cache is
                    // built, and the routine waits for the scene only afterwards.
                    AsyncOperation sync = Application.LoadLevelAdditiveAsync ("HudScene");
                    yield return StartCoroutine (KwGameManager.GetInstance ().InitializeAvatarCache ());
                    yield return sync;

                    // stop_serviceDate is filled in AuthenticateUserRoutine. Once the service stop
                    // time has passed, the refund dialog is shown and the routine ends without
                    // reaching Finished, so IsComplete stays false.
                    TimeSpan span = KwGameManager.closeStatus.stop_serviceDate - System.DateTime.UtcNow;
                    if (span.TotalSeconds < 0) {
                        KwGameManager.GetInstance ().ShowRefundDialog ();
                        yield break;
                    }

                    phase = Phase.LoadAvatarCloset;
                    break;

                case Phase.LoadAvatarCloset:
                    gtLogger.Log ("AppInit", "Load AvatarCloset");
                    yield return StartCoroutine (LoadAvatarClosetRoutine ());

                    // The player avatar is initialized and then hidden until the game shows it.
                    KwGameManager.GetInstance ().PlayerAvatarObject.GetComponent<PlayerAvatarController> ().Initialize ();
                    KwGameManager.GetInstance ().PlayerAvatarObject.SetActive (false);

                    GC.Collect ();
                    break;

                case Phase.LoadFeatureStatus:
                    gtLogger.Log ("AppInit", "Load LoadFeatureStatus");
                    // Runs on each LoadFeatureStatus pass, so also when a feature-status request
                    // is retried.
                    GameEventService.Initialize ();
                    yield return StartCoroutine (LoadFeatureStatusRoutine ());

                    GC.Collect ();
                    break;

                case Phase.Pause:
                    yield return new WaitForEndOfFrame ();
                    break;
            }
        }

        HudController.GetInstance ().InitTopbarInfo ();
        // Managers start here when no save reset is pending and save data exists, or when the user
        // is unregistered. OnCompleteInitializeRoutine starts them again in its sync callback.
        if (gtVariableTable.GetValue ("SaveDataReset") == 0 || gtVariableTable.GetValue ("HasSaveData") != 0 || IsNotRegister) {
            gtGameManager.instance.InitializeManager ();
        }


        OnCompleteInitializeRoutine ();
        yield break;
    }

    void OnCompleteInitializeRoutine()
    {
        // Moves the bar to full and then settles the completion flags, syncing save data first
        // when a reset is pending or a registered user has no save data.
        loadingBarController.InitializeProgress (1);

        // Loads save data before the variable-table flags below are read.
        gtProjectManager.Instance.LoadSaveData ();
        if (!IsNotRegister) {
            if (gtVariableTable.GetValue ("show_main_ui") != 0) {
                HudController.GetInstance ().ShowAllHud (true);
            }
        }

        // A pending reset, or a registered user without save data, needs a server sync first.
        // IsComplete stays false until the sync callback runs, and that callback clears the reset
        // flag and marks save data as present.
        if (gtVariableTable.GetValue ("SaveDataReset") == 1
       || (gtVariableTable.GetValue ("HasSaveData") == 0 && !IsNotRegister))
        {
            KwSystemManager.Instance.SyncSaveData(() => {
                IsComplete = true;
                IsOnProcess = false;
                if (gtVariableTable.GetValue ("show_main_ui") != 0) {
                    HudController.GetInstance ().ShowAllHud (true);
                }
                gtVariableTable.SetValue ("HasSaveData", 1);
                gtVariableTable.SetValue ("SaveDataReset", 0);
                KwGameManager.Instance.MarkForSave (false);
                gtGameManager.instance.InitializeManager ();
                QuestUIManager.Instance.RefreshQuestGoalCompleted ();
            });
        } else {
            // No sync is needed, so initialization completes at once and save data is marked as
            // present.
            IsComplete = true;
            IsOnProcess = false;
            gtVariableTable.SetValue ("HasSaveData", 1);
        }
        gtLogger.Log ("AppInit", "complete");
    }

    #region AuthenticationRoutine
    /// <summary>
    /// Does not wait for the result: the main loop's Pause case waits until a callback sets
    /// AuthUser (success), AuthBridge (retry) or, after the error dialog closes, AuthBridge again.
    /// </summary>
    IEnumerator AuthenticateBridgeRoutine ()
    {
        phase = Phase.Pause;
        KwSystemManager.Instance.AuthenticateBridge(
            (res) => {
                phase = Phase.AuthUser;
            },
            () => {
                phase = Phase.AuthBridge;
            },
            (err) => {
                gtLogger.LogError(err.Code.ToString(), err.Message);
                
                var title = "端末認証エラー";
                var message = "端末の認証ができませんでした。\nしばらく待ってもう一度お試しください。";
                ShowErrorDialog(title, message, () => {
                    phase = Phase.AuthBridge;
                });
            }
        );

        yield break;
    }

    /// <summary>
    /// Waits for one of three callbacks. Success and server error responses both land in response,
    /// while transport exceptions land in commException.
    /// </summary>
    IEnumerator AuthenticateUserRoutine()
    {
        KwServerResponse response = null;
        Exception commException = null;
        KwSystemManager.Instance.AuthemticateUser(
            (res) => { response = res; },
            (err) => { response = err; },
            (e) => { commException = e; }
        );

        // Polled each frame, because the callbacks run later.
        while (response == null && commException == null)
            yield return new WaitForEndOfFrame();

        // On a communication failure the phase pauses, and closing the dialog retries AuthUser.
        if (commException != null) {
            gtLogger.LogException(commException);

            phase = Phase.Pause;
            var title = "通信エラー";
            var message = "通信中にエラーが発生しました。\nしばらく待ってもう一度お試しください。";
            ShowErrorDialog(title, message, () => {
               phase = Phase.AuthUser;
            });
            yield break;
        }

        // Read before any error check, so an error response also sets the master version.
        masterVersion = response.MasterVersion;

        // A 403 with error code 3000 marks the device as unregistered, and the flag is saved
        // before registration is attempted.
        if (response.HttpCode == 403 && (int)response.ErrorCode == 3000)
        {
            IsNotRegister = true;
            PlayerPrefs.SetInt("IsNotRegister", 1);

            // Cleared so that the next wait loop waits for the RegisterUser callbacks, not for the
            // earlier response.
            response = null;
            commException = null;
            KwSystemManager.Instance.RegisterUser(
                (res) => {
                    if (res.IsError) {
                        gtLogger.LogError(res.Reason);

                        var title = "ユーザー登録エラー";
                        var message = "新規ユーザー登録ができませんでした。\nサポートにお問い合わせください。";
                        ShowErrorDialog(title, message, () => {
                            phase = Phase.AuthUser;
                        });
                    }
                    response = res;
                    isRegisteredThisTime = true;
                },
                (err) => {
                    phase = Phase.Pause;
                    var title = "通信エラー";
                    var message = "通信中にエラーが発生しました。\nしばらく待ってもう一度お試しください。";
                    ShowErrorDialog(title, message, () => {
                        phase = Phase.AuthUser;
                    });
                    response = err;
                },
                (e) => { 
                    commException = e;
                    gtLogger.LogException(e);
                    phase = Phase.Pause;
                    var title = "通信エラー";
                    var message = "通信中にエラーが発生しました。\nしばらく待ってもう一度お試しください。";
                    ShowErrorDialog(title, message, () => {
                        phase = Phase.AuthUser;
                    });
                }
            );

            while (response == null && commException == null)
                yield return new WaitForEndOfFrame();

            if (commException != null) {
                gtLogger.LogException(commException);
                phase = Phase.Pause;
                var title = commException.GetType().ToString();
                var message = commException.Message;
                ShowErrorDialog(title, message, () => {
                    phase = Phase.AuthUser;
                });
                yield break;
            }

            // Unless a callback paused for an error dialog, the next loop pass repeats
            // authentication, now as the newly registered user.
            if (phase != Phase.Pause)
                phase = Phase.AuthUser;

            yield break;
        } else if (response.IsError) {
                phase = Phase.Pause;
                var title = response.HttpMessage;
                var message = response.Reason;
                // Error code 9999 shows the update dialog and does not retry. Execution continues
                // to the close-status parsing with phase left at Pause.
                if ((int)response.ErrorCode == 9999) {
                    isNeedUpdateVersion = true;
                    ShowUpdateVersion();
                } else {
                    ShowErrorDialog (title, message, () => {
                        phase = Phase.AuthUser;
                    });
                    yield break;
                }
        } else if (IsNotRegister && !isRegisteredThisTime) {
            Dictionary<string, object> content = (Dictionary<string, object>) response.Content;
            string uid = content["uid"].ToString();
            AvatarService.Initialize();
            AvatarService.GetInstance().GetOwnedAvatars(uid, (obj) => {
                if(0 < obj.Count) {
                    IsNotRegister = false;
                    PlayerPrefs.SetInt("IsNotRegister", 0);
                    PlayerPrefs.Save();
                    gtLogger.LogWarning ("inconsistency repaired at the TopScene.");
                }
            },
            () => {
            },
            (Exception e) => {
            });
        }

        // Parsed on every path that reaches here, including the update-needed (9999) error response.
        KwGameManager.closeStatus = JsonReader.CoerceType<CloseStatus>(response.Content);
        // Converts epoch seconds to a local DateTime. For example, 86400 becomes one day after the
        // Unix epoch, shown in local time.
        KwGameManager.closeStatus.stop_serviceDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(KwGameManager.closeStatus.stop_service).ToLocalTime();
        KwGameManager.closeStatus.stop_refundDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(KwGameManager.closeStatus.stop_refund).ToLocalTime();

        if (!isNeedUpdateVersion) {
            // Player info is loaded and the next phase set only when no version update is
            // required.
            KwGameManager.GetInstance().PlayerInfo = KwPlayerDataHandler.GetPlayerInfo(response.Content);
            phase = Phase.DownloadMaster;

            if (UidText != null) {
                UidText.text = "UID:" + KwGameManager.GetInstance().PlayerInfo.UId.ToString();
            }
            // Stores the player name in the variable table.
            gtVariableTable.SetString ("player_guygirl", KwGameManager.GetInstance ().PlayerInfo.Name);
        }

        yield break;
    }

    void ShowUpdateVersion() {
        KwGameManager.Instance.ShowNewVersiontDialog();
    }

    /// <summary>
    /// Sets Pause and loads master data. When the stored version matches, it first tries the cache
    /// under RootDirectory/b on a background thread. It falls back to the server when the version
    /// changed or the cache load failed. Either path sets DownloadResource once initialization
    /// ends.
    /// </summary>
    IEnumerator LoadMasterDataRoutine()
    {
        phase = Phase.Pause;
        bool loadFromCache = false;
        if (!loadFromCache) {
            string jsonString = string.Empty;
            bool loadedFromCache = false;

            Dictionary<string, object> masterData = null;
            string scenarioData = null;
            string taskData = null;

            if (PlayerPrefs.GetInt ("MasterVersion", 0) == masterVersion) {

                bool loadingFromCache = true;
                string path = AssetDownloader.Instance.RootDirectory+"/b";
                // The thread writes the captured locals and clears loadingFromCache last, so the
                // results are set when the polling loop below ends.
                var thread = new Thread(() => {
                    loadedFromCache = KwMasterDataHandler.LoadMasterData(path, out masterData, out scenarioData, out taskData);
                    loadingFromCache = false;
                });

                thread.Priority = System.Threading.ThreadPriority.Highest;
                thread.Start();

                while( loadingFromCache )
                    yield return new WaitForEndOfFrame();
            }
            else {
                // A stale cache from an older master version is deleted before fresh data is
                // fetched.
                if (Directory.Exists (AssetDownloader.Instance.RootDirectory+"/b")) {
                    Directory.Delete (AssetDownloader.Instance.RootDirectory+"/b", true);
                }
            }

            if (!loadedFromCache) {
                // On success the version is recorded and the data is initialized in a coroutine on
                // KwGameManager. Errors and exceptions set DownloadMaster so the main loop
                // retries.
                KwSystemManager.Instance.GetAllMasterData(
                    (response) => {
                        KwGameManager.MasterVersion = masterVersion;
                        KwGameManager.BeginCoroutine( KwMasterDataHandler.InitializeMasterDataFromServerResponse(response.Content, () => {
                            phase = Phase.DownloadResource;
                        } ) );
                    }, (err) => {
                    phase = Phase.DownloadMaster;
                }, (e) => {
                    phase = Phase.DownloadMaster;
                });
            } else {
                KwGameManager.BeginCoroutine (
                    KwMasterDataHandler.InitializerMasterDataFromCache(masterData, scenarioData, taskData, () => {
                        phase = Phase.DownloadResource;
                    } )
                );
            }
        }

        // Maps handler progress into the 0.2–0.3 band. For example, progress 0.5 gives 0.25.
        while (phase == Phase.Pause) {

            loadingBarController.InitializeProgress (KwMasterDataHandler.progress * 0.1f + 0.2f);
            yield return new WaitForEndOfFrame ();
        }

        yield return 0;
    }


    #endregion

    #region DownloadResourceRoutine
    /// <summary>
    /// Downloads the files named in the server asset list, then the initial sprites, then the BL2D
    /// data. It saves the master version last and moves on to InitializeHudAndAvatar.
    /// </summary>
    IEnumerator DownloadResourceRoutine()
    {
        var downloader = AssetDownloader.Instance;

        yield return StartCoroutine (GenerateAssetDefinition ());

        var downloadID = downloader.Download (pathList);
        // Stored as a float so the division below is not integer division. For example, 25
        // remaining out of 100 gives progress 0.75 and a bar value of 0.6.
        float maxCount = downloader.GetRemainingDownloadCount (downloadID);

        while (downloader.GetRemainingDownloadCount(downloadID) > 0)
        {
            if (pathList.Count == 0) {
                yield return new WaitForEndOfFrame ();
                continue;
            }
            var progress = 1 - downloader.GetRemainingDownloadCount(downloadID) / maxCount;
            loadingBarController.InitializeProgress(progress * 0.4f + 0.3f);
            yield return new WaitForEndOfFrame();
        }
        loadingBarController.InitializeProgress(0.7f);

        // A .nomedia file keeps Android media scanners from indexing the downloaded files.
        if (!File.Exists (AssetDownloader.Instance.RootDirectory + "/.nomedia")) {
            var fs = File.Create (AssetDownloader.Instance.RootDirectory + "/.nomedia");
        }

        // When the master version changed, cached external sprites are removed so they are fetched
        // again.
        if (PlayerPrefs.GetInt ("MasterVersion", 0) != masterVersion) {
            if(Directory.Exists(AssetDownloader.Instance.RootDirectory+"/ExternalSprites" )) {
                Directory.Delete (AssetDownloader.Instance.RootDirectory+"/ExternalSprites", true);
            }
        }

        // Starts one sprite download per line of the bundled list, with at most 4 running at once.
        // When 4 are running, i-- retries the same entry on the next frame. The bar moves through
        // 0.7–0.8.
        var assetList = Resources.Load<TextAsset>("InitialAssetList");
        var fileList = assetList.text.Split(new char[]{'\n'});
        for(var i = 0; i < fileList.Length; i++) {
            if(parallelDLCount < 4) {
                KwGameManager.BeginCoroutine(DownloadInitalAssets(fileList[i]));
            } else {
                i--;
            }
            var t = (float)loadedInitialAssetsCount / (float)fileList.Length;
            loadingBarController.InitializeProgress(t * 0.1f + 0.7f);
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine (DownloadBl2d ());
        
        // The version is saved only after all downloads, so an interrupted run downloads again on
        // the next launch.
        PlayerPrefs.SetInt ("MasterVersion", masterVersion);
        PlayerPrefs.Save ();

        loadingBarController.InitializeProgress(0.8f);

        phase = Phase.InitializeHudAndAvatar;

        yield return 0;
    }

    /// <summary>
    /// Keeps the concurrency counter and the finished count up to date around one cached sprite
    /// download.
    /// </summary>
    IEnumerator DownloadInitalAssets(string fileName) {
        parallelDLCount ++;
        yield return KwGameManager.BeginCoroutine(gtFileManager.CacheExternalSprite(AssetDownloader.Instance.RootDirectory + "/ExternalSprites", fileName));
        parallelDLCount --;
        loadedInitialAssetsCount ++;
    }

    /// <summary>
    /// Sets Pause and copies each closet entry's quantity into the avatar item manager. A null list
    /// still advances to LoadFeatureStatus, while request errors set LoadAvatarCloset to retry.
    /// </summary>
    IEnumerator LoadAvatarClosetRoutine()
    {
        phase = Phase.Pause;
        AvatarItemManager avatarItemManager = PlayerItemManager.GetAvatarItemMgr ();
        KwSystemManager.Instance.GetAvatarCloset (string.Empty, (lst) => {
            if (lst != null) {
                for (int i = 0; i < lst.Count; i++) {
                    KwMyAvatarClosetData data = lst [i];
                    avatarItemManager.SetItemCount (data.Id, data.Quantity);
                }
            } else {
                Debug.Log ("LoadAvatarClosetRoutine, Have no data");
            }
            phase = Phase.LoadFeatureStatus;
        }, (err) => {
            phase = Phase.LoadAvatarCloset;
        }, (e) => {
            phase = Phase.LoadAvatarCloset;
        });

        yield return 0;
    }


    /// <summary>
    /// Picks the first event, in dictionary order, that needs a status update and has feature type
    /// "improve". Only that one event is fetched. With no such event, startup finishes at once.
    /// </summary>
    IEnumerator LoadFeatureStatusRoutine()
    {
        phase = Phase.Pause;
        Dictionary<string, GameEventInstanceBase> eventDic = GameEventManager.Instance.GetEventDic ();
        GameEventInstanceBase eventInstance = null;
        foreach (GameEventInstanceBase eventBase in eventDic.Values) {
            if (eventBase.CheckNeedUpdateStatus ()) {
                KwFeatureData featureData = eventBase.GetFeatureData ();
                if (featureData.Type == "improve") {
                    eventInstance = eventBase;
                    break;
                }
            }
        }

        if (eventInstance == null) {
            phase = Phase.Finished;
            gtLogger.Log ("LoadFeatureStatusRoutine, not during event time");
        } else {
            GameEventService.Instance.GetFeatureStatus (eventInstance.GetFeatureData ().Key, (serverData) => {
                if (serverData != null) {
                    gtLogger.Log ("LoadFeatureStatusRoutine, Have data");
                    if (eventInstance != null) {
                        eventInstance.ParseFeatureStatus (serverData);
                    }
                } else {
                    gtLogger.Log ("LoadFeatureStatusRoutine, Have no data");
                }
                phase = Phase.Finished;
            }, (err) => {
                // Errors and exceptions set LoadFeatureStatus, so the main loop calls
                // GameEventService.Initialize and retries.
                phase = Phase.LoadFeatureStatus;
            }, (e) => {
                phase = Phase.LoadFeatureStatus;
            });
        }

        yield return 0;
    }

    #endregion

    /// <summary>
    /// Without a HUD the message is only logged and onClose is never called, so a caller that set
    /// Pause stays paused.
    /// </summary>
    void ShowErrorDialog(string title, string message, Action onClose)
    {
        var hudController = HudController.GetInstance();
        Debug.LogWarning(title);
        if (hudController == null) {
            gtLogger.LogError(message);
            return;
        }

        hudController.ShowModalDialog(
            title,
            message,
            (o) => {
                if (onClose != null)
                    onClose();
            },
            null,
            onClose == null ? "OK" : "通信し直す"
        );
    }

    /// <summary>
    /// Steps the routine by hand so that an exception thrown by MoveNext is caught. The fatal
    /// dialog is then shown and iteration stops. Values yielded by the routine are passed through
    /// unchanged.
    /// </summary>
    private IEnumerator RunRoutineSafely(IEnumerator routine)
    {
        while( true )
        {
            bool hasNext;
            try
            {
                hasNext = routine.MoveNext();
            }
            catch( Exception e )
            {
                KwGameManager.Instance.ShowFatalErrorDialog(
                    "アプリ初期化エラー", 
                    "アプリの初期化に失敗しました\n" +
                    "アプリを再起動してください\n\n" +
                    "問題が解決しない場合は\n" +
                    "support@app.example\n" +
                    "へお問い合わせください", 
                    e );
                break;
            }

            if( !hasNext )
                break;

            yield return routine.Current;
        }
    }

    void Start()
    {
        IsOnProcess = false;
        IsComplete  = false;

		// Storage is checked only when the ExternalSprites folder does not exist yet. The dialog
		// gets the shortfall: for example, capacity 100 gives 150 - 100 = 50. Startup does not
		// begin in that case.
		if ((!Directory.Exists(AssetDownloader.Instance.RootDirectory+"/ExternalSprites"))
			&& !HasEnoughStorage()) {
			KwGameManager.Instance.ShowLessStorageDialog(150 - StorageChecker.GetStorageCapacity ());
			return;
		}

        IsNotRegister = (PlayerPrefs.GetInt("IsNotRegister", 1) == 1);
        StartCoroutine(StartInitializeRoutine());
    }

    /// <summary>
    /// The capacity must be strictly greater than 150, so exactly 150 counts as too little.
    /// </summary>
    bool HasEnoughStorage() {
        return StorageChecker.GetStorageCapacity () > 150;
    }

    /// <summary>
    /// Reads three entries from BL2D.zip and hands each one's bytes to its KwGameManager setter.
    /// </summary>
    IEnumerator DownloadBl2d() {
        pellaNo.Manager.gtFileManager.LoadExternalBl2DText("BL2D.zip", "Player.bl2d", (obj) => {
            KwGameManager.GetInstance().SetPlayerPrefabBytes(obj);
        }, null, ".bytes");
        pellaNo.Manager.gtFileManager.LoadExternalBl2DText("BL2D.zip", "male_base.bl2d", (obj) => {
            KwGameManager.GetInstance().SetMalebasePrefabBytes(obj);
        }, null, ".bytes");
        pellaNo.Manager.gtFileManager.LoadExternalBl2DText("BL2D.zip", "female_base.bl2d", (obj) => {
            KwGameManager.GetInstance().SetFemalebasePrefabBytes(obj);
        }, null, ".bytes");
        yield return 0;
    }
    /// <summary>
    /// Fetches the asset list for the current master version. On a request error it logs and calls
    /// itself again. Empty lines, names starting with "." and ExternalSprites entries are skipped.
    /// Column 0 is the path, column 1 the URL suffix, and column 3 is passed to AssetDefinition.
    /// </summary>
    IEnumerator GenerateAssetDefinition() {
        using (var www = new WWW(KwServerRequest.ImageServerUrl + "/s/ExternalAssetsList.txt?m=" + masterVersion + "&u=YOUR_ASSET_SERVER_KEY"))
        {
            yield return www;

            if (!string.IsNullOrEmpty (www.error)) {
                Debug.LogError (www.error);
                yield return StartCoroutine (GenerateAssetDefinition ());
                yield break;
            }
            foreach (var line in www.text.Split(lineend)) {
                if(string.IsNullOrEmpty(line)) {
                    continue;
                }
                contents = line.Split (split);
                if (contents [0].StartsWith (".")) {
                    continue;
                }

                if (contents [0].Contains ("ExternalSprites")) {
                    continue;
                }
                pathList.Add (contents [0]);

                AssetDownloader.Instance.AssetDefinitions.Add(
                    contents[0], new AssetDefinition(
                        contents[0],
                        KwServerRequest.ImageServerUrl + contents[1] + "?m=" + masterVersion + "&u=YOUR_ASSET_SERVER_KEY",
                        0,
                        contents[3],
                        0, 
                        AssetType.Zip
                    )
                );
            }
        }
    }


}
