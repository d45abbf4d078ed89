/*
 * Base for HUD panels that slide in and out sideways from the local position they held at Awake.
 * It has two animation paths. The iTween pair runs on unscaled time and deactivates the object
 * when the hide finishes. The HOTween pair only reports completion through an optional callback
 * and leaves activation to the caller. IsHiding changes when an animation starts, not when it
 * ends.
 */
using pellaNo.UI;
using pellaNo;
using pellaNo.Manager;
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public abstract class HudControllerBase : gtUIObject
{
	[HideInInspector]
	public bool IsHiding = false;
	/// <summary>
	/// Captured once in Awake; every show tween returns here and every hide offset is measured from
	/// it.
	/// </summary>
	protected Vector3 defaultLocalPosition;
	[SerializeField]
	protected bool isRightSide = true;
	
	protected virtual void Awake()
	{
		this.defaultLocalPosition = this.transform.localPosition;
	}
	
	public virtual void Initialize()
	{
	}
	
	public virtual void StartShowAnimation(float time = 0.5f)
	{
		this.IsHiding = false;
		if(this.gameObject != null)
		{
			this.gameObject.SetActive(true);
			iTween.MoveTo(this.gameObject, iTween.Hash(
			  "name", "startshow", 
			  "islocal", true, 
			  "ignoretimescale", true,
			  "time", time, 
			  "position", this.defaultLocalPosition
			));
		}
	}
	
	public virtual void StartHideAnimation(float time = 0.5f)
	{
		this.IsHiding = true;
		// Pushes the panel 2000 units off toward its own side; if the object is already inactive,
		// only the flag changes.
		Vector3 tPos = this.defaultLocalPosition + (isRightSide ? Vector3.right : Vector3.left) * 2000f;
		
		if(this.gameObject.activeSelf)
		{
			iTween.MoveTo(this.gameObject, iTween.Hash(
									     "name", "starthide", 
									     "islocal", true, 
									     "ignoretimescale", true,
									     "time", time, 
									     "position", tPos, 
									     "oncomplete", "OnCompleteHide", 
									     "oncompletetarget", this.gameObject
									    ));
		}
	}
	
	public virtual void OnCompleteHide()
    {
		iTween.Stop(this.gameObject);
		this.gameObject.SetActive(false);
    }
	
	public virtual void HudHideAnimation(float time = 0.5f, Action onFinish = null)
	{
		IsHiding = true;
		Vector3 tPos = defaultLocalPosition + (isRightSide ? Vector3.right : Vector3.left) * 2000f;
		
		HOTween.To(this.gameObject.transform, time, new TweenParms()
			.Prop("localPosition", tPos)
			.Ease(EaseType.EaseOutSine)
			.OnComplete(() => {
				if(onFinish != null)
				{
					onFinish();
				}
			}));
	}
	
	public virtual void HudShowAnimation(float time = 0.5f, Action onFinish = null)
	{
		IsHiding = false;
		Vector3 tPos = this.defaultLocalPosition;
		HOTween.To(this.gameObject.transform, time, new TweenParms()
			.Prop("localPosition", tPos)
			.Ease(EaseType.EaseInSine)
			.OnComplete(() => {
				if(onFinish != null)
				{
					onFinish();
				}
			}));
	}
}
