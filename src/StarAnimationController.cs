/*
 * Shows a rank star whose fill reflects progress and plays star-up or star-down Animator states
 * using helper copies of the star. InitStarType applies the star at once. ChangeStarRankAnimation
 * resets, stores the new type, progress and callback, copies the current sprite into the helpers,
 * and starts the state from its beginning. The new star appears only when ChangeStarTextEvent is
 * called, and FinishStarAnime runs the stored callback; neither is called inside this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarAnimationController : MonoBehaviour {
    [SerializeField]
    private GameObject _baseStarObject;
    [SerializeField]
    private Image _imgBase, _imgStarType, _imgStarTypeText, _imgOutline;

    [SerializeField]
    private GameObject _starTemp1;
    [SerializeField]
    private Image _starImgTemp1;

    [SerializeField]
    private GameObject _starTemp2;
    [SerializeField]
    private Image _starImgTemp2;

    [SerializeField]
    private GameObject _starTemp3;
    [SerializeField]
    private Image _starImgTemp3;

    [SerializeField]
    private GameObject _starTemp4;
    [SerializeField]
    private Image _starImgTemp4;

    /// <summary>
    /// These hold the pending values ChangeStarTextEvent applies.
    /// </summary>
    private RankingLevelType _starType;
    private float _rankProgess;
    private System.Action onFinishStarUpDownAnime;

    [SerializeField]
    private Animator _animator;

    private void ResetData()
    {
        ResetPosition(_baseStarObject);
        ResetPosition(_starTemp1);
        ResetPosition(_starTemp2);
        ResetPosition(_starTemp3);
        ResetPosition(_starTemp4);

        // After a reset only the main star is visible; all four helpers are hidden and whitened.
        ResetImage(_imgStarType, true);
        ResetImage(_starImgTemp1, false);
        ResetImage(_starImgTemp2, false);
        ResetImage(_starImgTemp3, false);
        ResetImage(_starImgTemp4, false);
    }

    private void ResetImage(Image img, bool isActive)
    {
        img.gameObject.SetActive(false);
        img.color = Color.white;
        img.gameObject.SetActive(isActive);
    }

    private void ResetPosition(GameObject obj)
    {
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        obj.transform.localScale = Vector3.one;
    }

    public void InitStarType(RankingLevelType starType, float rankProgess)
    {
        ResetData();
        _starType = starType;

        RankingController.Instance.SetStarText(_imgStarType, _imgStarTypeText, _starType);

        SetRankProgess(rankProgess);
    }

    public void SetRankProgess(float rankProgess)
    {
        // Image clamps fillAmount to 0..1; for example, 0.4 shows the star 40% filled when the
        // image uses a filled type.
        _imgStarType.fillAmount = rankProgess;
    }

    public void ChangeStarRankAnimation(bool isRankUp, RankingLevelType starType, float rankProgress, System.Action onFinish = null)
    {
        ResetData();
        // The star image is not changed here, so the animation starts from the old star.
        onFinishStarUpDownAnime = onFinish;

        _starType = starType;
        _rankProgess = rankProgress;

        if (isRankUp)
            RankUpAnime();
        else
            RankDownAnime();
    }

    private void RankUpAnime()
    {
        // The helpers take the old star's sprite, so they animate the star being replaced.
        _starImgTemp1.sprite = _imgStarType.sprite;
        _starImgTemp2.sprite = _imgStarType.sprite;
        _starImgTemp3.sprite = _imgStarType.sprite;

        _starImgTemp1.color = Color.white;
        _starImgTemp2.color = new Color(220 / 255f, 000 / 255f, 255 / 255f, 1);
        _starImgTemp3.color = new Color(220 / 255f, 000 / 255f, 255 / 255f, 1);

        // Normalized time 0 restarts the state from its beginning, even if it is already playing.
        _animator.Play("StarUpAnime", 0, 0);
    }

    private void RankDownAnime()
    {
        // The down animation uses only helpers 1 and 4.
        _starImgTemp1.sprite = _imgStarType.sprite;
        _starImgTemp4.sprite = _imgStarType.sprite;

        _animator.Play("StarDownAnime", 0, 0);
    }

    //onEvents
    public void FinishStarAnime()
    {
        // Unlike RankAnimationController, no reset follows the callback.
        if (onFinishStarUpDownAnime != null)
        {
            onFinishStarUpDownAnime();
        }
    }

    //Call Back

    public void ChangeStarTextEvent()
    {      
        // Applies the stored type and progress, swapping the visible star mid-animation.
        RankingController.Instance.SetStarText(_imgStarType, _imgStarTypeText, _starType);
        SetRankProgess(_rankProgess);
    }

    public void StarUpChangeImageScale()
    {
        // Recolors helpers 1 and 4.
        _starImgTemp1.color = new Color(000 / 255f, 255 / 255f, 012 / 255f, 1);
        _starImgTemp4.color = new Color(000 / 255f, 255 / 255f, 012 / 255f, 1);
    }

    IEnumerator WaitForSomeSeconds(float time, System.Action onFinish = null)
    {
        yield return new WaitForSeconds(time);

        if (onFinish != null)
        {
            onFinish();
        }
    }


}
