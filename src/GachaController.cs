/*
 * Runs one gacha result sequence. Initailzie, for a single item, or InitailziePackage stores the
 * end callback, content and tutorial flag, records the current BGM and switches to the gacha BGM.
 * It then starts the effect, disables every other camera, hides the MyRoom HUD and creates the top
 * overlay once with this class's handlers. A screen tap skips the animation once. When the
 * animation ends, OnEnd shows the Next button, or in the tutorial closes at once. Back,
 * customization and continue each destroy the overlay and call RemoveAnimeObj, which undoes all of
 * this and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System;
using System.Collections.Generic;

public class GachaController : MonoBehaviour {
	[SerializeField]private GachaAnimationController animationController;	//キーや演出を動かすスクリプト
    private GachaState state = GachaState.START;

    private Action _onEnd;

	[SerializeField]
	private GameObject normalText;			//テキスト表示
	[SerializeField]
	private GameObject rareText;
	[SerializeField]
	private GameObject premiumText;
	[SerializeField]
	private Text itemText;					//アイテム名
	[SerializeField]
	private Image image;					//アイテム画像
	[SerializeField]
	private Camera cam;	
	public bool isPremiumPackageGacha = false;	//タッチイベント抑制
	private string _rarity;
	private List<Camera> cameras;
	private Texture2D cachedTexture;
	private GachaAnimeTopLayoutController gachaAnimeTopCtrl;
	[SerializeField]private GameObject gachaAnimeTopPrefab;
	private bool _isTutorial = false;
	private GachaContentsController _currentGachaContentItem;

	void Awake(){
		// The next two lines turn off both effects on every device, so they end up disabled
		// whatever this check returns.
		if (AppUtility.IsLowSpecDevice()) {
			cam.GetComponent<Bloom>().enabled = false;
			cam.GetComponent<VignetteAndChromaticAberration>().enabled = false;
		}
		cam.GetComponent<Bloom>().enabled = false;
		cam.GetComponent<VignetteAndChromaticAberration>().enabled = false;
	}


	/// <summary>
	/// The current BGM is captured unless previousBgm already holds the gacha track.
	/// </summary>
	private string previousBgm = string.Empty;
    public void Initailzie(string rarity, string category, int itemid, GachaContentsController currentGachaContentItem, Action onEnd,bool isTutorial)
	{
        _onEnd = onEnd;
        _currentGachaContentItem = currentGachaContentItem;
		_isTutorial = isTutorial;
		_rarity = rarity;
		//テキスト表示
		if(rarity.Equals("normal")){
			// Any rarity other than "normal" or "rare" shows the premium text.
			normalText.SetActive(true);
		}else if(rarity.Equals("rare")){
			rareText.SetActive(true);
		}else{
			premiumText.SetActive(true);
		}

		if (!previousBgm.Equals ("bgm_A008")) {
			previousBgm = KwAudioManager.GetInstance ().CurrentBGM;
		}
		//ガチャBGMスタート
		KwAudioManager.GetInstance().PlayAudioByName("bgm_A008");
		
		//エフェクト初期化
		animationController.Initialize(rarity);
		
		
		//アイテム画像を取得しておく
		string itemCategory = "Avatar";
		// Only "avatar" and "interior" are mapped; any other category keeps the "Avatar" default.
		switch (category) {
		case "avatar":
			itemCategory = "Avatar";
			break;
		case "interior":
			itemCategory = "Interior";
			break;
		}
		// The loaded texture is kept in cachedTexture so RemoveAnimeObj can destroy it.
		pellaNo.Manager.gtFileManager.LoadExternalTexture(itemCategory,itemid.ToString(),(Texture2D obj)=>{
				cachedTexture = obj;
                image.sprite = AppUtility.CreateSpriteByTexture2D(obj);
        }, null, ".png");

        // The lowercase category and the item id are passed to the master data lookup, not the
        // mapped folder name.
        itemText.text = KwMasterData.GetItemDataById(category, itemid).Name;
		
		//カメラ以外のすべてのカメラのコンポーネントを無効化する
		cameras = new List<Camera>(FindObjectsOfType<Camera>());
		// Removes the gacha's own camera so only it keeps rendering; the rest are kept in the list
		// to turn back on later.
		cameras.Remove(gameObject.GetComponentInChildren<Camera>());
		foreach(Camera camera in cameras)
		{
			camera.enabled = false;
		}
		
		//マイルームのオブジェクトがあったら非表示にする。
		if(GameObject.FindWithTag("MyRoom")) {
			MyRoomHudController.GetInstance ().gameObject.SetActive (false);
		}


        if (gachaAnimeTopCtrl == null)
        {
            GameObject gachaAnimeTopObj = Instantiate(gachaAnimeTopPrefab);
            gachaAnimeTopCtrl = gachaAnimeTopObj.GetComponent<GachaAnimeTopLayoutController>();

        }
        // The overlay's skip button is wired to OnClick, the same handler as a full-screen tap.
        gachaAnimeTopCtrl.ShowTopViewWithData(_rarity, image.sprite, itemText.text, OnClick, OnClickBack, OnClickGotoCustomization, OnClickContinue);
	}

	public void InitailziePackage(string rarity,Sprite mainSprites ,Sprite[] sprites, GachaContentsController currentGachaContentItem, Action onEnd,bool isTutorial){
		_onEnd = onEnd;
        _currentGachaContentItem = currentGachaContentItem;
		_isTutorial = isTutorial;
		_rarity = rarity;
		if (!previousBgm.Equals ("bgm_A008")) {
			previousBgm = KwAudioManager.GetInstance ().CurrentBGM;
		}
		//ガチャBGMスタート
		KwAudioManager.GetInstance().PlayAudioByName("bgm_A008");
		
		//エフェクト初期化
		animationController.Initialize(rarity,true);
		
		// itemText is not set on this path, so the overlay receives whatever text the label
		// already holds.
		image.sprite = mainSprites;
		//カメラ以外のすべてのカメラのコンポーネントを無効化する
		cameras = new List<Camera>(FindObjectsOfType<Camera>());
		cameras.Remove(gameObject.GetComponentInChildren<Camera>());
		foreach(Camera camera in cameras)
		{
			camera.enabled = false;
		}
		
		//マイルームのオブジェクトがあったら非表示にする。
		if(GameObject.FindWithTag("MyRoom")) {
			MyRoomHudController.GetInstance ().gameObject.SetActive (false);
		}
		
		if (gachaAnimeTopCtrl == null)
		{
			GameObject gachaAnimeTopObj = Instantiate(gachaAnimeTopPrefab);
			gachaAnimeTopCtrl = gachaAnimeTopObj.GetComponent<GachaAnimeTopLayoutController>();
			
		}
		gachaAnimeTopCtrl.ShowTopViewWithData(_rarity, image.sprite, itemText.text, OnClick, OnClickBack, OnClickGotoCustomization, OnClickContinue,true,sprites);
	}

    
    //お戻るボタン
    void OnClickBack()
    {
        Destroy(gachaAnimeTopCtrl.gameObject);
        gachaAnimeTopCtrl = null;
        RemoveAnimeObj(true);
    }

    void OnClickGotoCustomization()
    {
        Destroy(gachaAnimeTopCtrl.gameObject);
        gachaAnimeTopCtrl = null;
        HudController.GetInstance().OnClickCustomizationButton();
        RemoveAnimeObj(true);
    }

    void OnClickContinue()
    {
        Destroy(gachaAnimeTopCtrl.gameObject);
        gachaAnimeTopCtrl = null;
        RemoveAnimeObj(false);
        
        // Compares the player's diamonds with this content's price; with enough, the gacha HUD
        // flow starts another draw.
        if (KwGameManager.GetInstance().PlayerInfo.Diamond >= _currentGachaContentItem.paramGachaData.Diamond)
        {
            HudController.GetInstance().gachaHudController.OnClickGachaButton(_currentGachaContentItem);
        }
        else
        {
            string message = "購入にはダイヤが必要です。\nダイヤを購入しますか？";
            // Only the "yes" choice has a handler, and it opens the diamond purchase screen.
            HudController.GetInstance().ShowDiamondLackModalDialog(KwGameManager.GetInstance().PlayerInfo.Diamond, message, OnClickBuyDaimond, null, null, "はい", "いいえ");
        }
    }

    void OnClickBuyDaimond(object data)
    {
        HudController.GetInstance().OnClickAddDiamondButton(true);
    }

    //画面全体を押したら呼ばれる
	public void OnClick(){
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		if(_isTutorial){			//チュートリアルは押されても何もさせない
			return;
		}
		// Only the START state reacts; after one skip, later taps just play the sound.
		if(state == GachaState.START){
			SkipAnimation();		//この下の処理は演出終了後に呼ばれている
			state = GachaState.ENDANIMATION;
		}
	}

	void SkipAnimation(){
		animationController.SkipAnimation();			//残りのアニメーション演出をスキップ
	}

	//アニメーション演出が終了したら呼ばれる
	public void OnAnimationEnd(){
		//テキスト表示
		if(_rarity.Equals("normal")){
			normalText.SetActive(true);
		}else if(_rarity.Equals("rare")){
			rareText.SetActive(true);
		}else{
			premiumText.SetActive(true);
		}

		// The state is also set here, so a tap after the animation has ended does not skip again.
		state = GachaState.ENDANIMATION;
	}

	//次に進むボタンが押されたら呼ばれる。
	public void OnEnd(){
        // In the tutorial the sequence closes at once, as if back were pressed, and no Next button
        // is shown.
        if(_isTutorial)
        {
            OnClickBack();
            return;
        }
        
        gachaAnimeTopCtrl.ShowNextButton();
    }

	//gachaエフェクトを破棄する
	private void RemoveAnimeObj(bool isPlayPreviousBgm){
		//画面を閉じてしまうのでBGMはバックアップしていたものに戻す
		KwAudioManager.GetInstance().PlayAudioByName(previousBgm);
        // The end callback runs before the cameras and HUD are restored.
        if (_onEnd != null)
        {
            _onEnd();
        }
		
		//カメラコンポーネントを有効化する
		foreach(Camera camera in cameras)
		{
			camera.enabled = true;
		}
		
		//マイルームのオブジェクトがあったら再表示する。
		if(GameObject.FindWithTag("MyRoom")) {
			MyRoomHudController.GetInstance ().gameObject.SetActive (true);
		}
		
		if(cachedTexture != null)
		{
			Destroy (cachedTexture);
		}

		//自分自身を削除する
		Destroy (gameObject);
	}

}
