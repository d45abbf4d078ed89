/*
 * Drives the fan-count badge. ChangeFanAnime puts the border images back into a known state,
 * stores the new count and plays the up or down Animator state, and the animation events routed
 * through AnimationEventReceiver then call FanChangeText, the colour methods and FanUpDownFinish
 * at their keyframes. The text shows the new count only when the clip reaches its text event,
 * while InitFan writes it at once without animating.
 */
using UnityEngine;
using UnityEngine.UI;

public class FanAnimationController : MonoBehaviour
{
    [SerializeField]
    private Image _borderImage, _borderImage3, _borderImage2, _borderImage1;
    [SerializeField]
    private Text _txt;
    private int _iFanCount;
    private System.Action onFinishFanUpDownAnime;
    [SerializeField]
    private Animator _animator;

    /// <summary>
    /// Puts all four border images back at identity transform and white, with _borderImage and
    /// _borderImage1 shown and _borderImage2 and _borderImage3 hidden, so each animation starts
    /// from the same pose.
    /// </summary>
    void ResetData()
    {
        ResetPosition(_borderImage.gameObject);
        ResetPosition(_borderImage1.gameObject);
        ResetPosition(_borderImage2.gameObject);
        ResetPosition(_borderImage3.gameObject);
        ResetImage(_borderImage, true);
        ResetImage(_borderImage1, true);
        ResetImage(_borderImage2, false);
        ResetImage(_borderImage3, false);
    }

    void ResetImage(Image img, bool isActive)
    {
        img.gameObject.SetActive(false);
        img.color = Color.white;
        img.gameObject.SetActive(isActive);
    }

    void ResetPosition(GameObject obj)
    {
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        obj.transform.localScale = Vector3.one;
    }

    public void InitFan(int fan)
    {
        ResetData();
        _iFanCount = fan;
        FanChangeText();
    }

    public void ChangeFanAnime(int fan, bool isUpFan, System.Action onFinish = null)
    {
        ResetData();
        _iFanCount = fan;
        onFinishFanUpDownAnime = onFinish;
        if (isUpFan)
        {
            FanUpAnime();
        }
        else
        {
            FanDownAnime();
        }
    }

    private void FanUpAnime()
    {
        // Layer 0 at normalized time 0 restarts the state from its first frame even if it is
        // already playing.
        _animator.Play("FanUpAnime", 0, 0);
    }

    void FanDownAnime()
    {
        _animator.Play("FanDownAnime", 0, 0);
    }

    public void FanChangeText()
    {
        _txt.text = _iFanCount.ToString();
    }

    public void FanUpChangeColor()
    {
        _borderImage2.color = Color.green;
        _borderImage1.color = Color.green;
    }

    public void FanDownChangeColor()
    {
        _borderImage2.color = new Color(1, 0, 248f/255f, 1);
        _borderImage1.color = new Color(1, 0, 248f/255f, 1);
        _borderImage3.color = new Color(1, 0, 248f/255f, 1);
    }

    // Animation Event
    public void FanUpDownFinish()
    {
        // The callback stays set after it runs, until the next ChangeFanAnime replaces it.
        if (onFinishFanUpDownAnime != null)
        {
            onFinishFanUpDownAnime();
        }
    }
}
