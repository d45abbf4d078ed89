/*
 * Gives press feedback by tweening a target's local scale with HOTween: pointer down eases it
 * toward pressed, and pointer up eases it back toward normal. A 0.3-second latch set on pointer
 * down ignores further presses until a coroutine clears it. Start picks the target and snaps it to
 * normal, and OnPress calls Start itself if it has not run yet.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class ButtonScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Transform			tweenTarget;

	public Vector3				normal = new Vector3(1f, 1f, 1f);
	public Vector3				pressed = new Vector3(0.95f, 0.95f, 0.95f);

	public float				duration = 0.2f;

	bool 						mStarted = false;
	bool 						waitClick = false;

	void Start ()
	{
		// With no target assigned, the button scales its own transform.
		if (tweenTarget == null) tweenTarget = transform;
		tweenTarget.localScale = normal;
		if (!mStarted)
		{
			mStarted = true;
			if (tweenTarget == null) tweenTarget = transform;
		}
	}

	/// <summary>
	/// Clears the latch so that a press is accepted again after re-enabling.
	/// </summary>
	void OnEnable() { waitClick = false; }

	void OnDisable ()
	{
		if (mStarted && tweenTarget != null)
		{
			HOTween tw = tweenTarget.GetComponent<HOTween>();

			if (tw != null)
			{
				Destroy(tw);
				tweenTarget.localScale = Vector3.one;
			}
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if(waitClick)
		{
			return;
		}

		waitClick = true;

		StartCoroutine(WaitForSomeSeconds(0.3f, delegate {
			waitClick = false;
		}));

		OnPress(true);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		// Release is not latched, so it still scales back during the 0.3-second window.
		OnPress(false);
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (!mStarted) Start();
			BeginScale(tweenTarget.gameObject, duration, isPressed ? pressed : normal, EaseType.EaseOutBack);
		}
	}

	void BeginScale(GameObject obj, float time, Vector3 scaleTo, EaseType ease)
	{
		HOTween.To(obj.transform, time, new TweenParms().Prop("localScale", scaleTo).Ease(ease));
	}

	public void ReturnNormal()
	{
		OnPress(false);
	}

	public void BecomeSelected()
	{
		OnPress(true);
	}

	IEnumerator WaitForSomeSeconds(float time, Action onFinish = null)
	{
		yield return new WaitForSeconds(time);
		if (onFinish != null)
		{
			onFinish();
		}
	}
}
