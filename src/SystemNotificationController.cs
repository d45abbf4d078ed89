/*
 * Queues system notifications and shows them one at a time as a sliding banner. ShowNotification
 * dequeues one, hides the bottom HUD, lights the matching HUD badge and slides the item in. After
 * a 2 s hold, HideAnime slides it out and shows the next one, unless the user clicked the banner
 * or CheckShowNotifi forbids it. When the queue is found empty, the bottom HUD is shown again if
 * this controller hid it. Awake sets the static Instance that item controllers read their sprites
 * from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SystemNotificationController : MonoBehaviour
{
    public static SystemNotificationController Instance = null;
    [SerializeField]private SystemNotificationItemController currentNotificationItem;

    public bool isInShop = false;
    public bool isInCustomize = false;
    public bool isHaveNotification = false;

    /// <summary>
    /// Set when the current banner is clicked. It stops the automatic chain to the next banner
    /// until ShowNotification is called again.
    /// </summary>
    private bool isClickNotifi = false;
    private bool isShowingNotification = false;
    public Queue<SystemNotificationData> queueNotification;

    public Action<SystemNotificationData> onClickNotifi;

    // icon
    public Sprite sprContact;
    public Sprite sprQuest;
    public Sprite sprPhotobooth;
    public Sprite sprShop;
    public Sprite sprDate;
    public Sprite sprEP;

    // Show Bottom Hud button after start notification end
    public bool showBottomHideFlag = false;
    /// <summary>
    /// Off-screen local position the banner slides in from and back out to.
    /// </summary>
    private Vector3 hidePos = new Vector3(400, 0, 0);

    void Awake()
    {
        queueNotification = new Queue<SystemNotificationData>();
        Instance = this;
        showBottomHideFlag = false;
        isShowingNotification = false;
        isClickNotifi = false;
        isHaveNotification = false;
        // The object starts inactive, and ShowAnime activates it when a banner is shown.
        gameObject.SetActive(false);
    }

    public bool CheckShowNotifi()
    {
        bool canShow = true;
        // A banner already on screen blocks showing. So do an open shop, customize screen,
        // character chat, ranking, level or game popup, or phone chat.
        if(isShowingNotification || Instance.isInShop || Instance.isInCustomize ||
            (KwGameManager.GetInstance().IsCharacterTalking) ||
            RankingController.Instance.IsShowRankPopup ||
            HudController.GetInstance().topHudController.IsShowLevelPopup ||
            GameNotificationController.Instance.IsShowGameNotifi ||
            HudController.GetInstance().bottomHudController.phoneChatOpened)
        {
            canShow = false;
        }
        return canShow;
    }

    public void ShowNotification()
    {
        isClickNotifi = false;
        // An empty queue ends the chain and clears both flags.
        if (queueNotification.Count == 0)
        {
            isHaveNotification = false;
            isShowingNotification = false;
            if (showBottomHideFlag)
            {
                showBottomHideFlag = false;
                HudController.GetInstance().bottomHudController.StartShowAnimation(0.5f);
            }
            return;
        }

        isHaveNotification = true;
        isShowingNotification = true;
        
        // Hides the bottom HUD only if it is not already hiding, and records this so the
        // empty-queue branch above shows it again.
        if(!HudController.GetInstance().bottomHudController.IsHiding)
        {
            showBottomHideFlag = true;
            HudController.GetInstance().bottomHudController.StartHideAnimation(0.5f);
        }

        SystemNotificationData data = queueNotification.Dequeue();
        currentNotificationItem.SetData(data, OnClickNotification);
        currentNotificationItem.baseObject.transform.localPosition = hidePos;

        // Date and EP types light no HUD badge.
        if (data.TypeNotification == SystemNotificationType.AddContactDone)
        {
            HudController.GetInstance().bottomHudController.ShowNotificationAddNpcContact(true);
        }
        else if (data.TypeNotification == SystemNotificationType.Photobooth)
        {
            HudController.GetInstance().bottomHudController.ShowNotificationPhoto(true);
        }
        else if (data.TypeNotification == SystemNotificationType.Quest)
        {
            HudController.GetInstance().bottomHudController.ShowNotificationNewQuest(true);
        }
        else if (data.TypeNotification == SystemNotificationType.Shop)
        {
            HudController.GetInstance().bottomHudController.ShowNotificationShop(true);
        }

        ShowAnime();
    }

    private void OnClickNotification(SystemNotificationData data)
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        isClickNotifi = true;
        if (onClickNotifi != null)
        {
            onClickNotifi(data);
        }
    }

    private void ShowAnime(float time = .3f)
    {
        KwAudioManager.GetInstance().PlayAudioByName("feed_pop");
        gameObject.SetActive(true);
        // Slides in over 0.3 s, holds for 2 s, then calls HideAnime.
        HOTween.To(currentNotificationItem.baseObject.transform, time, new TweenParms().Prop("localPosition", Vector3.zero).Ease(EaseType.EaseInBack).OnComplete(() =>
        {
           StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(2.0f, () =>
            {
                HideAnime();
            }));
        }));
    }

    private void HideAnime(float time = .3f)
    {
        HOTween.To(currentNotificationItem.baseObject.transform, time, new TweenParms().Prop("localPosition", hidePos).Ease(EaseType.EaseOutBack).OnComplete(() =>
        {
            isShowingNotification = false;
            gameObject.SetActive(false);
            // The object is deactivated before the next banner; ShowNotification activates it
            // again through ShowAnime.
            if (!isClickNotifi && CheckShowNotifi())
            {
                ShowNotification();
            }
        }));
    }

    private GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 pos )
    {
        var newObject = GameObject.Instantiate(prefab);
        newObject.transform.SetParent(parent.transform);
        RectTransform rect = newObject.GetComponent<RectTransform>();
        rect.offsetMin = new Vector2(pos.x, 0);
        rect.offsetMax = new Vector2(pos.x, 0);
        return newObject;
    }

}
