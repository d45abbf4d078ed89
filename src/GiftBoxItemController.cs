/*
 * Fills one gift row in the gift box list and forwards its two button clicks to the callbacks
 * given in Initialize, passing the row itself so the handler can read giftData and update the
 * buttons. Initialize picks a thumbnail, either a texture loaded by item type and Id or a currency
 * icon. It also sets the sender name and picture from NPC master data or the sending player, the
 * sent-back and received button states, and a message chosen by the gift's route. The loaded
 * texture is kept so OnDestroy can release it with the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using pellaNo.Model;
using pellaNo.Manager;
using pellaNo.Helpers;

public class GiftBoxItemController : MonoBehaviour
{
    [SerializeField]
    private Text giftName;
    [SerializeField]
    private Image giftImage;
    [SerializeField]
    private Text fromPlayerName;
    [SerializeField]
    private Image fromPlayerImage;
    [SerializeField]
    private Text fromPlayerMessage;
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private GiftBoxButtonView giftReceiveButtonView;
    [SerializeField]
    private GiftBoxButtonView giftSendBackButtonView;

    private Action<GiftBoxItemController> receiveButtonCallBack;
    private Action<GiftBoxItemController> sendBackButtonCallBack;
    /// <summary>
    /// Public so the dialog can read it and replace it after a receive.
    /// </summary>
    public KwGiftData giftData;
    private Texture2D cachedTexture;
    public CurrencyThumb currencyThumb;

    public void Initialize(KwGiftData _giftData, Action<GiftBoxItemController> OnClickReceiveBtn, Action<GiftBoxItemController> OnClickSendBackBtn)
    {
        //Set Data
        giftData = _giftData;
        receiveButtonCallBack = OnClickReceiveBtn;
        sendBackButtonCallBack = OnClickSendBackBtn;
        giftName.text = giftData.ItemName;
        if (!ItemType.IsGameCurrency(giftData.Type))
        {
            currencyThumb.gameObject.SetActive(false);

            giftImage.gameObject.SetActive(true);
            // Loads "<ItemId>.png" from the type's thumbnail folder; the sprite and the cached
            // texture are set inside the callback.
            gtFileManager.LoadExternalTexture(AssetPath.GetItemThumbFolder(giftData.Type), _giftData.ItemId.ToString(), (Texture2D obj) => 
            {
                giftImage.sprite = AppUtility.CreateSpriteByTexture2D(obj);
                cachedTexture = obj;
            },null,".png");
        }
        else
        {
            giftImage.gameObject.SetActive(false);

            currencyThumb.gameObject.SetActive(true);
            currencyThumb.SetThumb(giftData.Type);
        }
        // CreatedAt is narrowed to int before being turned into elapsed-time text.
        timeText.text = gtHelpers.GetTimeDifferent((int)giftData.CreatedAt);

        //Set Player Info
        if(_giftData.IsNPC())
        {
            // With NPC Id 0 the default picture is shown and the name is hidden. Otherwise the
            // name comes from master data and is hidden if no entry exists.
            if(_giftData.NPCId != 0)
            {
                var npc = KwMasterData.GetNPCDataById(_giftData.NPCId);
                if(npc != null)
                {
                    fromPlayerName.text = npc.Name;
                }
                else
                {
                    fromPlayerName.gameObject.SetActive(false);
                }

                PlayerThumbnailManager.Instance.GetNPCThumbnail(_giftData.NPCId, (Sprite playerThumbnail) => {
                    fromPlayerImage.sprite = playerThumbnail;
                });
            }
            else
            {
                PlayerThumbnailManager.Instance.GetDefaultSprite((Sprite obj) => 
                {
                    fromPlayerImage.sprite = obj;
                });

                fromPlayerName.gameObject.SetActive(false);
            }
            // NPC gifts never show the send-back button.
            giftSendBackButtonView.gameObject.SetActive(false);
        }
        else
        {
            fromPlayerName.text = _giftData.SenderName;
            KwGameManager.BeginCoroutine(PlayerThumbnailManager.Instance.GetThumbnail(_giftData.From.ToString(), _giftData.ThumbLast, (Sprite playerThumbnail) => {
                fromPlayerImage.sprite = playerThumbnail;
            }));
            giftSendBackButtonView.gameObject.SetActive(true);

            // A nonzero ReturnId shows the send-back button in its done state.
            bool isReceived = !(giftData.ReturnId == 0);
            UpdateSendBackButton(isReceived);
        }
        
        //Check Receive gift
        bool isSelected = giftData.Status == "finished";
        // Status "finished" shows the receive button as already received.
        UpdateReceiveButton(isSelected);

        SetFromPlayerMessage();
    }

    /// <summary>
    /// Player gifts choose text by route, "user_gift" or "friend_assistant". NPC gifts show the
    /// server comment for "cs" and "event_reward". For "quest_reward" they show the NPC name with
    /// spaces removed, or nothing before the suffix when the NPC is unknown. Any other route leaves
    /// the previous text.
    /// </summary>
    void SetFromPlayerMessage()
    {
        if (!giftData.IsNPC())
        {
            if (giftData.Route == "user_gift")
            {
                fromPlayerMessage.text = giftData.SenderName + "さんからプレゼントが届きました";
            }
            else if (giftData.Route == "friend_assistant")
            {
                fromPlayerMessage.text = giftData.SenderName + "さんがマイルームに来たよ♪";
            }
        }
        else
        {
            string npcName = string.Empty;
            var npc = KwMasterData.GetNPCDataById(giftData.NPCId);
            if (npc != null)
            {
                npcName = npc.Name.Replace(" ", string.Empty);
            }
            if (giftData.Route == "cs")
            {
                fromPlayerMessage.text = giftData.Comment;
            }
            else if (giftData.Route == "event_reward")
            {
                fromPlayerMessage.text = giftData.Comment;
            }
            else if (giftData.Route == "quest_reward")
            {
                fromPlayerMessage.text = npcName + "からプレゼントが届きました";
            }
        }
    }

    /// <summary>
    /// Releases the texture kept from the thumbnail load when the row is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(cachedTexture != null)
        {
            Destroy(cachedTexture);
        }
    }

    void SetPlayerAvatar()
    {
        
    }

    /// <summary>
    /// Chooses the label and number by state: true gives the sent-back label and 83, false gives
    /// 96.
    /// </summary>
    public void UpdateSendBackButton(bool isSelected)
    {
        string text = isSelected ? "お返し済み" : "お返し";
        int padding = isSelected ? 83 : 96;
        giftSendBackButtonView.SetButtonView(isSelected, text, padding);
    }

    /// <summary>
    /// Same pattern for receiving: true gives the received label and 86, false gives 100.
    /// </summary>
    public void UpdateReceiveButton(bool isSelected)
    {
        string text = isSelected ? "受け取り済み" : "受け取る";
        int padding = isSelected ? 86 : 100;
        giftReceiveButtonView.SetButtonView(isSelected, text, padding);
    }

    /// <summary>
    /// Does nothing until Initialize has supplied a callback.
    /// </summary>
    public void OnClickSendBackButton()
    {
        if (sendBackButtonCallBack != null)
        {
            sendBackButtonCallBack(this);
        }
    }

    public void OnClickReceiveButton()
    {
        if (receiveButtonCallBack != null)
        {
            receiveButtonCallBack(this);
        }
    }
}
