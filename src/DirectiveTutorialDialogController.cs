/*
 * Shows a one-time tutorial dialog. Initailzie checks a per-type PlayerPrefs flag, marks it seen,
 * takes the title and image path from a per-type table, downloads the image from the image server
 * and then scales the dialog up to full size. InitializeWithURL skips the flag and uses a path and
 * title from the caller. Start and the close button both scale the dialog to zero, and
 * OnCompleteHide then destroys the loaded texture and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;

public class DirectiveTutorialDialogController : MonoBehaviour {

	public Text title;
	public RawImage image;

	/// <summary>
	/// Only Photobooth and Follow have entries, so the type passed to Initailzie must be one of
	/// them; any other, including None, makes the lookups throw.
	/// </summary>
	private Dictionary<DirectiveTutorialType,Dictionary<string,string>> directiveTutorialDictionary = new Dictionary<DirectiveTutorialType,Dictionary<string,string>>{
		{ DirectiveTutorialType.Photobooth,new Dictionary<string,string>{
				{ "url" , "/s/directivetutorial/photobooth.jpg"},
				{ "title" , "フォトスタジオの使い方"}
			}
		},
		{ DirectiveTutorialType.Follow,new Dictionary<string,string>{
				{ "url" , "/s/directivetutorial/follow.jpg"},
				{ "title" , "フォロー"}
			}
		}
	};

	/// <summary>
	/// Matches exact lowercase names only, so "Follow" or any unknown name yields None.
	/// </summary>
	public static DirectiveTutorialType  GetDirectiveTutorialTypeByName(string name){
		switch (name) {
		
			case "follow":
				return DirectiveTutorialType.Follow;
			case "photobooth":
				return DirectiveTutorialType.Photobooth;
			default:
				return DirectiveTutorialType.None;
		}
	}
	
	// Use this for initialization
	void Start () {
		// Scales to zero over 0.01 seconds, so the dialog starts hidden and deactivated once
		// OnCompleteHide runs.
		StartHideAnimation (0.01f);
	}

	public IEnumerator Initailzie(DirectiveTutorialType type){
		// The key is "DT" plus the enum name, for example "DTFollow"; a nonzero value means it was
		// already shown, and the coroutine ends without showing anything.
		if (PlayerPrefs.GetInt ("DT" + type.ToString (), 0) != 0) {
			yield break;
		}
		// The flag is saved before the download, so the tutorial counts as seen even if the image
		// never arrives.
		PlayerPrefs.SetInt ("DT" + type.ToString(),1);
		PlayerPrefs.Save ();
		title.text = directiveTutorialDictionary [type] ["title"];

		WWW www = new WWW (KwServerRequest.ImageServerUrl + directiveTutorialDictionary [type] ["url"]);
		yield return www;
		image.texture = www.textureNonReadable;
		www.Dispose ();
		StartShowAnimation (0.3f);
					
	}
	
	public IEnumerator InitializeWithURL(string url,string title = ""){
		if (string.IsNullOrEmpty (title)) {
			// A null or empty title falls back to the default heading.
			this.title.text = "物語の進め方";
		} else {
			this.title.text = title;
		}
		
		WWW www = new WWW (KwServerRequest.ImageServerUrl + url);
		yield return www;
		image.texture = www.textureNonReadable;
		www.Dispose ();
		StartShowAnimation (0.3f);
		
	}

	public void OnClickCloseButton(){
		StartHideAnimation (0.3f);
	}

	private void StartShowAnimation(float duration = 0.3f){
		this.gameObject.SetActive (true);
		iTween.ScaleTo (gameObject, iTween.Hash("time",duration,"scale", Vector3.one,"islocal",true));
	}

	private void StartHideAnimation(float duration = 0.3f){
		// iTween calls OnCompleteHide by name on this object once the scale reaches zero.
		iTween.ScaleTo (gameObject, iTween.Hash("time",duration,"scale", Vector3.zero,"islocal",true,"oncomplete","OnCompleteHide"));
	}

	private void OnCompleteHide(){
		// Each opening creates a new texture from the download, so it is destroyed here on every
		// hide.
		if (image.texture != null) {
			Destroy (image.texture);
		}
		this.gameObject.SetActive (false);
	}


}
