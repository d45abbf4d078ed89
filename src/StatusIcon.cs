using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Currency icon (coin, energy or diamond) chosen by the currency's type name.
/// </summary>
public class StatusIcon : MonoBehaviour
{
	/// <summary>
	/// Type names SetIcon takes, as used by the shop data ("cash", "diamond").
	/// </summary>
	public static class IconType
	{
		public const string ICON_COIN_CASH = "cash";
		public const string ICON_DIAMOND = "diamond";
	}

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Sprite cashSprite;

	[SerializeField]
	private Sprite energySprite;

	[SerializeField]
	private Sprite diamondSprite;

	/// <summary>
	/// "cash", "energy" or "diamond"; any other name leaves the icon as it is.
	/// </summary>
	public void SetIcon(string type)
	{
		switch (type)
		{
		case "cash":
			iconImage.sprite = cashSprite;
			break;
		case "energy":
			iconImage.sprite = energySprite;
			break;
		case "diamond":
			iconImage.sprite = diamondSprite;
			break;
		}
	}
}
