/*
 * Popup that starts collapsed to zero scale, activates itself before showing, and deactivates when
 * its hide animation ends.
 */
using pellaNo;
using pellaNo.UI;
using UnityEngine;

public class OfferWallController : PopupDialogBase
{
	protected override void Awake()
	{
		base.Awake();
		this.transform.localScale = Vector3.zero;
	}
	
	public override void StartShowAnimation(float time = 0.5f)
	{
		this.gameObject.SetActive(true);
		base.StartShowAnimation(time);
	}
	
	protected override void DidHideAnimation()
	{
		this.gameObject.SetActive(false);
	}
}
