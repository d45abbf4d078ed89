/*
 * Runs the room HUD as a singleton that is set in Awake, survives scene loads and starts inactive.
 * Initialize collects the room's markers, navigation buttons and event button, then hides the
 * markers and the edit panel. Editing follows this order: OnClickEditButton shows the markers and
 * sets isEditMode, Update routes clicks to the markers, ShowEditUI opens the category panel,
 * HideEditUI closes it, and OnClickCompleteButton saves and restores the HUD. The edit, reset and
 * complete buttons slide through iTween value callbacks. The owner status, follow, move and travel
 * handlers serve visits to other rooms.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using pellaNo;
using pellaNo.Manager;
using pellaNo.Utility;
using pellaNo.Cache;
using pellaNo.Extensions;
using pellaNo.Networking;
using pellaNo.GameSystems;
using pellaNo.Objects; 

public class MyRoomHudController : MonoBehaviour
{
    [SerializeField]
    private SceneCamera sceneCamera;

    [SerializeField]
    private GameObject editButton;

    [SerializeField]
    private GameObject resetButton;

    [SerializeField]
    private GameObject completeButton;

    /// <summary>
    /// These are cached in Awake, and their starting anchoredPositions become the fixed bases that
    /// every button slide offsets from.
    /// </summary>
    private RectTransform editButtonTransform;
    private RectTransform resetButtonTransform;
    private RectTransform completeButtonTransform;

    [SerializeField]
    private GameObject followButton;

    [SerializeField]
    private GameObject alreadyFollowButton;

    [SerializeField]
    private InteriorEditUIController editUIController;

    [SerializeField]
    private GameObject myRoomBottonHud;

    // Owner Section
    [SerializeField]
    private GameObject ownerStatusBar;

    [SerializeField]
    private Text ownerName;

    [SerializeField]
    private Text ownerLevelLabel;

    [SerializeField]
    private GameObject rankObjectBase;

    [SerializeField]
    private Image rankBG;

    [SerializeField]
    private Image rankText;

    [SerializeField]
    private Text fanLabel;

    // 他人のルームに入ったときに出てくるボタンシート
    [SerializeField]
    private GameObject moveButton;

    private Vector3 defaultEditButtonPosition;
    private Vector3 defaultResetButtonPosition;
    private Vector3 defaultCompleteButtonPosition;

    [SerializeField]
    private GameObject roomParent;

    private InteriorSelectorMarker[] markers;

    private NavigationButton[] buttons;

    private EventButtonController eventButton;

    /// <summary> 編集モードかどうか </summary>
    private bool isEditMode;

    /// <summary> 編集中かどうか </summary>
    private bool isShowEditUI;

    public static MyRoomHudController GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Set in Awake, so GetInstance returns null before any instance has woken.
    /// </summary>
    static MyRoomHudController instance;

    private void Awake()
    {
        instance = this;

        editButtonTransform = editButton.transform.GetComponent<RectTransform>();
        resetButtonTransform = resetButton.transform.GetComponent<RectTransform>();
        completeButtonTransform = completeButton.transform.GetComponent<RectTransform>();

        defaultEditButtonPosition = editButtonTransform.anchoredPosition;
        defaultResetButtonPosition = resetButtonTransform.anchoredPosition;
        defaultCompleteButtonPosition = completeButtonTransform.anchoredPosition;
        // The object is deactivated at once, so Update does not run until something activates it.
        // DontDestroyOnLoad keeps it across scene loads.
        gameObject.SetActive(false);
        DontDestroyOnLoad(gameObject);
    }

    public void Initialize(GameObject parentObject)
    {
        // Hide LocationButton
        HudController.GetInstance().HideLocationHud();
        // 最初は自室なのでeditボタン表示

        ShowEditButton(0.01f);

        roomParent = parentObject;

        // Only markers under parentObject at this point are tracked; Update, ShowEditUI and the
        // button handlers work only on this array.
        markers = roomParent.GetComponentsInChildren<InteriorSelectorMarker>();

        sceneCamera = Camera.main.GetComponent<SceneCamera>();

        foreach (var marker in markers)
        {
            marker.Initialize();
            marker.Hide(0.01f);
        }

        editUIController.Hide();

        // These are gathered once here. FindObjectsOfType returns only active objects, so
        // navigation buttons that are inactive now are never toggled later.
        buttons = GameObject.FindObjectsOfType<NavigationButton>();

        eventButton = GameObject.FindObjectOfType<EventButtonController>();
    }

    void Update()
    {
        // 編集モードじゃなかったら抜ける
        if (!isEditMode || isShowEditUI)
        {
            return;
        }

        // Markers are hit-tested only on a fresh left-button press, only in edit mode and only
        // while no category panel is open.
        if (Input.GetMouseButtonDown(0))
        {
            foreach (var marker in markers)
            {
                marker.CheckHit(this);
            }
        }
    }

    public void ShowEditUI(InteriorIconController icon, string category, bool rightSide)
    {
        // The icon is expected to sit directly under its marker; every other marker is hidden
        // while the panel is open.
        var marker = icon.transform.parent.GetComponent<InteriorSelectorMarker>();

        foreach (var m in markers)
        {
            if (marker != m)
            {
                m.Hide();
            }
        }

        // The camera target keeps the marker's x but fixes y at 0 and z at -10.
        Vector3 cameraTarget = marker.transform.position;
        cameraTarget.y = 0f;
        cameraTarget.z = -10f;

        // cameraTarget.x was just copied from the marker, so the difference is 0 and the 200-unit
        // shift toward the panel side is always added. Example: marker x = 350 with rightSide
        // gives target x = 550.
        if (Mathf.Abs(marker.transform.position.x - cameraTarget.x) < 200)
        {
            cameraTarget += rightSide ? Vector3.right * 200 : Vector3.left * 200;
        }

        sceneCamera.PanCameraTo(cameraTarget);

        editUIController.Initialize(marker, category, rightSide);
        editUIController.Show();
        // This flag stops Update's marker hit checks until HideEditUI clears it.
        isShowEditUI = true;

        // 端のカメラが動かないように
        sceneCamera.constrainX = true;

        // ボタンも消す
		HideAllButton ();
    }

    public void HideEditUI()
    {
        editUIController.Hide();
        // markers is null until Initialize has run.
        if (markers != null)
        {
            foreach (var m in markers)
            {
                m.Show();
            }
        }

        // ボタンを表示
		ShowCompleteAndResetButton ();

        isShowEditUI = false;
        sceneCamera.constrainX = false;
    }

    #region ボタン関係
    void ShowEditButton(float duration = 0.3f)
    {
        // Tweens a ratio from 0 to 1 into UpdateEditButtonPosition. The edit button slides in from
        // 200 units left, and reset and complete slide out 200 units left.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", duration,
            "from", 0,
            "to", 1,
            "easetype", iTween.EaseType.easeInCubic,
            "onupdate", "UpdateEditButtonPosition"
        ));
    }

    /// <summary> 全ボタン非表示 </summary>
    public void HideAllButton(float duration = 0.3f)
    {
        // Drives HideEditButtonPosition, so all three buttons move together from their defaults to
        // 200 units left.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", duration,
            "from", 0,
            "to", 1,
            "easetype", iTween.EaseType.easeInCubic,
            "onupdate", "HideEditButtonPosition"
        ));
    }

    void UpdateEditButtonPosition(float ratio)
    {
        // At ratio 1 the edit button sits at its default and reset and complete sit 200 left;
        // ratio 0 reverses that. Example: at 0.5 all three sit 100 left of their defaults.
        editButtonTransform.anchoredPosition = defaultEditButtonPosition + Vector3.left * 200 * (1 - ratio);
        resetButtonTransform.anchoredPosition = defaultResetButtonPosition + Vector3.left * 200 * ratio;
        completeButtonTransform.anchoredPosition = defaultCompleteButtonPosition + Vector3.left * 200 * ratio;
    }

    void HideEditButtonPosition(float ratio)
    {
        editButtonTransform.anchoredPosition = defaultEditButtonPosition + Vector3.left * 200 * ratio;
        resetButtonTransform.anchoredPosition = defaultResetButtonPosition + Vector3.left * 200 * ratio;
        completeButtonTransform.anchoredPosition = defaultCompleteButtonPosition + Vector3.left * 200 * ratio;
    }

    
    /// <summary> 編集ボタンの変わりにResetとComplete表示 </summary>
    void ShowCompleteAndResetButton(float duration = 0.3f)
    {
        // Runs the same callback from 1 down to 0, which moves the edit button out and returns
        // reset and complete to their defaults.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", duration,
            "from", 1,
            "to", 0,
            "easetype", iTween.EaseType.easeInCubic,
            "onupdate", "UpdateEditButtonPosition"
        ));
    }


    public void OnClickEditButton()
    {
        // Enters edit mode by hiding the avatar and the other HUD and showing the markers;
        // OnClickCompleteButton undoes each of these steps.
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // 自分をけしておく
        KwGameManager.GetInstance().PlayerAvatarObject.SetActive(false);
        // ボタンを移動
        ShowCompleteAndResetButton();

        // マーカー表示
        foreach (var marker in markers)
        {
            marker.Show();
        }

        HudController.GetInstance().HideAllHud();

        // 編集じゃ見えないinfoボタンたち
        if (buttons != null)
        {
            foreach (var navButton in buttons)
            {
                navButton.gameObject.SetActive(false);
            }
        }

        // イベント非表示
        if (eventButton)
        {
            eventButton.gameObject.SetActive(false);
        }

        //フラグオン
        isEditMode = true;
    }

    public void OnClickResetButton()
    {
        // Reset only asks the scene's RoomInitializer to reset the room; edit mode, the markers
        // and the buttons stay as they are.
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        // リセットするだけ
        GameObject.FindObjectOfType<RoomInitializer>().ResetRoom();
    }

    public void OnClickCompleteButton()
    {
        // Mirrors OnClickEditButton: the avatar, HUD, navigation buttons and event button come
        // back, room data is saved, the markers hide, and edit mode ends.
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // 編集自分のアバターひょうじ
        KwGameManager.GetInstance().PlayerAvatarObject.SetActive(true);
        // ボタンを移動
        ShowEditButton();

        HudController.GetInstance().ShowAllHud(false);

        // 保存しておく
        GameObject.FindObjectOfType<RoomInitializer>().SaveMyRoomData();

        // マーカー非表示
        foreach (var marker in markers)
        {
            marker.Hide();
        }

        // 編集じゃ見えないinfoボタンたち
        if (buttons != null)
        {
            foreach (var navButton in buttons)
            {
                navButton.gameObject.SetActive(true);
            }
        }

        // イベント表示
        if (eventButton)
        {
            eventButton.gameObject.SetActive(true);
        }

        //フラグオフ
        isEditMode = false;

    }
    #endregion

    public void ShowMyRoomBottomHud()
    {
        myRoomBottonHud.SetActive(true);
    }

    public void HideMyRoomBottomHud()
    {
        myRoomBottonHud.SetActive(false);
    }

    /// <summary> 移動用 オーナーデータ </summary>
    public void InitializeOwnerStatus(KwPlayerDataModel ownerData)
    {
		// Reset button
		moveButton.SetActive (false);

		// A null owner hides the status bar; the move button was already hidden above.
		if (ownerData == null)
        {
            ownerStatusBar.SetActive(false);
            return;
        }
        else
        {
			ownerStatusBar.SetActive(true);
            ownerName.text = ownerData.Name;
            ownerLevelLabel.text = ownerData.Level.ToString();

            int rank = ownerData.Rank;

            // Rank 0 hides the rank block and leaves the follow buttons as they were. A nonzero
            // rank indexes spriteSet, which therefore needs at least rank + 1 entries.
            if (rank == 0)
            {
                rankObjectBase.SetActive(false);
            }
            else
            {
                // Get Information
                followButton.SetActive(true);
                alreadyFollowButton.SetActive(false);

				// The follow state starts as not followed and flips when the returned list of
				// users the player follows contains the owner's UId. Because the lookup is
				// asynchronous, it may flip after this method returns.
				KwSystemManager.Instance.GetFollowingOfUserId(KwGameManager.Instance.PlayerInfo.UId, obj => {
					foreach (var player in obj)
					{ 
						if (player.UId == ownerData.UId)
						{
							followButton.SetActive(false);
							alreadyFollowButton.SetActive(true);
						}
					}
				}, null, null);

                rankObjectBase.SetActive(true);
                rankBG.sprite = spriteSet[rank].bg;
                rankText.sprite = spriteSet[rank].text;
                fanLabel.text = ownerData.TotalFan.ToString();
            }

        }
    }

	int moveTargetId;
	/// <summary>
	/// Shows the move button and stores the room id that OnClickMoveButton travels to.
	/// </summary>
	public void ShowMoveButton(int id)
	{
		moveButton.SetActive (true);
		moveTargetId = id;
	}

	public void OnClickMoveButton()
	{
		RoomService.GetInstance ().TravelToFriendRoom (moveTargetId, "1");
	}

    public void OnClickFollowButton()
    {
        // On success, a dialog confirms the follow and the buttons swap to the already-followed
        // state.
        var succeed = new System.Action<KwServerResponse>(
            obj =>
            {
                HudController.GetInstance().ShowModalDialog(
                    "フォロー完了", 
                    "フォローしました", 
                    null,
                    null,
                    "はい");
                followButton.SetActive(false);
                alreadyFollowButton.SetActive(true);
            }
        );

        // Both failure paths offer a retry that calls this method again, so each "yes" sends a new
        // follow request with fresh handlers.
        var failure = new System.Action<KwServerResponse>(
            obj =>
            {
                HudController.GetInstance().ShowYesNoModalDialog(
                    "エラー",
                    "エラーが発生しました\n再試行しますか?",
                    data =>
                    {
                        OnClickFollowButton();
                    },
                    null,
                    null,
                    "はい",
                    "いいえ"
                );
            }
        );

        var error = new System.Action<System.Exception>(
            obj =>
            {
                HudController.GetInstance().ShowYesNoModalDialog(
                    "エラー",
                    "エラーが発生しました\n再試行しますか?",
                    data =>
                    {
                        OnClickFollowButton();
                    },
                    null,
                    null,
                    "はい",
                    "いいえ"
                );
            }
        );

        // feature未実装場合もあったこともあり、無理やり
        KwUserDataService.GetInstance().BecomeFrinend(succeed, failure, error, 
            RoomInitializer.friendID.ToString());
    }

    // 外部にアクセスする場合
    public RankSpriteSet[] spriteSet;

    public void OnClickTravelButton()
    {
        RoomService.GetInstance().TravelRandomUserRoom();
    }
}
