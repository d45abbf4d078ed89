/*
 * Keeps an on/off flag, shows it by swapping the button sprite and sliding an icon between -15 and
 * 15 with an iTween value tween. A click flips the flag through SetState, or, if a callback is
 * set, only passes the current flag to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonSwichButton : MonoBehaviour
{
    private CommonSwichButtonCallBack buttonCallBack;

    [SerializeField]
    private Button btn;
    [SerializeField]
    private Image swichIcon;
  
    public Action<bool> OnToggleEvent;
    [SerializeField]
    private bool isOn = true;

    public delegate void CommonSwichButtonCallBack(bool oldIsOn);

    public void SetState(bool _isOn )
    {
    	
    	// Setting the same value returns early, so no event fires and no tween restarts.
    	if (isOn == _isOn)
    		return;
    	
    	
    	isOn = _isOn;
    	if (OnToggleEvent != null)
    		OnToggleEvent.Invoke (isOn);
    	UpdateUI ();
    }
    
    
    
    public void UpdateUI()
    {
    	
    	if (isOn)
    	{
    	    btn.image.sprite = btn.spriteState.pressedSprite;
    	    
    	     // Stopping the named tween first keeps a quick second toggle from running two tweens
    	     // at once.
    	     iTween.StopByName(this.gameObject,"UpdateUI");
			 iTween.ValueTo (this.gameObject, iTween.Hash ("name","UpdateUI","from", -15f, "to", 15f, "time", 0.1f,
				"onupdate", "UpdatePosition"));
    	
    	
		}else
		{
		    iTween.StopByName(this.gameObject,"UpdateUI");
			iTween.ValueTo (this.gameObject, iTween.Hash ("name","UpdateUI","from", 15f, "to", -15f, "time", 0.1f,
				"onupdate", "UpdatePosition"));
			
		    btn.image.sprite = btn.spriteState.disabledSprite;
		
		}
    	
    }
    
    void UpdatePosition(float value)
	{
		// iTween calls this each frame with the tweened x value; y stays at 1.
		swichIcon.rectTransform.anchoredPosition = new Vector2 (value, 1);
	}
    
    public void SwichState()
    {
    	SetState (!isOn);
    }
    
    public void OnClickButton()
    {
      if (buttonCallBack!=null)
      {
        // The click leaves the flag unchanged here; the callback gets the state before any change.
        buttonCallBack.Invoke (isOn);
      }else
      {
      	SwichState();
      }
    }

    public bool GetIsOn()
    {
        return isOn;
    }

    public void SetButtonCallBack(CommonSwichButtonCallBack callBack )
    {
      buttonCallBack = callBack;
    }
}
