/*
 * Fills an event-clear popup from a dictionary of optional string keys, then shows it and runs a
 * caller's callback once the player dismisses it. SetData hides the popup's base and alpha
 * objects, then stops unless the PlayerPrefs flag "wait_event_pf_return" is non-empty. It then
 * clears that flag, so a later call without a new flag returns early. Each known key sets one text
 * field or blanks it, and the regularness values size a progress bar. ShowMinigameClearPopup
 * stores the callback that OnClickOK runs after the hide animation. GetEventKey returns the key
 * read by SetData until OnClickOK clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using beltelio;

public class EventClearPopupController : PopupBase
{
    // 表示関係
    [SerializeField] private Image _imgClearQuest;
    [SerializeField] private Text _txtContent;

    [SerializeField] private Text _ShopName;
    [SerializeField] private Text _EPTitile;
    [SerializeField] private Text _EPPoint;
    [SerializeField] private Text _ShopBonusTitile;
    [SerializeField] private Text _ShopBonusPoint;
    [SerializeField] private GameObject _ShopBonusPlusOb;
    [SerializeField] private Text _SpecialItemTitle;
    [SerializeField] private Text _SpecialItemPoint;
    [SerializeField] private GameObject _SpecialItemPlusOb;
    [SerializeField] private Text _NextGiftEP;

    [SerializeField] private Text _NowPointTitle;
    [SerializeField] private Text _NowPointValue;
    [SerializeField] private Text _NowLevelName;
    [SerializeField] private Image _NowPointBar;


    [SerializeField] private GameObject _rewardParent;

    
    private Action _onClickOK;

    private string _event_key;
    private string _event_type;
    
    public void SetData(Dictionary<string, object> data)
    {
        // Reset first so that the early return below leaves GetEventKey returning empty rather
        // than a key from an earlier call.
        _event_key = string.Empty;

        // Both objects are hidden before the flag check, so on the early-return path they stay
        // hidden.
        baseObject.SetActive(false);
        alpha.SetActive(false);

        string key = PlayerPrefs.GetString("wait_event_pf_return", string.Empty);
        // StartからPopを出した時はひっかかるので、必ずwait_event_pf_returnを設定したら削除すること
        if( key == string.Empty )
        {
            gtLogger.LogWarning("wait_event_pf_return is empty, cant show event clear menu");
            return;
        }
        // _event_type is only assigned when the manager returns an instance for the key; otherwise
        // it keeps its previous value.
        GameEventInstanceBase Instance = null;
        if (data.ContainsKey("key"))
        {
            _event_key = Convert.ToString(data["key"]);
            Instance = GameEventManager.Instance.GetEventInstance(_event_key);
            if (Instance != null)
            {
                _event_type = Instance.GetEventType();
            }
        }
        
        // Cleared whether or not an event instance was found, and saved at once so the cleared
        // flag persists.
        PlayerPrefs.SetString("wait_event_pf_return", string.Empty);
        PlayerPrefs.Save();

        if (data.ContainsKey("shop_name"))
        {
            _ShopName.text = Convert.ToString(data["shop_name"]);
        }
        else
        {
            _ShopName.text = string.Empty;
        }

        // 基礎分
        if (data.ContainsKey("add_ep_base"))
        {
            _EPPoint.text = Convert.ToString(data["add_ep_base"]);
        }
        else
        {
            _EPPoint.text = string.Empty;
        }

        // 常連
        if (data.ContainsKey("regularness_bonus"))
        {
            _ShopBonusPoint.text = Convert.ToString(data["regularness_bonus"]);

            // The plus marker hides only when the text is exactly "0". When the key is missing,
            // the else branch does not touch the marker, so it keeps its previous state.
            if( _ShopBonusPoint.text == "0" )
            {
                _ShopBonusPlusOb.SetActive(false);
            }
            else
            {
                _ShopBonusPlusOb.SetActive(true);
            }

            
        }
        else
        {
            _ShopBonusPoint.text = string.Empty;
        }

        // 特別メニュー
        if (data.ContainsKey("boost_bonus"))
        {
            _SpecialItemPoint.text = Convert.ToString(data["boost_bonus"]);

            if (_SpecialItemPoint.text == "0")
            {
                _SpecialItemPlusOb.SetActive(false);
            }
            else
            {
                _SpecialItemPlusOb.SetActive(true);
            }
        }
        else
        {
            _SpecialItemPoint.text = string.Empty;
        }

        // 次のギフトまで
        if (data.ContainsKey("next_reward_ep"))
        {
            _NextGiftEP.text = Convert.ToString(data["next_reward_ep"]);
        }
        else
        {
            _NextGiftEP.text = string.Empty;
        }

        // 現在ポイント
        int nMaxPoint = 0;
        // Stays 0 when the key is missing, which the fallback below treats as no maximum.
        if (data.ContainsKey("shop_regularness_max"))
        {
            nMaxPoint = Convert.ToInt32(data["shop_regularness_max"]);
        }


        if (data.ContainsKey("shop_regularness"))
        {
            int nPoint = Convert.ToInt32(data["shop_regularness"]);
            // With no usable maximum the point itself becomes the maximum, so the bar is full and
            // the label reads, for example, "30/30".
            if (nMaxPoint == 0)
            {
                nMaxPoint = nPoint;
            }
            const int MAX_WIDTH = 445;
            const int MIN_SIZE = 12+6+6+2;

            // Example: 30 of 100 gives 445 * 0.3 = 133.5, truncated to 133 pixels. For 2 of 100
            // the result is 8.9, truncated to 8; that is below 26, so the width is raised to 26. A
            // width of exactly 0 is left at 0.
            int nHpBarWidth = (int)((float)(MAX_WIDTH * ((float)nPoint / (float)nMaxPoint)));
            if (nHpBarWidth > 0 && nHpBarWidth < MIN_SIZE)
            {
                nHpBarWidth = MIN_SIZE;
            }

            // ピクセルパーフェクトが有効だと、SetSizeOnlyでは横幅が指定できない
            _NowPointBar.rectTransform.sizeDelta = new Vector2(nHpBarWidth, _NowPointBar.rectTransform.sizeDelta.y);
            _NowPointValue.text = nPoint.ToString() + "/" + nMaxPoint.ToString();
        }
        else
        {
            _NowPointValue.text = string.Empty;
        }

        // 現在ポイントランクの名前
        if (data.ContainsKey("shop_regularness_label"))
        {
            _NowLevelName.text = Convert.ToString(data["shop_regularness_label"]);
        }
        else
        {
            _NowLevelName.text = string.Empty;
        }

        // Resizes the clear image to its sprite's native pixel size.
        _imgClearQuest.SetNativeSize();
    }
    
    public void ShowMinigameClearPopup( Action onClickOK )
    {
        KwAudioManager.GetInstance().PlayAudioByName("quest_clear");

        _onClickOK = onClickOK;
        // UpdateRewardLayout runs only after the 0.3 s show animation completes; its body here is
        // empty.
        ShowPopup( 0.3f, delegate { 
            UpdateRewardLayout();
        } );
    }
    
    public void UpdateRewardLayout(){}

    public string GetEventKey()
    {
        return _event_key;
    }
    public void OnClickOK()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");

        // The callback runs after the 0.3 s hide completes. The key is cleared only after the
        // callback, so the callback can still read it through GetEventKey.
        HidePopup(0.3f, delegate {
            if(_onClickOK != null)
            {
                _onClickOK();
            }
            _event_key = string.Empty;
        });
    }

    private void SetContentData(string contentTxt)
    {
        _txtContent.text = contentTxt;
    }
}
