/*
 * Captures a 130×130 JPEG thumbnail of the screen area under photoRectTransform. ToTakePictute
 * switches to a shooting layout: it turns off the canvas scaler, records the capture size, sets
 * the avatar scale to one and hides UI. It also sets a flag so that the next LateUpdate renders
 * the chosen camera and crops the area around the rect. That pass then scales the crop, encodes
 * it, optionally shows a preview, restores the layout and passes the bytes to the callback.
 * SetAvatarTransform must be called before any capture, because the layout switch uses and later
 * restores that transform's scale.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PlayerThumbnailCapture : MonoBehaviour 
{
	/// <summary>
	/// 撮影終了してからの処理を呼ぶためのコールバック用のデリゲート
	/// </summary>
	/// <param name="playerThumbnailData">撮影したカメラの画像のバイト配列</param>
	public delegate void PlayerThumbnailCaptureOver(byte[] playerThumbnailData);

	/// <summary>
	/// 撮影直前の表示を設定する時に呼ぶ用のデリゲート
	/// </summary>
	/// <param name="isPreSet">撮影前だったらtrue, 撮影が終わったらfalse</param>
	public delegate void PlayerThumbnailCaptureSetView(bool isPreSet);

	/// <summary>
	/// 撮影処理終了後に呼ぶ用のコールバック
	/// </summary>
	private PlayerThumbnailCaptureOver captureOverCallback = null;


	/// <summary>
	/// 撮影直前の表示を設定する時に呼ぶ用のデリゲート
	/// </summary>
	private PlayerThumbnailCaptureSetView captureSetView = null;

	/// <summary>
	/// 撮影の状態を表すフラグ
	/// </summary>
	private bool takeHiResShot = false;

	/// <summary>
	/// 撮影範囲用のRectTransform
	/// </summary>
	[SerializeField]
	private RectTransform photoRectTransform = null;

	/// <summary>
	/// 撮影範囲のサイズを反映させるCanvasScaler
	/// </summary>
	public CanvasScaler canvasScaler = null;

	/// <summary>
	/// 撮影時に表示を切り替える場合に対象となるUIをまとめたもの
	/// </summary>
	public GameObject hideObj = null;

	/// <summary>
	/// 撮影確認用に表示するImage
	/// </summary>
	public Image playerImage = null;

	/// <summary>
	/// アバターの基礎的なTransform
	/// </summary>
	private Transform avatarTransform;

	/// <summary>
	/// アバターのScale
	/// </summary>
	private Vector3 avatarLocalScale;

	/// <summary>
	/// 照準位置
	/// </summary>
	private Vector2 defaultShootPos;

	/// <summary>
	/// 撮影するサイズ
	/// </summary>
	private Vector2 captureSize;

	/// <summary>
	/// 撮影結果のバイト配列
	/// </summary>
	private byte[] bytes;

	[SerializeField]
	private Camera renderedCamera = null;

	public RenderTexture renderTexture {
		get;
		private set;
	}
	/// <summary>
	/// Suppresses the completion callback for one capture and is then cleared, so a test shot only
	/// updates the preview and the stored bytes.
	/// </summary>
	private bool isTestTakePicture = false;

	public void ToTestTakePictute(){
		isTestTakePicture = true;
		ToTakePictute("123");
	}

	public void ToTakePictute(string _uid)
	{
		// The shooting layout is applied at once, while the capture itself waits for the next
		// LateUpdate that sees the flag.
		takeHiResShot = true;
		if (takeHiResShot) {
			SetShootView(true);
		}
	}

	/// <summary>
	/// 撮影を行う
	/// </summary>
	void LateUpdate()
	{
		if(takeHiResShot)
		{
			gtLogger.Log(string.Format("Took screenshot start"));

			// A screen-sized target keeps ReadPixels coordinates in the same screen space as the
			// rect position computed below.
			RenderTexture renderTarget = new UnityEngine.RenderTexture(Screen.width, Screen.height, 24);
			renderedCamera.targetTexture = renderTarget;
			var screenShot = new Texture2D(Convert.ToInt32(captureSize.x), Convert.ToInt32(captureSize.y), TextureFormat.RGB24, true);
			renderedCamera.Render();
			// ReadPixels reads from RenderTexture.active, so this must be set before reading.
			RenderTexture.active = renderTarget;

			Vector2 cameraFrameCenter = RectTransformUtility.WorldToScreenPoint(Camera.main, photoRectTransform.position);
			// The rect's screen center minus half the capture size gives the bottom-left corner.
			// For example, center (540, 960) with size (400, 400) starts at (340, 760).
			Vector2 photoStartPos = cameraFrameCenter - captureSize / 2;

			screenShot.ReadPixels(new Rect(photoStartPos.x, photoStartPos.y, captureSize.x, captureSize.y), 0, 0);
			screenShot.Apply();

			// The crop is resampled to a fixed 130×130, whatever captureSize was.
			var croppedScreen = ScaleTexture (screenShot, Convert.ToInt32 (130), Convert.ToInt32 (130));

			// The camera and the active texture are detached before renderTarget is destroyed.
			renderedCamera.targetTexture = null;
			RenderTexture.active = null;

			Destroy(renderTarget);

			// These bytes are kept until the next capture and returned by GetPlayerThumbnailData,
			// which returns null before any capture.
			bytes = croppedScreen.EncodeToJPG();

			if(playerImage != null)
			{
				gtLogger.Log(string.Format("Took screenshot Texture2D"));
				Texture2D previewTexture = new Texture2D(130,130, TextureFormat.RGB24, false);
				previewTexture.LoadImage(bytes);
				previewTexture.Apply (false, false);
				gtLogger.Log(string.Format("Took screenshot Sprite.Create"));
				playerImage.sprite = Sprite.Create(previewTexture, new Rect(0, 0,130,130), new Vector2(0.5f, 0.5f));
			}

			// Clearing the flag here limits each request to a single capture.
			takeHiResShot = false;

			SetShootView(false);

			gtLogger.Log(string.Format("Took screenshot captureOverCallback"));
			if (captureOverCallback != null) {
				if (!isTestTakePicture) {
					gtLogger.Log (string.Format ("Took screenshot captureOverCallback is called"));
					captureOverCallback.Invoke (bytes);
				} else {
					isTestTakePicture = false;
				}
			} else {
				gtLogger.Log(string.Format("Took screenshot captureOverCallback is null"));
			}
			// Both textures are released here, while the encoded bytes remain.
			Destroy(screenShot);
			Destroy (croppedScreen);
		}
	}
		
	private Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) {
		var result = new Texture2D(targetWidth,targetHeight,source.format,true);
		var rpixels = result.GetPixels(0);
		// This reduces to 1/targetWidth. With a width of 130, pixel index 131 is column 1, row 1,
		// sampled at u = v = 1/130.
		var incX = (1.0f / source.width) * (source.width / (float)targetWidth);
		var incY = (1.0f / source.height) * (source.height / (float)targetHeight);
		for(int px=0; px<rpixels.Length; px++) {
			// Pixels are row-major: the column is px % targetWidth and the row is px /
			// targetWidth.
			rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),
				incY*Mathf.Floor(px/targetWidth));
		}
		result.SetPixels(rpixels,0);
		result.Apply();
		return result;
	}

	/// <summary>
	/// 撮影データを取得
	/// </summary>
	/// <returns>The player thumbnail.</returns>
	public byte[] GetPlayerThumbnailData()
	{
		return bytes;
	}

	/// <summary>
	/// 撮影終了後の処理を呼ぶ用のコールバックをセット
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCaptureOverCallback(PlayerThumbnailCaptureOver callback)
	{
		captureOverCallback = callback;
	}

	/// <summary>
	/// 撮影直前の表示を設定する時に呼ぶ為のコールバックをセット
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCaptureSetViewCallback(PlayerThumbnailCaptureSetView callback)
	{
		captureSetView = callback;
	}

	/// <summary>
	/// 撮影直前の表示を設定する時に呼ぶ
	/// </summary>
	/// <param name="isPreSet">If set to <c>true</c> is pre set.</param>
	private void CallCaptureSetView(bool isPreSet)
	{
		if(captureSetView != null)
		{
			captureSetView(isPreSet);
		}
	}

	/// <summary>
	/// アバターの基礎的なTransformをセット
	/// スケールを変更しているのでその対応
	/// </summary>
	/// <param name="trans">Trans.</param>
	public void SetAvatarTransform(Transform trans)
	{
		avatarTransform = trans;
		// The scale is copied so SetShootView(false) can restore it after the avatar was set to
		// scale one.
		avatarLocalScale = new Vector3(avatarTransform.localScale.x, avatarTransform.localScale.y, avatarTransform.localScale.z);
	}

	/// <summary>
	/// 撮影のレイアウトに設定する
	/// </summary>
	/// <param name="isSetShot">If set to <c>true</c> is set shot.</param>
	void SetShootView(bool isSetShot)
	{
		// もし撮影のレイアウトになるなら
		// キャンバスの調整機能をOFFにして、撮影範囲と同じサイズにする
		// あたり判定をなくしたのでスケールを１にしておく
		if(isSetShot)
		{
			canvasScaler.enabled = false;
			// With the scaler off, sizeDelta serves directly as the capture size in pixels.
			captureSize = photoRectTransform.sizeDelta;

			avatarTransform.localScale = Vector3.one;

			// hideObjがあるのであれば非表示
			if(hideObj != null)
			{
				hideObj.SetActive(false);
			}
		}
		else
		{
			// キャンバスの調整機能をONにして、あたり判定も元通りに
			canvasScaler.enabled = true;

			avatarTransform.localScale = avatarLocalScale;

			// hideObjがあるのであれば非表示を解除
			if(hideObj != null)
			{
				hideObj.SetActive(true);
			}
		}

		// The external view callback runs after the layout change and receives the same flag.
		CallCaptureSetView(isSetShot);
	}
}

/// <summary>
/// プレイヤーサムネイル用のデータ
/// </summary>
public class PlayerThumbnailData
{
	public string uid = string.Empty;
	public uint thumbLast;
	public Sprite sprite;
}
