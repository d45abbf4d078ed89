/*
 * Runs a panel for choosing Twitter and/or Facebook. Awake resets the dim cover and the selection
 * marks, and asks the SNS service for Twitter info, preselecting Twitter when a token exists.
 * StartShowAnimation drops the panel into place and dims the background to 0.7 alpha. Cancel tilts
 * the panel and throws it downward; Yes slides it upward and opens the Twitter UI. In both cases
 * the stored close callback runs after the animation time.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnsUIController : MonoBehaviour
{

    [SerializeField]
    GameObject baseObject;

    [SerializeField]
    Image coverImage;

	/// <summary>
	/// ツイッターのロゴ
	/// </summary>
    [SerializeField]
    Image twitterSelectImage;

	/// <summary>
	/// フェイスブックのロゴ
	/// </summary>
    [SerializeField]
    Image facebookSelectImage;

    [SerializeField]
    Button yesButton;

    System.Action _onClose;

    public Vector3 defaultLocalPosition;

    void Awake()
    {
		// This is the base for the hide targets in StartHideAnimation and OnClickCancelButton, not
		// the shown position, which is (0, 0, 0).
		defaultLocalPosition = new Vector3(0, 800, 0);
        // 念の初期化
        {
            // Starting fully transparent and inactive lets StartShowAnimation fade the cover in
            // from 0. With nothing selected, CheckButtonEnable disables Yes.
            Color cColor = coverImage.color;
            cColor.a = 0.0f;
            coverImage.color = cColor;
            coverImage.gameObject.SetActive(false);
            twitterSelectImage.gameObject.SetActive(false);
            facebookSelectImage.gameObject.SetActive(false);

            CheckButtonEnable();
        }

        Sollevik.ISnsService service = Sollevik.Service.GetService<Sollevik.ISnsService>();
        service.GetTwitterInfo(
		model =>
        {
            try
            {
                // A non-empty token preselects Twitter and turns Yes back on. Any exception in
                // this callback is logged rather than thrown.
                if (!string.IsNullOrEmpty(model.getToken()))
                {
                    twitterSelectImage.gameObject.SetActive(true);
                    CheckButtonEnable();
                }
            }
            catch (System.Exception ex)
            {
                gtLogger.LogError("UserSNS result error: " + ex.Message);
            }
        },
		null
        );
    }

	/// <summary>
	/// SNS選択UIの表示アニメーションを開始する
	/// </summary>
	/// <param name="onSuccess">成功時の処理。</param>
	/// <param name="onClose">閉じた時の処理</param>
    public void StartShowAnimation(System.Action onSuccess, System.Action onClose)
    {
        _onClose = onClose;

        // The panel starts one screen height above its parent's origin; for example, with a height
        // of 1000 it starts at y = 1000. Its rotation is reset because a cancel may have tilted
        // it.
        baseObject.transform.localPosition = Vector3.up * Screen.height;
        baseObject.transform.rotation = Quaternion.identity;

        Holoville.HOTween.HOTween.To(
			baseObject.transform, 0.5f,
			new Holoville.HOTween.TweenParms()
			.Prop("localPosition", new Vector3(0, 0, 0))
			.Ease(Holoville.HOTween.EaseType.EaseOutBack)
        );

        coverImage.gameObject.SetActive(true);

        // Fades the cover from 0 to 0.7 alpha over 0.5 seconds through ChangeConverImageA.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 0.7f, "time" , 0.5f, "onupdate", "ChangeConverImageA"));
    }

    void ChangeConverImageA(float value)
    {
        Color cColor = coverImage.color;
        cColor.a = value;
        coverImage.color = cColor;
    }

	/// <summary>
	/// カバー画像を隠す
	/// </summary>
	/// <param name="time">時間。</param>
    void HiddenCoverImage(float time = 0.5f)
    {
        // Fades the cover back from 0.7 to 0, then deactivates it in CoverImageInactive.
        // OnClickCancelButton checks that inactive state.
        iTween.ValueTo(gameObject, 
		               iTween.Hash("from", 0.7, "to", 0.0f, "time" , time, 
		               "onupdate", "ChangeConverImageA", 
		               "oncomplete", "CoverImageInactive"
		               )
		              );
    }

    /// <summary>
    /// カバー画像を非表示にする
    /// </summary>
    void CoverImageInactive()
    {
        coverImage.gameObject.SetActive(false);

    }


    void StartHideAnimation(float time = 0.5f)
    {
       
		// Moves the panel up, ignoring time scale, to defaultLocalPosition plus one screen height;
		// for example, y = 1800 for a height of 1000.
		iTween.MoveTo(baseObject,
			          iTween.Hash("islocal", true, 
			          "ignoretimescale", true, 
			          "time", time, 
			          "easetype", iTween.EaseType.easeInBack, 
			          "position", ((Vector3)(defaultLocalPosition) + Vector3.up * Screen.height)
					  ));	

        // _onClose runs after the given time on the HUD's wait coroutine, separately from the
        // tween.
        StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(time, _onClose));
    }

	/// <summary>
	/// ボタンの有効・無効を切り替える
	/// </summary>
    private void CheckButtonEnable()
    {
        // Yes is usable, and scales on press, only while at least one service mark is shown.
        if (twitterSelectImage.gameObject.activeSelf || facebookSelectImage.gameObject.activeSelf)
        {
            yesButton.interactable = true;
            yesButton.GetComponent<ButtonScale>().enabled = true;
        }
        else
        {
            yesButton.interactable = false;
            yesButton.GetComponent<ButtonScale>().enabled = false;
        }
    }

    #region push button

	/// <summary>
	/// ツイッターボタンをクリックして
	/// </summary>
    public void OnClickTwitterButton()
    {
        twitterSelectImage.gameObject.SetActive(!twitterSelectImage.gameObject.activeSelf);
        CheckButtonEnable();
    }

	/// <summary>
	/// Facebookのを押されて
	/// </summary>
    public void OnClickFacebookButton()
    {
        facebookSelectImage.gameObject.SetActive(!facebookSelectImage.gameObject.activeSelf);
        CheckButtonEnable();
    }

	/// <summary>
	/// キャンセルボタンを押されて
	/// </summary>
	/// <param name="time">タイム。</param>
    public void OnClickCancelButton(float time = 0.5f)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");

        // Returns early when the cover is not active in the hierarchy.
        if (!coverImage.gameObject.activeInHierarchy)
        {
            return;
        }

        // Tilts the panel by a random -60 to -80 degrees while dropping it three screen heights
        // below defaultLocalPosition.
        iTween.RotateAdd(baseObject, 
		                 iTween.Hash("islocal", true, 
		                 "ignoretimescale", true, 
		                 "time", time, 
		                 "easetype", iTween.EaseType.linear, 
		                 "z", Random.Range(-80f, -60f)));

        iTween.MoveTo(baseObject, 
		              iTween.Hash("islocal", true, 
		              "ignoretimescale", true, 
		              "time", time, 
		              "easetype", iTween.EaseType.easeInCubic, 
		              "position", ((Vector3)(defaultLocalPosition) + Vector3.down * Screen.height*3)
					  ));

        // The cover always fades over 0.5 seconds, whatever time is passed in.
        HiddenCoverImage(0.5f);
        StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(time, _onClose));
    }

	/// <summary>
	/// ツイート画面移動ボタンをやって
	/// </summary>
    public void OnClickYesButton()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        StartHideAnimation(0.5f);
        HiddenCoverImage(0.5f);

		gtLogger.Log("PUSH OnClickYesButton");
		// Opens the Twitter UI with an empty string.
		pellaNo.Objects.gtSingleton<TwitterUIManager>.Instance.Show(string.Empty, true);
    }
      

    #endregion

    #region private method

    GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        GameObject ins = GameObject.Instantiate(prefab) as GameObject;
        ins.transform.SetParent(parent.transform);
        ins.transform.localScale = Vector3.one;
        return ins;
    }

    #endregion

}
