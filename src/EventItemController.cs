/*
 * One card in the event list. Initialize stores the feature and the click callback, labels the
 * card by feature type, shows a new mark when the key is not yet in BottomHudController's list,
 * sets the detail button sprites and downloads the card picture. Clicking detail records the key
 * as seen, hides the new mark and passes this card to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EventItemController : MonoBehaviour
{
    public KwFeatureData featureData;

    [SerializeField]
    private RawImage bg;
    [SerializeField]
    private Image buttonDetail;
    [SerializeField]
    private Image buttonDetailTitle;
    [SerializeField]
    private Text _txtEventType;
    [SerializeField]
    private GameObject newIcon;
    private Action<EventItemController> _onClickAction;

    public void Initialize(KwFeatureData data, Action<EventItemController> onClickAction)
    {
        featureData = data;
        _onClickAction = onClickAction;
        // Vacation, improve and team share one label, mission gets another, and any other type
        // falls to the third.
        if(data.Type.Equals("vacation") || data.Type.Equals("improve") || data.Type.Equals("team"))
        {
            _txtEventType.text = "イベント";
        }else if(data.Type.Equals("mission"))
        {
            _txtEventType.text = "ミニイベント";
        }else{
            _txtEventType.text = "キャンベン";
        }

        newIcon.SetActive(!BottomHudController.IsExits(data.Key));

        UpdateButtonUI();
        StartCoroutine(LoadMainImage(data.Key));
    }

    // 詳細ボタンを変更する
    private void SetButtonUI(KwFeatureParamGachaData paramGachaData)
    {
        // Sets only the detail button sprite, from the sprite name in BtnDetail.
        buttonDetail.sprite = GachaSpriteManager.Instance.GetSpriteByName(paramGachaData.BtnDetail);

    }

    private void UpdateButtonUI()
    {
        if(featureData == null)
        {
            return;
        }
        // The detail button and its title get one sprite pair while the event is in its started
        // time and another pair otherwise.
        if(featureData.IsDuringStartedEventTime())
        {
            buttonDetail.sprite = GachaSpriteManager.Instance.GetSpriteByName("button_special_01");
            buttonDetailTitle.sprite = GachaSpriteManager.Instance.GetSpriteByName("button_special_text_09");
        }else{
            buttonDetail.sprite = GachaSpriteManager.Instance.GetSpriteByName("button_special_08");
            buttonDetailTitle.sprite = GachaSpriteManager.Instance.GetSpriteByName("button_special_text_10");
        }
    }
	

    private IEnumerator LoadMainImage(string key)
    {
        // Downloads web_parts.jpg stored under the feature key on the image server.
        WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/feature/" + key + "/img/web_parts.jpg");
        yield return www;
        bg.texture = www.textureNonReadable;
        www.Dispose();
    }
	
    public void OnClickDetail()
    {
        newIcon.gameObject.SetActive(false);
        BottomHudController.AddFeatureKeyToList(featureData.Key);
        // _onClickAction must have been set through Initialize before a click arrives.
        _onClickAction(this);
    }

    public KwFeatureData GetFeatureData()
    {
        return featureData;
    }
}
