/*
 * Switches a gift box button between normal and checked looks. Checked halves the alpha of the
 * button image and icon, disables the button and hides the icon. In both states the label is moved
 * to the given x position and keeps its y.
 */
using UnityEngine;
using UnityEngine.UI;
using Beltelio;

public class GiftBoxButtonView : MonoBehaviour {
   	[SerializeField]
    private Button button;

	[SerializeField]
	private Image icon;

	[SerializeField]
	private Text buttonText;

	static readonly Color originColor = new Color(1.0f,1.0f,1.0f,1f);
    static readonly Color checkedColor = new Color(1.0f,1.0f,1.0f,0.5f);

	public void SetButtonView(bool isChecked, string newString , int textPosX)
	{
        Color col = isChecked? checkedColor: originColor;

        button.image.color = col;
        button.enabled = !isChecked; // ボタンの操作禁止

        icon.color = col;
        icon.gameObject.SetActive(!isChecked); // アイコンの非表示

        buttonText.text = newString;
        Vector2 pos = buttonText.rectTransform.anchoredPosition;
        buttonText.rectTransform.anchoredPosition = new Vector2(textPosX ,pos.y);
	}
	
}
