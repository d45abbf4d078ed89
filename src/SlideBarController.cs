/*
 * Draws a progress bar whose foreground width is proportional to the current value over a maximum,
 * up to maxForegroundLen. SetValue sets value and maximum together and redraws at once.
 * UpdateValue needs a maximum above zero from an earlier SetMaxValue or SetValue call and can
 * tween currentValue with HOTween, redrawing and reporting the value on each update. Widths of 20
 * or less switch the foreground to a horizontally filled image of fixed width.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class SlideBarController : MonoBehaviour {

    public Image ImgBackground;
    public Image ImgForeground;

    public float maxForegroundLen;

    float _maxValue;

    /// <summary>
    /// Public so HOTween can tween it by name in UpdateValue.
    /// </summary>
    [HideInInspector]
    public float currentValue;

    public void SetMaxValue(float maxValue) {
        _maxValue = maxValue;
    }

    public void SetValue(float currentVal, float maxValue) {
        _maxValue = maxValue;
        currentValue = currentVal;
        float len = 0;
        // Values at or above the maximum give full length; e.g. maxForegroundLen 300 with value 25
        // of 100 gives 300 * 25 / 100 = 75.
        if (currentVal >= maxValue) {
            len = maxForegroundLen;
        } else {
            len = maxForegroundLen * currentValue / maxValue;   
        }

        UpdateUI(len);
    }

    public void UpdateValue(float currentVal, bool isShowAnime, Action OnFinish, Action<float> OnUpdate, float time = 0.1f) {
        if (_maxValue <= 0) {
            return;
        }

        float len = 0;
        
        if (isShowAnime) {
            HOTween.To(this, time, new TweenParms()
                       .Prop("currentValue", currentVal)
                       .Ease(EaseType.Linear)
                       .OnUpdate(() => {

                // The clamp check uses the target rather than the tweened value, so a target at or
                // above the maximum shows full length throughout the tween.
                if (currentVal >= _maxValue) {
                    len = maxForegroundLen;
                } else {
                    len = maxForegroundLen * currentValue / _maxValue;   
                }

                UpdateUI(len);
                
                if (OnUpdate != null) {
                    OnUpdate(currentValue);
                }
            }).OnComplete(() => {
                // Sets value and width to the exact target once the tween completes, before
                // OnFinish.
                currentValue = currentVal;
                SetValue(currentVal, _maxValue);
                if (OnFinish != null) {
                    OnFinish();
                }
            }));
        } else {
            SetValue(currentVal, _maxValue);
            if (OnFinish != null) {
                OnFinish();
            }
        }
    }

    /// <summary>
    /// Above 20, a sliced image is sized to val; otherwise the image keeps width 20 and fills
    /// horizontally by val / 20, e.g. val 10 shows half of a 20-wide bar.
    /// </summary>
    void UpdateUI(float val) {
        //Min length is 20
        if (val > 20.0f) {
            ImgForeground.type = Image.Type.Sliced;
            ImgForeground.rectTransform.sizeDelta =
                new Vector2(val, ImgForeground.rectTransform.sizeDelta.y);
        } else {
            ImgForeground.rectTransform.sizeDelta =
                new Vector2(20.0f, ImgForeground.rectTransform.sizeDelta.y);

            ImgForeground.type = Image.Type.Filled;
            ImgForeground.fillMethod = Image.FillMethod.Horizontal;
            ImgForeground.fillAmount = val / 20.0f;
        }
    }

}
