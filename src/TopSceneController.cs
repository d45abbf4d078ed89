/*
 * Runs the top scene around the shared avatar. Awake moves the avatar off-screen and starts a
 * coroutine that downloads the curtain textures and shows the story guide. At 1.0 s it loads a
 * random avatar, and at 2.3 s it closes the curtain, shows the top view and reopens it. Curtain
 * callbacks wait in fields until OnFinishClose and OnFinishOpen are called, and the shield stays
 * active through each transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;
using pellaNo.Rendering;
using pellaNo.Manager;

public class TopSceneController : MonoBehaviour
{
    [SerializeField]
    Image imgBackground;

    [SerializeField]
    GameObject storyGuideObject;

    [SerializeField]
    GameObject topObject;

    [SerializeField]
    GameObject clothChangeObject;

    /// <summary>
    /// Category to item id, as MiniJSON deserialized it. GetRandomAvatar replaces it whole, and the
    /// character maker edits it in place.
    /// </summary>
    public Dictionary<string, object> avatarData;

    public FlashScene player;

    public GameObject playerScaleParentTop;
    public GameObject playerScaleParentCloth;

    public MeshRenderer curtainl;
    public MeshRenderer curtainr;

    [SerializeField]
    GameObject playerParentTop;

    [SerializeField]
    GameObject playerParentCloth;

    [SerializeField]
    Animation cartenAnime;

    [SerializeField]
    CartenController cartenCtrl;

    public GameObject shield;

    /// <summary>
    /// One pending callback for each direction; a second open or close before the finish call
    /// replaces the first.
    /// </summary>
    System.Action _onOpenedCarten;
    System.Action _onClosedCarten;

    /// <summary>
    /// Becomes true once both curtain textures are assigned and the story guide is shown.
    /// </summary>
    public bool isLoaded = false;

    void Awake()
    {
        isLoaded = false;

        shield.SetActive(true);

        GameObject avatarObject = KwGameManager.Instance.PlayerAvatarObject;
        // The offset keeps the avatar out of view until ShowTopObject reparents it.
        avatarObject.transform.localPosition = new Vector3(10000, 10000, 0);
        avatarObject.gameObject.SetActive(true);
        player = avatarObject.GetComponent<FlashScene>();
        player.enabled = true;

        StartCoroutine(ShowStoryGuilde());
    }

    IEnumerator ShowStoryGuilde()
    {
        // The two curtain images download one after the other; each WWW is disposed once its
        // texture is assigned.
        WWW textureUrl = new WWW(KwServerRequest.ImageServerUrl + "/s/misc/curtain_l.png");
        yield return textureUrl;
        curtainl.material.mainTexture = textureUrl.textureNonReadable;
        textureUrl.Dispose();


        textureUrl = new WWW(KwServerRequest.ImageServerUrl + "/s/misc/curtain_r.png");
        yield return textureUrl;
        curtainr.material.mainTexture = textureUrl.textureNonReadable;
        textureUrl.Dispose();

        imgBackground.color = Color.black;
        storyGuideObject.SetActive(true);
        topObject.SetActive(false);
        clothChangeObject.SetActive(false);

        cartenAnime.gameObject.SetActive(false);
        isLoaded = true;

        // Both timers start here, so the random avatar loads 1.3 s before the curtain sequence
        // begins.
        StartCoroutine(
                        WaitForSomeSeconds(1.0f, () =>
                        {
                            avatarData = GetRandomAvatar();
                            AvatarService.GetInstance().LoadAvatarData(
                                        player,
                                        avatarData,
                                        false);
                        }));

        StartCoroutine(
                       WaitForSomeSeconds(2.3f, () =>
                       {
                           cartenCtrl.enabled = true;
                           // Inverse of this object's scale. For example, a scale of 0.5 gives
                           // parents of 2, so the avatar and curtain keep their unscaled size.
                           playerScaleParentTop.transform.localScale = new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z);
                           playerScaleParentCloth.transform.localScale = playerScaleParentTop.transform.localScale;
                           cartenAnime.transform.localScale = new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z);
                           cartenAnime.gameObject.SetActive(true);

                           // Loads asynchronously and may finish after the curtain moves;
                           // textureCache keeps the texture so OnDestroy can free it.
                           gtFileManager.LoadExternalTexture("BG", "ui_background_03",
                                                             (tex) =>
                                                             {
                                                                 imgBackground.sprite = AppUtility.CreateSpriteByTexture2D(tex);
                                                                 textureCache = tex;
                                                             }, null, ".jpg");
                           // Order: close, swap to the top view while hidden, open, and only then
                           // drop the shield.
                           CloseCarten(() =>
                           {
                               ShowTopObject();
                               OpenCarten(() =>
                                 {
                                     shield.SetActive(false);
                                 });
                           });
                       }));

    }

    void ShowTopObject()
    {
        imgBackground.color = Color.white;
        storyGuideObject.SetActive(false);
        topObject.SetActive(true);
        clothChangeObject.SetActive(false);

        // Reparented under the top-view parent at height 327 with unit scale;
        // ShowClothChangeObject does the same under the cloth parent.
        player.transform.parent = playerScaleParentTop.transform;
        player.transform.localPosition = new Vector3(0f, 327f, 0f);
        player.transform.localScale = Vector3.one;
    }

    void ShowClothChangeObject()
    {
        imgBackground.color = Color.white;
        storyGuideObject.SetActive(false);
        topObject.SetActive(false);
        clothChangeObject.SetActive(true);

        player.transform.parent = playerScaleParentCloth.transform;
        player.transform.localPosition = new Vector3(0f, 327f, 0f);
        player.transform.localScale = Vector3.one;
    }

    public void OnClickShowChangeCloth()
    {
        // The shield blocks input from the click until the curtain has reopened on the cloth view.
        shield.SetActive(true);
        CloseCarten(() =>
        {
            gtFileManager.LoadExternalTexture("BG", "ui_background_03",
                                              (tex) =>
                                              {
                                                  imgBackground.sprite = AppUtility.CreateSpriteByTexture2D(tex);
                                                  textureCache = tex;
                                              }, null, ".jpg");

            ShowClothChangeObject();
            OpenCarten(() =>
              {
                  shield.SetActive(false);
              });
        });
    }


    Texture2D textureCache;
    /// <summary>
    /// The background texture is created at runtime, so it is destroyed explicitly.
    /// </summary>
    void OnDestroy()
    {
        if (textureCache != null)
        {
            Destroy(textureCache);
        }
    }


    void OpenCarten(System.Action onFinish = null)
    {
        _onOpenedCarten = onFinish;

        // Opening stops every playing clip; closing below uses Play's default mode.
        cartenAnime.Play("curtain_open", PlayMode.StopAll);
        KwAudioManager.GetInstance().PlayAudioByName("carten");
    }

    void CloseCarten(System.Action onFinish = null)
    {
        _onClosedCarten = onFinish;

        cartenAnime.Play("curtain_close");
        KwAudioManager.GetInstance().PlayAudioByName("carten");
    }

    /// <summary>
    /// Runs the stored close callback once and clears it; without a stored callback it does
    /// nothing.
    /// </summary>
    public void OnFinishClose()
    {
        if (_onClosedCarten != null)
        {
            _onClosedCarten();
            _onClosedCarten = null;
        }
    }

    public void OnFinishOpen()
    {
        if (_onOpenedCarten != null)
        {
            _onOpenedCarten();
            _onOpenedCarten = null;
        }
    }

    public Dictionary<string, object> GetRandomAvatar()
    {
        // Integer Random.Range excludes the maximum, so four entries give an index of 0 to 3; an
        // empty list makes the indexer below throw.
        int randIndex = Random.Range(0, KwMasterData.LstAvatarRandom.Count);
        string avatarJson = KwMasterData.LstAvatarRandom[randIndex].AvatarJson;
        // The as cast gives null when the JSON is not an object.
        Dictionary<string, object> dict = Json.Deserialize(avatarJson) as Dictionary<string, object>;
        return dict;
    }

    /// <summary>
    /// Waits scaled game time, then runs onFinish if one was given.
    /// </summary>
    public IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);
        if (onFinish != null)
            onFinish();
    }

    IEnumerator LoadImageFromStreamingAssets(Image img, string imageName)
    {
        string url = string.Empty;
        // The URL points into the assets folder of the package at Application.dataPath, and the
        // sprite pivot is centred.
        url = "jar:file://" + Application.dataPath + "!/assets/" + imageName + ".jpg";
        WWW data = new WWW(url);
        yield return data;
        img.sprite = Sprite.Create(data.texture, new Rect(0, 0, data.texture.width, data.texture.height), new Vector2(0.5f, 0.5f));
    }
}
