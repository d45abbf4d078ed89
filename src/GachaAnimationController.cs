/*
 * Drives the gacha reveal effect. Update copies center and keyAlpha into the shared materials
 * every frame and marks the UI images dirty so they redraw with the new material values.
 * Initialize resets all three particle systems and turns on the one that matches the rarity. The
 * animation-end methods forward to the GachaController on the parent. Awake loads the background
 * texture and keeps it so OnDestroy can free it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//演出スクリプト
public class GachaAnimationController : MonoBehaviour {
	public Image bg;						//背景
	public Image panel_black;				//黒の板
	public Image panel_white;				//白の板
	public Image item;						//アイテム
	public float center = 0f;				//境界線
	public float keyAlpha = 1f;				//鍵の透明度
	public AnimationClip clip;				//アニメーションクリップ
	public Material gachaRender;			//白黒描画用マテリアル
	public Material[] keyRenderer;			//鍵描画用マテリアル
	public ParticleSystem particle_normal;	//通常パーティクル
	public ParticleSystem particle_rare;	//レアパーティクル
	public ParticleSystem particle_premium;	//プレミアムパーティクル

	[HideInInspector]
	public string rarity;

	private Texture2D textureCache;
	[SerializeField]
	private GameObject premiumParent;
	private Image[] premiamList;
	
	public void Awake(){
		// The premium images are collected once here and then marked dirty every frame in Update.
		premiamList = premiumParent.GetComponentsInChildren<Image> ();
		// The texture is kept so OnDestroy can destroy it; no failure callback is given, so the
		// background stays unchanged if loading fails.
		pellaNo.Manager.gtFileManager.LoadExternalTexture ("BG", "gacha_bg",(Texture2D obj)=>{
			bg.sprite = AppUtility.CreateSpriteByTexture2D(obj);
			textureCache = obj;
		}, null, ".jpg");
	}

	void OnDestroy(){
		if (textureCache != null) {
			Destroy(textureCache);
		}
	}

	public void Initialize(string _rarity ,bool isPackage = false)
	{
		rarity = _rarity;
		particle_normal.gameObject.SetActive (false);		//起動時にはOFFにしておく
		particle_normal.Clear ();
		particle_rare.gameObject.SetActive (false);			//起動時にはOFFにしておく
		particle_rare.Clear ();
		particle_premium.gameObject.SetActive (false);		//起動時にはOFFにしておく
		particle_premium.Clear ();

		// For packages all particles stay off; otherwise only the matching rarity is shown, and an
		// unknown rarity shows none.
		if (!isPackage) {
			switch (_rarity) {
			case "normal":
				particle_normal.gameObject.SetActive (true);
				break;
			case "rare":
				particle_rare.gameObject.SetActive (true);
				break;
			case "premium":
				particle_premium.gameObject.SetActive (true);
				break;
			}
		}
	}

	void Update () {
		//内容が更新されたときに判定更新する
		if(panel_black != null){
			// SetAllDirty forces each Graphic to rebuild, so changes to its material show up on
			// screen.
			panel_black.SetAllDirty();
		}
		if(panel_white != null){
			panel_white.SetAllDirty();
		}
		if(item != null){
			item.SetAllDirty();
		}

		// These are material assets, so the values apply to every graphic that uses them.
		gachaRender.SetFloat("_Center",center);	//中央値変更
		foreach (var key in keyRenderer) {
			key.SetFloat("_Alpha",keyAlpha);
		}

		foreach (var img in premiamList) {
			img.SetAllDirty();
		}

	}

	//スキップされた場合にアニメーションを飛ばす
	public void SkipAnimation(){
		// Reads the flag from the parent GachaController on each call and jumps the matching clip
		// to 10.25 seconds.
		if (transform.parent.GetComponent<GachaController> ().isPremiumPackageGacha) {
			GetComponent<Animation> () ["gacha_Premium"].time = 10.25f;
		} else {
			GetComponent<Animation>()["gacha_anime"].time = 10.25f;	//コピーが作成されないため
		}
	}

	public void EndAnimation(){
		transform.parent.GetComponent<GachaController> ().OnAnimationEnd ();
	}

	//アニメーション終了時に呼ばれる
	public void OnEnd(){
		transform.parent.GetComponent<GachaController>().OnEnd();
	}

	public void StartAnimation(){
	}

	public void OnSkipButtonClick(){
	}
	#region 効果音
	public void PlayGachaKeySound(){
		KwAudioManager.GetInstance().PlayAudioByName("gacha_key");
	}

	public void PlayGachaOpenSound(){
		KwAudioManager.GetInstance().PlayAudioByName("gacha_open");
	}

	public void PlayGachaGetSound(){
		// "normal" plays gacha_get; "rare" and every other rarity, including "premium", play
		// gacha_get_rera.
		if (rarity.Equals("normal")) {
			KwAudioManager.GetInstance().PlayAudioByName("gacha_get");
		}else if (rarity.Equals("rare")) {
			KwAudioManager.GetInstance().PlayAudioByName("gacha_get_rera");
		}else {
			KwAudioManager.GetInstance().PlayAudioByName("gacha_get_rera");
		}
	}

	#endregion
}
