/*
 * Shows a single shop item: Initialize builds the icon from the one given sprite name, such as a
 * drop-frame constant, and writes the price text unchanged.
 */
using UnityEngine;
using pellaNo;
using pellaNo.Rendering;
using pellaNo.UI;
using Holoville.HOTween.Core;
using UnityEngine.UI;

public class IAPContentItemController : MonoBehaviour
{
	public const string CASH_S = "cash1_drop_frame_1";
	public const string CASH_M = "cash2_drop_frame_1";
	public const string CASH_L = "cash3_drop_frame_1";
	public const string STAR_S = "yellowstar_drop_frame_1";
	public const string STAR_M = "bluestar_drop_frame_1";
	
	[SerializeField]
	private RenderableSprite icon;
	[SerializeField]
	private Text priceLabel;
	[SerializeField]
	private gtButton button;
	
	public void Initialize(string iconName, string price)
	{
		this.icon.Create(new string[]
		{
			iconName
		}, false, 1f, null, false);
		
		this.priceLabel.text = price;
	}
}
