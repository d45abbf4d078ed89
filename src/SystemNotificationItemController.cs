/*
 * Fills one notification banner from SystemNotificationData and reports clicks to the callback
 * passed with the data. SetData picks the title position, the content colour and size, and the
 * icon sprite by notification type. It takes the sprites from
 * SystemNotificationController.Instance, which must already exist.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SystemNotificationItemController : MonoBehaviour
{
    public GameObject baseObject;

    [SerializeField]
    private Image _imgIcon;
    [SerializeField]
    private GameObject _imgIconAlert;
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private Button _btn;

    private SystemNotificationData notifiData;
    /// <summary>
    /// Replaced on every SetData. The button listener added in Start calls the latest callback with
    /// the latest data.
    /// </summary>
    private System.Action<SystemNotificationData> _OnClickNotifi;

    void Start()
    {
        _btn.onClick.AddListener(OnClickNotification);
    }

    public void SetData(SystemNotificationData data, System.Action<SystemNotificationData> OnClickNotifi)
    {
        notifiData = data;
        _OnClickNotifi = OnClickNotifi;

        _txtTitle.text = data.Title;
        // Content is cleared first, so Photobooth, Shop and Date show only the title and icon.
        // Content must not be null, since its Length is read.
        _txtContent.text = string.Empty;
        if (data.Content.Length == 0)
        {
            // The title is centred when there is no content and raised 7 units otherwise to make
            // room for it.
            _txtTitle.transform.localPosition = Vector3.zero;
        }
        else
        {
            _txtTitle.transform.localPosition = new Vector3(0, 7, 0);
        }

        if (data.TypeNotification == SystemNotificationType.EP)
        {
            _imgIcon.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }
        else
        {
            _imgIcon.transform.localScale = Vector3.one;
        }

        if (data.TypeNotification == SystemNotificationType.AddContactDone)
        {
            _txtContent.text = string.Format("<color=#6E9B9B>{0}</color>", data.Content);
            // Font size is set only for the types that show content.
            _txtContent.fontSize = 16;
            _imgIcon.sprite = SystemNotificationController.Instance.sprContact;
        }
        else if (data.TypeNotification == SystemNotificationType.Photobooth)
        {
            _imgIcon.sprite = SystemNotificationController.Instance.sprPhotobooth;
        }
        else if (data.TypeNotification == SystemNotificationType.Quest)
        {
            _txtContent.text = string.Format("<color=#FFA541>{0}</color> ", data.Content);
            _txtContent.fontSize = 18;
            _imgIcon.sprite = SystemNotificationController.Instance.sprQuest;
        }
        else if (data.TypeNotification == SystemNotificationType.Shop)
        {
            _imgIcon.sprite = SystemNotificationController.Instance.sprShop;
        }
        else if (data.TypeNotification == SystemNotificationType.Date)
        {
            _imgIcon.sprite = SystemNotificationController.Instance.sprDate;
        }
        else if (data.TypeNotification == SystemNotificationType.EP)
        {   
            _txtContent.text = string.Format("<color=#FF7D7D>{0}</color>", data.Content);
            _txtContent.fontSize = 18;
            _imgIcon.sprite = SystemNotificationController.Instance.sprEP;
        }
        // Resizes the icon to its new sprite's size; the EP scale set above still applies on top.
        _imgIcon.SetNativeSize();
        
    }

    private void OnClickNotification()
    {
        if (_OnClickNotifi != null)
        {
            _OnClickNotifi(notifiData);
        }
    }

    void OnDestroy()
    {
        // Removes the listener added in Start.
        _btn.onClick.RemoveListener(OnClickNotification);
    }
}
