/*
 * Builds one gacha entry in a list: Initialize fills it from a feature record, picks the tutorial
 * or normal layout, loads its banner image from the image server and wires two callbacks. The new
 * ribbon appears only while the feature key is not yet recorded by BottomHudController, and a
 * click records it. The free-gacha icon starts hidden and is shown later only if the asynchronous
 * CheckFreeGacha check answers the string "true".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaContentsController : MonoBehaviour
{
    /// <summary>
    /// Format for the price label; {0} receives the diamond cost, or 160 in the tutorial branch.
    /// </summary>
    private const string priceFormat = "x{0}で１回";
    
	[SerializeField] private RawImage bg;
	[SerializeField] private GameObject buttonDetailGacha;
	[SerializeField] private GameObject imgFreeGacha;

	[SerializeField] private Image buttonDetail;
	[SerializeField] private Image buttonBG;
	[SerializeField] private Image buttonText;
	[SerializeField] private Image newRibbon;
	[SerializeField] private Text lblPrice;

    public KwFeatureParamGachaData paramGachaData;
	public KwFeatureData gachaData;
	private Action<GachaContentsController> _onClickAction;
	private Action<List<GachaItemParam>> _onShowDetailGacha;

	public void Initialize(KwFeatureData data, Action<GachaContentsController> onClickAction, Action<List<GachaItemParam>> onShowDetailGacha)
	{
		gachaData = data;
		_onClickAction = onClickAction;
		_onShowDetailGacha = onShowDetailGacha;

		newRibbon.gameObject.SetActive (!BottomHudController.IsExits(data.Key));

		// A tutorial flag of 0 loads the "first" image, hides the detail button and uses a fixed
		// price, and paramGachaData is not loaded.
		if (pellaNo.gtVariableTable.GetValue ("complete_tutorial_gacha") == 0) {
			StartCoroutine(this.LoadMainImage("first"));
			buttonDetailGacha.SetActive (false);
			imgFreeGacha.SetActive (false);
			lblPrice.text = string.Format(priceFormat, 160);
		} else {
			StartCoroutine(this.LoadMainImage(gachaData.Key));

			buttonDetailGacha.SetActive (true);
			imgFreeGacha.SetActive (false);

            GachaHudController.instance.CheckFreeGacha(
                    data.Key,
                    result =>
                    {
                        var isActive = result.Equals("true");
                        imgFreeGacha.SetActive(isActive);
                    }
            );

			// OnClickShowContentsButton reads paramGachaData, which is assigned only in this
			// branch.
			paramGachaData = KwMasterData.GetFeatureParamGacha(data.Id);
			SetButtonUI(paramGachaData);

            lblPrice.text = string.Format(priceFormat, paramGachaData.Diamond);
		}
	}

	public void SetFreeIconActive(bool isActive){
		imgFreeGacha.SetActive (isActive);
	}

	private void SetButtonUI(KwFeatureParamGachaData paramGachaData){
		this.buttonBG.sprite= GachaSpriteManager.Instance.GetSpriteByName (paramGachaData.BtnGachaCircle);
		this.buttonText.sprite= GachaSpriteManager.Instance.GetSpriteByName (paramGachaData.BtnGachaText);
		this.buttonDetail.sprite= GachaSpriteManager.Instance.GetSpriteByName (paramGachaData.BtnDetail);
	}

    private IEnumerator LoadMainImage(string id)
    {
        // The id becomes a path segment, so gachaData.Key selects the folder under /s/feature/ on
        // the image server.
        var www = new WWW(KwServerRequest.ImageServerUrl + "/s/feature/"+id+ "/web_parts.jpg");
		yield return www;
		// Assignment waits until the download finishes, then www is disposed.
		bg.texture = www.textureNonReadable;
		www.Dispose ();
	}

	public void OnClickGachaButton() {
		// Hiding the ribbon and storing the key together keep it hidden the next time Initialize
		// runs for this key.
		newRibbon.gameObject.gameObject.SetActive (false);
		BottomHudController.AddFeatureKeyToList (gachaData.Key);
		_onClickAction (this);
	}

	public void OnClickShowContentsButton()
	{
		_onShowDetailGacha (paramGachaData.LstGachaItemParam);
	}
}
