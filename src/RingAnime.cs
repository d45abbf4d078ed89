/*
 * Plays once on Start: the base object grows linearly from 0.4 to 1.2 scale over 0.4 seconds while
 * the hand image fades to transparent in the same time.
 */
using pellaNo;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.UI;

public class RingAnime : MonoBehaviour
{
	[SerializeField]
	private GameObject baseObject;
	[SerializeField]
	private Image handImg;
	
	private void Start()
	{
		this.RunAnime();
	}
	
	private void RunAnime()
	{
		this.baseObject.transform.localScale = Vector3.one * 0.4f;
		Holoville.HOTween.HOTween.To(this.baseObject.transform, 0.4f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Ease(EaseType.Linear).OnComplete(() => {
			
		}));
		
		Color tmpColor = this.handImg.color;
		tmpColor.a = 0f;
		Holoville.HOTween.HOTween.To(this.handImg, 0.4f, new TweenParms().Prop("color", tmpColor).Ease(EaseType.Linear));
	}
}
