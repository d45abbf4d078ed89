/*
 * Shows a modal dialog with a title, body text and OK/Cancel buttons over a dimming layer, scaling
 * the panel in and out with HOTween. ShowPopupWithData stores the caller's callback, fills the
 * texts and activates both objects before the scale-in starts. Button listeners are attached when
 * the popup is shown and detached as soon as either button starts the scale-out, so the buttons
 * stop responding while the panel hides. The callback runs only after the panel has shrunk and
 * both objects are inactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class CommonPopupController : MonoBehaviour {

    [SerializeField]
    private GameObject _baseObject;

    [SerializeField]
    private GameObject _alpha;

    [SerializeField]
    private Text _txtTilte;

    [SerializeField]
    private Text _txtContent;

    [SerializeField]
    private Button _btnOK;

    [SerializeField]
    private Button _btnCancel;

    /// <summary>
    /// Replaced on each ShowPopupWithData call and invoked with the pressed button once the hide
    /// animation completes.
    /// </summary>
    Action<PopupButtonType> _onClickButton;

    #region Public methods

    public void ShowPopupWithData(string title, string content, Action<PopupButtonType> OnClickButton) {
        _onClickButton = OnClickButton;
        _txtTilte.text = title;
        _txtContent.text = content;

        _baseObject.SetActive(true);
        _alpha.SetActive(true);
        ShowPopup(0.3f);
    }

    #endregion

    void OnClickOK() {
        HidePopup(0.3f, () => {
            _onClickButton(PopupButtonType.OK);
        });
    }

    void OnClickCancel() {
        HidePopup(0.3f, () => {
            _onClickButton(PopupButtonType.Cancel);
        });
    }

    #region Animation

    void ShowPopup(float time, Action onFinish = null) {
        // Paired with the removals in HidePopup and OnDestroy; adding here rather than in Awake
        // keeps the buttons inert whenever the popup is not shown.
        _btnOK.onClick.AddListener(OnClickOK);
        _btnCancel.onClick.AddListener(OnClickCancel);
        // Scale is reset to zero first so the EaseOutBack tween always grows from nothing,
        // overshooting slightly past 1 before settling.
        _baseObject.transform.localScale = Vector3.zero;
        HOTween.To(_baseObject.transform, time, new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.EaseOutBack).OnComplete(() => {
                if (onFinish != null) {
                    onFinish();
                }
            }));
    }
	
    void HidePopup(float time, Action onFinish = null) {
        _btnOK.onClick.RemoveListener(OnClickOK);
        _btnCancel.onClick.RemoveListener(OnClickCancel);
        _baseObject.transform.localScale = Vector3.one;
        HOTween.To(_baseObject.transform, time, new TweenParms()
            .Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack).OnComplete(() => {
                _alpha.SetActive(false);
                _baseObject.SetActive(false);
                if (onFinish != null) {
                    onFinish();
                }
            }));
    }

    #endregion

    /// <summary>
    /// Detaches the listeners when the object is destroyed while the popup is still shown.
    /// </summary>
    void OnDestroy() {
        _btnOK.onClick.RemoveListener(OnClickOK);
        _btnCancel.onClick.RemoveListener(OnClickCancel);
    }
}
