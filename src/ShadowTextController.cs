/*
 * Writes the same string to a text and its shadow copy so they stay in sync.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShadowTextController : MonoBehaviour
{
	[SerializeField]
	private Text main;
	[SerializeField]
	private Text shadow;

	public void InitText(string text)
	{
		main.text = text;
		shadow.text = text;
	}

}
