/*
 * Overlay shown during a gacha animation. It shows a skip button, then a next button, and stores
 * the result data and callbacks passed to ShowTopViewWithData. The expected order is
 * ShowTopViewWithData, then ShowNextButton when the animation ends, then OnClickNext. OnClickNext
 * builds the result popup once, from a normal or premium prefab, and passes it this class's
 * wrappers. Each wrapper clears its stored callback after calling it, so every caller action runs
 * at most once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaAnimeTopLayoutController : MonoBehaviour
{
    [SerializeField]private Button btnNext;
    [SerializeField]private Button btnSkip;
    
	[SerializeField]
	private GameObject gachaResultPopupPrefab;
	[SerializeField]
	private GameObject gachaPremiumResultPopupPrefab;
	
	[SerializeField]
	private GameObject parent;
	
	private GachaResultPopupController gachaResultPopupCtrl;

    private Action _onClickSkip;
    private Action _onClickBack;
    private Action _onClickGotoCustomization;
    private Action _onClickContinue;
    //param image
    private string _rarity;
	private bool _isPackage;
    private Sprite _image;
	private Sprite[] _images;
    private string _itemName;

    private void Awake()
    {
        // Starts in the skip state until ShowNextButton swaps the buttons.
        btnNext.gameObject.SetActive(false);
        btnSkip.gameObject.SetActive(true);
    }

    /// <summary>
    /// images is used only when isPackage is true; the single image and item name are used
    /// otherwise.
    /// </summary>
    public void ShowTopViewWithData(string rarity, Sprite image,string itemName,Action onClickSkip,Action onClickBack,Action onClickGotoCustomization,Action onClickContinue,bool isPackage = false ,Sprite[] images = null)
    {
        _rarity = rarity;
        _image = image;
		_images = images;
        _itemName = itemName;
		_isPackage = isPackage;
        _onClickSkip = onClickSkip;
        _onClickBack = onClickBack;
        _onClickGotoCustomization = onClickGotoCustomization;
        _onClickContinue = onClickContinue;
		
		btnNext.gameObject.SetActive(false);
		btnSkip.gameObject.SetActive(true);
    }

    public void ShowNextButton()
    {
        btnNext.gameObject.SetActive(true);
        btnSkip.gameObject.SetActive(false);
    }

    public void OnClickSkip()
    {
		// The button is hidden before the callback runs, and the callback is cleared, so repeated
		// taps cannot skip twice.
		btnSkip.gameObject.SetActive(false);
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        if (_onClickSkip != null)
        {
            _onClickSkip();
            _onClickSkip = null;
        }
    }

    
    public void OnClickNext()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // The popup is created only once, and the prefab is chosen by _isPackage at that moment;
        // later calls reuse the same popup.
        if(gachaResultPopupCtrl == null)
        {
			if(!_isPackage){
				GameObject gachaResultPopupObj = HudController.GetInstance().CreateObject(gachaResultPopupPrefab, parent, Vector3.zero);
				gachaResultPopupCtrl = gachaResultPopupObj.GetComponent<GachaResultPopupController>();
			}else{
				GameObject gachaResultPopupObj = HudController.GetInstance().CreateObject(gachaPremiumResultPopupPrefab, parent, Vector3.zero);
				gachaResultPopupCtrl = gachaResultPopupObj.GetComponent<GachaResultPopupController>();
			}
        }
		
		if(!_isPackage){
        	// The popup gets the private wrappers rather than the stored actions, so each caller
        	// callback can still fire only once.
        	gachaResultPopupCtrl.ShowNormalPopupWithData(_rarity, _image, _itemName, OnClickBack, OnClickGotoCustomization, OnClickContinue);
		}else{
			gachaResultPopupCtrl.ShowPremiumPopupWithData(_rarity,_images, OnClickBack, OnClickGotoCustomization, OnClickContinue);
		}
    }

    /// <summary>
    /// Runs when the popup's back action is used; the callback is cleared after its first call.
    /// </summary>
    void OnClickBack()
    {
        if (_onClickBack != null)
        {
            _onClickBack();
            _onClickBack = null;
        }
    }

    void OnClickGotoCustomization()
    {
        if (_onClickGotoCustomization != null)
        {
            _onClickGotoCustomization();
            _onClickGotoCustomization = null;
        }
    }

    void OnClickContinue()
    {
        if (_onClickContinue != null)
        {
            _onClickContinue();
            _onClickContinue = null;
        }
    }
}
