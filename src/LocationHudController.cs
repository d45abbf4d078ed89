/*
 * Sliding HUD label for the current location; the background width follows the text.
 */
using pellaNo.UI;
using pellaNo;
using pellaNo.Manager;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LocationHudController : HudControllerBase
{
	// Reference
	public gtUIText locationText;
	public RectTransform bgSpriteTransform;

	// Parameter
	public float minWidth = 137.2f;

	protected override void Awake()
	{
		defaultLocalPosition = this.transform.localPosition;
	}
	
	public void ChangeLocationName(string locationName)
	{
		if(this.locationText.text != null)
		{
			this.locationText.SetText(locationName);
		}
		// Width is 80 plus 1.5 times the text's preferred width, e.g. 100 gives 230; height stays
		// 110.
		this.bgSpriteTransform.sizeDelta = new Vector2(80f + this.locationText.text.preferredWidth * 1.5f, 110f);
	}
}
