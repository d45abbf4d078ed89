/*
 * Captures the photo area as a JPEG and offers Facebook login and posting. ToTakePictute builds a
 * timestamped path in the camera roll save folder, sets the capture flag and switches to the shoot
 * view. The next LateUpdate renders renderedCamera into a temporary RenderTexture, copies the
 * region into screenShot, shares it with SnsUIManager, writes the JPEG and restores the view.
 * WaitUntilFinishedWriting lets callers wait for that file before using GetFilePath. The Facebook
 * methods authorize, log in or connect through the service locator and post on success; cancel and
 * error only log.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using pellaNo.Objects;
using pellaNo.CommonUI;
using ICSharpCode.SharpZipLib.Zip;


using System.IO;
using System.Collections.Generic;

using System.Security.Cryptography;

using Sollevik;
using Sollevik.Debugging;
using AOT;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using KatLib.Utility;
public class PhotoBGController 
: MonoBehaviour
{
	private bool takeHiResShot = false;
	private string filePath = string.Empty;

	[SerializeField]
	private Image bgImage;
	[SerializeField]
	private Sprite[] bgTextures;
	/// <summary>
	/// A new Texture2D replaces this on each capture, and the same texture is handed to
	/// SnsUIManager.
	/// </summary>
	public Texture2D screenShot{ get; private set; }
	public RenderTexture renderTexture{ get; private set; }
	
	[SerializeField]
	private RectTransform photoRectTransform;
	
	private Vector2 originPos;
	
	/// <summary>
	/// Source rectangle for ReadPixels; width and height are overwritten from the photo rect's size
	/// when the shoot view is set.
	/// </summary>
	public int posX;
	public int posY;
	public int width;
	public int height;
	
	/// <summary>
	/// Offset inside screenShot where the copied pixels start.
	/// </summary>
	public int desX;
	public int desY;
	
	private byte[] bytes;
	
	[SerializeField]
	private GameObject shootButton;
	
	private Vector2 defaultShootPos;
	
	[SerializeField]
	private Camera renderedCamera;
	
	public CameraRollAccessObject cameraRollAccessObject;
	void LateUpdate()
	{
		if (takeHiResShot) {
			// Without write permission the request is dropped and the shoot view is restored.
			if (!cameraRollAccessObject.GetEnableWriteExternalStorage()) {
				takeHiResShot = false;
				photoRectTransform.anchoredPosition = originPos;
				SetShootView(false);
				return;
			}
			
			// Sized from the photo rect, with a 24 bit depth buffer.
			RenderTexture rt = new RenderTexture(width, height, 24);
			renderedCamera.targetTexture = rt;

			screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
			renderedCamera.Render();

			
			// ReadPixels copies from the active RenderTexture, so this must be set after Render
			// and before the read.
			RenderTexture.active = rt;
			
			screenShot.ReadPixels(new Rect(posX, posY, width, height), desX, desY);


			SnsUIManager.Instance.ScreenShot = screenShot;
			
			photoRectTransform.anchoredPosition = originPos;

			// Both references to rt are cleared before it is destroyed.
			renderedCamera.targetTexture = null;
			RenderTexture.active = null; 
			UnityEngine.Object.Destroy( rt );

			byte[] bytes = screenShot.EncodeToJPG();
			System.IO.File.WriteAllBytes(filePath, bytes);
			
			gtLogger.Log(string.Format("Took screenshot to: {0}", filePath));
			
			takeHiResShot = false;
			SetShootView(false);
		}
	}

	public void SetFileNamePath()
	{
		string strName = "SavedPhoto_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";
		cameraRollAccessObject.SetPath();
		filePath = cameraRollAccessObject.GetSavePath() + "/" + strName;
	}
	
	public string GetFilePath()
	{
		return filePath;
	}

	public void DeleteTemporaryPhotoFile()
	{
		File.Delete(filePath);
	}
	
	public IEnumerator WaitUntilFinishedWriting(Action callback)
	{
		if (!cameraRollAccessObject.GetEnableWriteExternalStorage()) {
			
			gtLogger.Log(">>>>> android EnableWriteExternalStorage false");
			// Without permission the file is never written: the wait ends here, and the save
			// that the callback starts reports the failure.
			callback();
			yield break;
		}
		
		// Polls once per frame; if the file never appears, the loop never ends.
		while (!File.Exists(filePath)) {
			gtLogger.Log(">>>>> Temporary Screenshot have not been written yet.");
			yield return null;
		}
		gtLogger.Log(">>>> Temporary Screenshot have been Written.");
		
		callback();
	}
	
	private void SetShootView(bool isSetShot)
	{
		if (isSetShot == true) {
			// The current position is saved so that LateUpdate can put the rect back after the
			// capture.
			originPos = new Vector2(photoRectTransform.anchoredPosition.x, photoRectTransform.anchoredPosition.y);
			photoRectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
			
			RectTransform rt = photoRectTransform;
			
			width = (int)rt.sizeDelta.x;
			height = (int)rt.sizeDelta.y;
			
			shootButton.SetActive(false);
			
			Vector3 defaultScale = this.transform.localScale;
			
			// The local scale becomes the inverse of the object's scale times its parent's scale,
			// e.g. own 1 and parent 0.5 give 2, so the combined scale is 1 during capture; leaving
			// the shoot view resets it to one.
			Transform p = this.transform.parent;
			if (p != null) {
				defaultScale = Vector3.Scale(defaultScale, p.localScale);
				this.gameObject.transform.localScale = new Vector3(1.0f / defaultScale.x,
				                                                   1.0f / defaultScale.y,
				                                                   1.0f / defaultScale.z);
			}
		} else {
			shootButton.SetActive(true);
			this.gameObject.transform.localScale = Vector3.one;
		}
	}

	public void OnClickBGItem(int index)
	{
		// Item indices are 1-based: index 1 selects bgTextures[0].
		bgImage.overrideSprite = bgTextures[index - 1];
	}
	
	public void ToTakePictute()
	{
		SetFileNamePath();
		takeHiResShot = true;
		
		if (takeHiResShot == true) {
			SetShootView(true);
		}
	}

	public void OnClickTest()
	{
	}
	
	
	public void AuthorizeWithAccountBySollevikBridge()
	{
		var service = Service.GetService<IAuthorizationService>();
		var language = "ja";
		// The language is fixed to "ja", and only the success path continues, into
		// FaceBookPostBySollevik.
		service.AuthorizeWithAccount(
			language,
			delegate(Session session) {
				Debug.Log("AuthorizeWithAccountBySollevikBridge Success");
				FaceBookPostBySollevik();
			},
			delegate() {
				Debug.Log("AuthorizeWithAccountBySollevikBridge Cancel");
			},
			delegate(Error error) {
				Debug.Log("AuthorizeWithAccountBySollevikBridge error");
			}
		);
	}
	
	public void LoginByFacebookBySollevikBridge()
	{
		var service = Service.GetService<IAuthorizationService>();
		var language = "ja";
		service.LoginByFacebook(
			language,
			delegate(Session session) {
				Debug.Log("LoginByFacebookBySollevikBridge Success:" + session.ToString());
				FaceBookPostBySollevik();
			},
			delegate() {
				Debug.Log("LoginByFacebookBySollevikBridge Cancel");
			},
			delegate(Error error) {
				Debug.Log("LoginByFacebookBySollevikBridge Failure");
			}
		);
	}
	
	public void ConnectToFacebookBySollevikBridge()
	{
		var service = Service.GetService<ISnsService>();
		
		service.ConnectToFacebook(
			delegate(Model model) {
				Debug.Log("ConnectToFacebookBySollevikBridge Success:");
				FaceBookPostBySollevik();
			},
			delegate(Error error) {
				Debug.Log("ConnectToFacebookBySollevikBridge Failure:");
			}
		);
	}
	
	
	public void FaceBookPostBySollevik()
	{
		var service = Service.GetService<ISnsService>();
		
		var msg  = "MESSAGE123";
		
		// Posts a fixed message string; both outcomes are only logged.
		service.PostToFacebook(
			msg,
			delegate(Model model) {
				Debug.Log("FaceBookPostBySollevik Success:");
			},
			delegate(Error error) {
				Debug.Log("FaceBookPostBySollevik Failure:");
			}
		);
	}
}
