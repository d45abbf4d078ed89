/*
 * Wraps one tab button. SetButtonState swaps its sprite and text color using HudController's
 * shared tab assets and records whether the tab is selected. Clicks are forwarded to the public
 * OnClick action only when the tab is not already selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ContactTabButtonController : MonoBehaviour
{
    [SerializeField]
    private Button _btnTab;
    [SerializeField]
    private Image _imgTab;
    [SerializeField]
    private Text _txtContent;

    public Action OnClick;
    bool _isSelected;

    void Start()
    {
        _btnTab.onClick.AddListener(OnClickButton);
    }

    public void SetButtonState(bool isSelected)
    {
        _isSelected = isSelected;
        if (isSelected)
        {
            _imgTab.sprite = HudController.GetInstance().tabBkgrPressedSprite;
            _txtContent.color = HudController.GetInstance().enableTextColor;
        }
        else
        {
            _imgTab.sprite = HudController.GetInstance().tabBkgrDisabledSprite;
            _txtContent.color = HudController.GetInstance().disableTextColor;
        }
    }
    void OnClickButton()
    {
        // Clicking the current tab does nothing, so owners hear only about real tab changes.
        if (_isSelected)
        {
            return;
        }

        if (OnClick != null)
        {
            OnClick();
        }
    }

    void OnDestroy()
    {
        _btnTab.onClick.RemoveListener(OnClickButton);
    }
}
