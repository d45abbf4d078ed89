using UnityEngine;

/// <summary>
/// The HUD layer popups are created under (reached through Instance), with a touch shield that
/// blocks taps for a moment, e.g. against a second tap while a button's action is starting.
/// </summary>
public class PopupHudBase : MonoBehaviour
{
	public static PopupHudBase Instance { get; private set; }

	[SerializeField]
	private GameObject shield;

	/// <summary>
	/// Seconds the shield stays up after ShowShield.
	/// </summary>
	[SerializeField]
	private float shieldTime = 0.5f;

	private void Awake()
	{
		Instance = this;
		shield.SetActive(false);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Raises the shield; another call while it is up restarts its time.
	/// </summary>
	public void ShowShield()
	{
		CancelInvoke("HideShield");
		shield.SetActive(true);
		Invoke("HideShield", shieldTime);
	}

	private void HideShield()
	{
		shield.SetActive(false);
	}
}
