/*
 * Swaps a sibling Image's sprite between the enabled and disabled sprite; Awake applies the
 * serialized state, so an Image must be on the same object.
 */
using pellaNo.UI;
using UnityEngine;

public class KwButtonBgSwitcher : MonoBehaviour
{
	private UnityEngine.UI.Image buttonImage;

	public Sprite enableSprite;
	public Sprite disableSprite;
	public bool enable;
	
	private void Awake()
	{
		this.buttonImage = base.GetComponent<UnityEngine.UI.Image>();
		this.buttonImage.sprite = (this.enable ? enableSprite : disableSprite);
	}
	
	public void Toggle()
	{
		enable = !enable;
		this.buttonImage.sprite = (this.enable ? enableSprite : disableSprite);
	}
}
