/*
 * Base for popups that scale in and out with iTween: Awake records the prefab's local scale, show
 * tweens back to it, and hide tweens to zero and then calls DidHideAnimation.
 */
using UnityEngine;
using pellaNo.UI;

public abstract class PopupDialogBase : gtUIObject {

	protected Vector3
		defaultLocalScale;
	
	//----------------------------------------
	
	protected PopupDialogBase() : base() {}
	
	//----------------------------------------

	protected virtual void Awake() {
		defaultLocalScale = transform.localScale;
	}
	
	public virtual void StartShowAnimation(float time = 0.3f) {
		// ignoretimescale keeps the tween running while Time.timeScale is zero.
		iTween.ScaleTo(gameObject, iTween.Hash (
			"islocal", true, 
			"ignoretimescale", true, 
			"time", time,
			"scale", defaultLocalScale));
		
	}
	
	public virtual void StartHideAnimation(float time = 0.3f) {
		iTween.ScaleTo(gameObject, iTween.Hash (
			"islocal", true, 
			"ignoretimescale", true, 
			"time", time,
			"scale", Vector3.zero,
			"oncompletetarget", gameObject, 
			"oncomplete", "DidHideAnimation"));
	}
	
	protected virtual void DidHideAnimation() {

	}

}
