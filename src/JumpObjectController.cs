using UnityEngine;

/// <summary>
/// Scene object that jumps when tapped. Chats disable its touch for a moment when they open and
/// close, so the tap that works the chat does not make it jump.
/// </summary>
public class JumpObjectController : MonoBehaviour
{
	[SerializeField]
	private float jumpHeight = 20f;

	[SerializeField]
	private float jumpTime = 0.3f;

	/// <summary>
	/// Seconds touch stays off after DisableTouch.
	/// </summary>
	[SerializeField]
	private float disableTouchTime = 0.5f;

	private bool isTouchEnabled = true;

	public void DisableTouch()
	{
		isTouchEnabled = false;
		CancelInvoke("EnableTouch");
		Invoke("EnableTouch", disableTouchTime);
	}

	private void EnableTouch()
	{
		isTouchEnabled = true;
	}

	public void OnClick()
	{
		// No jumping while a character is talking.
		if (!isTouchEnabled || KwGameManager.GetInstance().IsCharacterTalking)
		{
			return;
		}
		KwAudioManager.GetInstance().PlayAudioByName("object_pop");
		iTween.ShakePosition(gameObject, iTween.Hash("y", jumpHeight, "time", jumpTime, "islocal", true));
	}
}
