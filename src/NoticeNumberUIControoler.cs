using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Badge with a count (news, gifts, cart items); hidden while the count is zero.
/// </summary>
public class NoticeNumberUIControoler : MonoBehaviour
{
	[SerializeField]
	private GameObject baseObject;

	[SerializeField]
	private Text numberText;

	public void SetNumber(int number)
	{
		numberText.text = number.ToString();
		baseObject.SetActive(number > 0);
	}
}
