/*
 * Maps a currency type string to one of the inspector-set sprites and can put it on the attached
 * Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyThumb : MonoBehaviour
{
	[SerializeField]
	private Sprite[] currrncyArray;
	
	public Image currrncyImage;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	// 複数つないだ時用
	public void SetThumb(string itemType)
	{
		currrncyImage.sprite = GetThumb(itemType);
	}
	
	// 単体で調整したいときは外部からgameObject持ってきちゃいます
	public Sprite GetThumb(string itemType)
	{
		// 昇順でSpriteを入れてます
		switch(@itemType)
		{
			// The array order must be xp, energy, cash, diamond, fans; an unknown type returns
			// null, which SetThumb assigns as it is.
			case "xp":
				return currrncyArray[0];
			case "energy":
				return currrncyArray[1];
			case "cash":
				return currrncyArray[2];
			case "diamond":
				return currrncyArray[3];
			case "fans":
				return currrncyArray[4];
				
			default:
				return null;
		}
	}
}
