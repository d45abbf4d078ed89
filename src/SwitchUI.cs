/*
 * Shows one of two objects according to a Toggle on the same GameObject; Start applies its initial
 * isOn, and OnChenged applies later values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchUI : MonoBehaviour {

	public GameObject EnableShowObj;
	public GameObject DisableShowObj;

	protected void Start(){
		Toggle toggle = gameObject.GetComponent<Toggle>();
		changeSwitch(toggle.isOn);
	}


	protected void changeSwitch(bool enable){
		EnableShowObj.SetActive(enable);
		DisableShowObj.SetActive(!enable);
	}

	protected void OnChenged(bool enable){
		changeSwitch(enable);
	}
}
