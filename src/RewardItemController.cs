/*
 * Sets a reward's label text and reports the item's width as the icon's width plus the text's
 * width, which the quest clear popup uses to lay rewards out in a row.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemController : MonoBehaviour {

	[SerializeField] private Image _imgIcon;
	[SerializeField] private Text _txt;

	public float widhOfItem;
	
	public void SetInfo(string content)
	{
		_txt.text = content; 
	}

	public float GetWidhOfReward()
	{
		widhOfItem = _imgIcon.rectTransform.rect.width + _txt.rectTransform.rect.width;
		return widhOfItem;
	}
}
