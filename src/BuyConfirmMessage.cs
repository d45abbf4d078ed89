/*
 * A purchase confirmation panel for a shop item priced in diamonds. Initialize stores the item and
 * its icon, then fills in the title, the amount and the price, and colours the price red when the
 * player cannot afford it. The Yes handler either opens a diamond shortfall dialog or sends the
 * purchase to ShopService. On success it applies the server's reply to the player's diamonds,
 * vitality and coin. Every path hides the panel again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyConfirmMessage : MonoBehaviour
{
    /***** PRIVATE SERIALIZE FIELDS *****/
    [SerializeField] private RectTransform bgRect;
    [SerializeField] private RectTransform noButton;
    [SerializeField] private RectTransform yesButton;
    [SerializeField] private Text yesButtonText;
    [SerializeField] private Text mainText;

    [SerializeField]
    private RectTransform titleBG;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text itemAmountText;
    [SerializeField]
    private StatusIcon itemStatusIcon;

    /// <summary>
    /// Set only by Initialize, and read everywhere else without a null check, so Initialize must
    /// run before the price, the amount or the Yes handler are used.
    /// </summary>
    private KwShopItemData settingData;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {

        // The panel starts hidden, and CloseMenu returns it to this state.
        gameObject.SetActive(false);
    }

    public void Initialize(KwShopItemData _settingData, Sprite _iconImage)
    {
        settingData = _settingData;
        iconImage.sprite = _iconImage;
        SetObjView();
    }

    private void SetObjView()
    {
        // Only "cash" and "energy" set an icon, so any other type leaves the status icon
        // unchanged.
        if (settingData.Type == "cash")
        {
            itemStatusIcon.SetIcon("cash");
        }
        else if (settingData.Type == "energy")
        {
            itemStatusIcon.SetIcon("energy");
        }
        titleText.text = "購入確認";

        UpdateItemAmount();
        UpdatePrice();
    }


    private bool CheckDiamondCoinEnough()
    {
        // A price equal to the balance passes: a price of 50 with 50 diamonds returns true.
        if (settingData.Diamond > KwGameManager.Instance.GetPlayerAmount("diamond"))
        {
            return false;
        }
        return true;
    }

    // Update Item amount 

    public void UpdateItemAmount()
    {
        // The null checks let a layout leave out the amount or price text.
        if (itemAmountText != null)
        {
            itemAmountText.text = settingData.Amount.ToString();
        }
    }
    // Update price 

    public void UpdatePrice()
    {
        if (priceText != null)
        {
            priceText.text = settingData.Diamond.ToString();

            // This uses the same comparison as CheckDiamondCoinEnough, so a red price means Yes
            // will be refused.
            if (settingData.Diamond > KwGameManager.Instance.GetPlayerAmount("diamond"))
            {
                priceText.color = Color.red;
            }
            else
            {
                priceText.color = Color.white;
            }

        }
    }


    public void OnClickYes()
    {

        if (!CheckDiamondCoinEnough())
        {
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
            // This is the shortfall shown in the dialog. A price of 120 with 80 diamonds gives 40.
            int nessary = settingData.Diamond - KwGameManager.Instance.PlayerInfo.Diamond;
            ShowDiamondLackMessage(nessary);
            CloseMenu();
            return;
        }
        else
        {
			KwAudioManager.GetInstance().PlayAudioByName("button_positive");
            // The loading overlay is shown before the request and hidden first thing in each of
            // the three callbacks.
            HudController.GetInstance().LoadingObj.gameObject.SetActive(true);
            ShopService.Instance.SendBuyGameCurrencyData(settingData.Id,
 settingData.Type,
                   (content) =>
                   {
                                 HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
                       CloseMenu();
                       if (content.ContainsKey("diamond"))
                       {
                           // The reply's "diamond" value is the amount spent and is subtracted
                           // locally. If it exceeds the balance (own 30, spent 50), the balance is
                           // logged and set to 0 instead of going negative.
                           int useDiamond = Convert.ToInt32(content["diamond"]);
                           if (KwGameManager.Instance.PlayerInfo.Diamond >= useDiamond)
                           {
                               KwGameManager.Instance.PlayerInfo.Diamond -= useDiamond;
                           }
                           else
                           {
                               gtLogger.Log("Diamond minus error!! set to 0,own:"
                                   + KwGameManager.Instance.PlayerInfo.Diamond + ",useDiamond:" +

                                   useDiamond + " , now_diamond:" + Convert.ToInt32(content["now_diamond"]));
                               KwGameManager.Instance.PlayerInfo.Diamond = 0;
                           }

                       }
                       // Bought energy and cash are added to Vitality and Coin. Keys that are
                       // missing from the reply leave those values untouched.
                       if (content.ContainsKey("energy"))
                       {
                           KwGameManager.Instance.PlayerInfo.Vitality += Convert.ToInt32(content["energy"]);
                           gtLogger.Log("energy:" + Convert.ToInt32(content["energy"])+" , now_energy:" + Convert.ToInt32(content["now_energy"]));
                       }
                       if (content.ContainsKey("cash"))
                       {
                           KwGameManager.Instance.PlayerInfo.Coin += Convert.ToInt32(content["cash"]);
                       }
                   },
                   (obj) =>
                   {
                       // The error callback closes the panel before showing the error dialog. The
                       // exception callback shows its dialog first and then closes.
                       HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
                       CloseMenu();
                       HudController.GetInstance().ShowErrorMsgDialog(obj);
                   }, (exceptionObj) => { HudController.GetInstance().LoadingObj.gameObject.SetActive(false);
                       HudController.GetInstance().ShowExceptionMsgDialog(exceptionObj);
                       CloseMenu();
                   }
                   );


        }

    }



    public void ShowDiamondLackMessage(int diamondNumber)
    {
        String text = "購入にはダイヤが必要です。\nダイヤを購入しますか？";
        // OnClickBuyDaimond is passed as the confirm callback. The last two strings are the yes
        // and no button labels.
        HudController.GetInstance().ShowDiamondLackModalDialog(diamondNumber, text, OnClickBuyDaimond, null, null, "はい", "いいえ");
    }
    public void OnClickBuyDaimond(object data)
    {
        // The confirm button of the shortfall dialog opens the diamond purchase flow, passing
        // false.
        HudController.GetInstance().OnClickAddDiamondButton(false);
    }






    public void CloseMenu()
    {
        this.gameObject.SetActive(false);
    }


    public void OnClickNo()
    {
        // Declining only plays the negative sound and hides the panel. Nothing is sent.
        KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        CloseMenu();
    }
}
