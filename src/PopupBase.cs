/*
 * Base popup that animates in and out with HOTween. ShowPopup fades the dim background toward
 * alpha 0.5 and scales baseObject from zero to one with an overshoot ease, and HidePopup scales it
 * back to zero and fades the background out. isPlaying makes any call ignored while a tween is
 * running, and it is reset in each completion callback. Showing disables scene camera movement on
 * completion, and hiding re-enables it on completion.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.UI;

    public class PopupBase : MonoBehaviour
    {
        public GameObject baseObject;
        public GameObject alpha;
        [HideInInspector]
        public Image alphaBkgr;

        protected bool isPlaying;

        /// <summary>
        /// The background fade always takes 0.5 s. The time argument only sets the length of the
        /// scale tween.
        /// </summary>
        public virtual void ShowPopup(float time, Action onFinish = null)
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            KwAudioManager.GetInstance().PlayAudioByName("change_tab_big");
            // The background Image is looked up on the alpha object once and cached in alphaBkgr.
            if (alphaBkgr == null)
            {
                alphaBkgr = alpha.GetComponent<Image>();
            }
            Color color = alphaBkgr.color;
            color.a = 0.5f;
            HOTween.To(alphaBkgr, 0.5f, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
            alpha.SetActive(true);

            if (baseObject != null)
            {
                baseObject.SetActive(true);
            }
            Vector3 preload = Vector3.one;
            if (baseObject != null)
            {
                baseObject.transform.localScale = Vector3.zero;
            }

            // EaseOutBack overshoots slightly past scale one before settling.
            HOTween.To(baseObject.transform, time, new TweenParms().Prop("localScale", preload).Ease(EaseType.EaseOutBack).OnComplete(delegate
                    {
                        isPlaying = false;
                        KwGameManager.Instance.DisableMoveSceneCamera();
                        if (onFinish != null)
                        {
                            onFinish();
                        }
                    }
                )
            );
        }

        /// <summary>
        /// The scale tween and the background fade both use the time argument. alpha and baseObject
        /// are deactivated only after the scale tween completes.
        /// </summary>
        public virtual void HidePopup(float time, Action onFinish = null)
        {
            if (this.gameObject == null)
            {
                return;
            }
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;

            Vector3 preload = Vector3.zero;
            
            baseObject.transform.localScale = Vector3.one;
            
            HOTween.To(baseObject.transform, time, new TweenParms().Prop("localScale", preload).Ease(EaseType.EaseInBack).OnComplete(delegate
                {
                    isPlaying = false;
                    alpha.SetActive(false);
                    baseObject.SetActive(false);
                    KwGameManager.Instance.EnableMoveSceneCamera();

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }));

            if (alphaBkgr == null)
            {
                alphaBkgr = alpha.GetComponent<Image>();
            }
            Color color = alphaBkgr.color;
            color.a = 0;
            HOTween.To(alphaBkgr, time, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
        }
    }
