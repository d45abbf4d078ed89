using UnityEngine;
using UnityEngine.UI;


public class ItemCategoryCheckMark : MonoBehaviour {
    public Sprite iconUnchecked = null;
    public Sprite iconChecked = null;
    

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Nothing happens when this object has no Image. False shows iconUnchecked, and true shows
	/// iconChecked.
	/// </summary>
	public void SetCheck(bool isCheck){
		Image img = this.gameObject.GetComponent<Image>();
		if(img != null){
			if(isCheck == false){
				img.sprite = iconUnchecked;
			}else{
				img.sprite = iconChecked;
			}
		}
	}
}
