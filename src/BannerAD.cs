/*
 * Shows a banner picture for one currently open "gacha" feature and opens the gacha HUD when the
 * banner is clicked. Initialize starts a coroutine that picks a feature by index through
 * GetGachaData, then downloads that feature's banner.jpg from the image server and puts it on the
 * RawImage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BannerAD : MonoBehaviour
{
	[SerializeField]
	private RawImage  bg;
	
	private KwFeatureData featureData;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void OnClickBanner()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		HudController.GetInstance().ShowGachaHud();
	}

	public void Initialize(int index)
	{
		StartCoroutine(LoadMainImage(index));
	}

    private IEnumerator LoadMainImage(int index)
    {
        // featureData stays null when no gacha feature is open, so nothing is downloaded and bg
        // keeps its current texture.
        featureData = GetGachaData(index);
        if(featureData != null)
        {
            WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/feature/" + featureData.Key + "/banner.jpg");
            yield return www;
            if(bg != null)
            {
                bg.texture = www.textureNonReadable;
            }
            www.Dispose();
        }
    }

    public KwFeatureData GetGachaData(int index)
    {
        uint now = gtHelpers.SecondsSince1970(false);

        List<KwFeatureData> GachaDataList = new List<KwFeatureData>();

        // 日付を加味して現在時刻と引っかかるものだけいれます
        foreach(var value in KwMasterData.LstFeatureData)
        {
            if(value.Value.Type == "gacha")
            {
                // Both ends of the window are inclusive, so a feature counts at exactly From and
                // at exactly To.
                if(now >= value.Value.From && now <= value.Value.To)
                {
                    GachaDataList.Add(value.Value);
                }
            }
        }
        
        int GachaLen = GachaDataList.Count;
        
        if(GachaLen == 0)
        {
            return null;
        }

        // An index past the end falls back to the last open gacha; e.g. three open features and
        // index 5 give element 2.
        if(index < GachaLen)
        {
            return GachaDataList[index];
        }

        return GachaDataList[GachaLen - 1];
    }
}
