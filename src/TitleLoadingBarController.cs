/*
 * Title-screen loading view. Awake shows a background and sets the progress bar's range to 0–1,
 * and InitializeProgress updates the bar and text. The background is a random downloaded image
 * when the cache folder exists; otherwise it is a bundled image read from the package.
 */
using pellaNo;
using pellaNo.Manager;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TitleLoadingBarController : MonoBehaviour
{
	public RawImage imgRandomBkgr;
	public Text text;
	[SerializeField]
	private SlideBarController _downloadingProgess;
	public GameObject PopupParent;
	private Texture2D textureCache;
	
	private void Awake()
	{
		this.LoadBG();
		this._downloadingProgess.SetMaxValue(1f);
	}
	
	private void LoadBG()
	{
		if(!Directory.Exists(Application.temporaryCachePath + "/Assets/BG"))
		{
			string imageName = "top_screen1";
			StartCoroutine(LoadImageFromStreamingAssets(this.imgRandomBkgr, imageName));
		}
		else
		{
			// Random.Range with ints excludes the upper bound, so top_screen1 to top_screen7 are
			// picked; a failed load falls back to the bundled first image.
			gtFileManager.LoadExternalTexture("BG", "top_screen" + UnityEngine.Random.Range(1, 8), delegate(Texture2D obj)
			{
				this.textureCache = obj;
				this.imgRandomBkgr.texture = obj;
			}, delegate
			{
				string imageName2 = "top_screen1";
				StartCoroutine(LoadImageFromStreamingAssets(imgRandomBkgr, imageName2));
			}, ".jpg");
		}
	}
	
	private void OnDestroy()
	{
		// Only the downloaded texture is kept and destroyed here; the bundled one is not tracked.
		if(this.textureCache != null)
		{
			UnityEngine.Object.Destroy(this.textureCache);
		}
	}
	
	public void InitializeProgress(float progress)
	{
		this._downloadingProgess.SetValue(progress, 1f);
		if(progress >= 1f)
		{
			this.text.text = "Loading completed";
		}
		else
		{
			// For example, 0.456 shows Loading...45%, since the cast drops the fraction.
			this.text.text = "Loading..." + (int)(progress * 100) + "%";
		}
	}

	private IEnumerator LoadImageFromStreamingAssets(RawImage img, string imageName)
	{
		string url = string.Empty;
		// A jar:file path into the assets folder of the Android package.
		url = "jar:file://" + Application.dataPath + "!/assets/" + imageName + ".jpg";

		var data = new WWW(url);
		yield return data;
		img.texture = data.textureNonReadable;
		
		data.Dispose();
		
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	public GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 pos)
	{
		GameObject obj = Instantiate(prefab);
		obj.transform.SetParent(parent.transform);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		return obj;
	}
	
}
