/*
 * Shows one task cost with a cash or stamina icon, and for energy costs counts the shown number
 * down by one per frame toward a target set by UpdateStatus.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskCostContentController : MonoBehaviour
{
	public Sprite staminaIcon;
	public Sprite cashIcon;

	public Image icon;

	public Text amountText;

	pellaNo.GameSystems.TaskCurrency currency;

	int currentAmount;
	int tempAmount;

	public void Initialize(string type, int amount, pellaNo.GameSystems.TaskCurrency currency, int totalAmount)
	{
		// icon
		if (type == "cash")
		{
			icon.sprite = cashIcon;
			icon.GetComponent<RectTransform>().anchoredPosition += Vector2.right * 10f;
		}
		else
		{
			icon.sprite = staminaIcon;
		}

		this.currency = currency;
		tempAmount = totalAmount;
		currentAmount = amount;

		// text
		amountText.text = amount.ToString();
		amountText.GetComponent<RectTransform>().sizeDelta = new Vector2(amountText.text.Length * 15f, 52f);
	}

	void Update()
	{
		// Energy
		if (tempAmount != currentAmount && currency.Name == "energy")
		{
			tempAmount -= 1;
			amountText.text = tempAmount.ToString();
		}
	}

	public void UpdateStatus(int total, int currentClickCount)
	{
		// The target is the per-click currency amount times the clicks left: Amount 5, total 3 and
		// 1 click give 10, and a display starting at 15 reaches it in five frames.
		currentAmount = currency.Amount * (total - currentClickCount);
	}
}
