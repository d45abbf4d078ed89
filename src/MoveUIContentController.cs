/*
 * Shows one travel destination entry and performs the trip when it is clicked. Initialize picks an
 * icon from the destination's travel method. It then either locks the entry behind the player
 * level or shows its coin cost. OnClick then refuses a locked entry, travels for free, charges
 * cash before travelling, or shows a shortage dialog.
 */
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine;
using UnityEngine.UI;

public class MoveUIContentController : MonoBehaviour
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Text targetLocation;

	[SerializeField]
	private Image costIcon;

	[SerializeField]
	private Text cost;

	[SerializeField]
	private Image bg;

	[SerializeField]
	private Sprite airplaneIcon;

	[SerializeField]
	private Sprite bulletTrainIcon;

	[SerializeField]
	private Sprite busIcon;

	[SerializeField]
	private Sprite trainIcon;

	[SerializeField]
	private Sprite lockIcon;

	[SerializeField]
	private Sprite entranceIcon;

	[SerializeField]
	private Sprite eventIcon;

	[SerializeField]
	private Sprite dateIcon;

	[SerializeField]
	private Sprite minigameIcon;

	private int costAmouont;

	private KwMapData targetMapData;

	private bool locked;

	public void Initialize(KwMapData data, int cost)
	{
		this.targetMapData = data;
		this.targetLocation.text = data.name;
		// A way2go value not listed here leaves the icon sprite as set in the prefab.
		switch (data.way2go)
		{
		case "subway":
			this.icon.sprite = this.trainIcon;
			break;
		case "bus":
			this.icon.sprite = this.busIcon;
			break;
		case "airplane":
			this.icon.sprite = this.airplaneIcon;
			break;
		case "express":
			this.icon.sprite = this.bulletTrainIcon;
			break;
		case "entrance":
			this.icon.sprite = this.entranceIcon;
			break;
		case "event":
			this.icon.sprite = this.eventIcon;
			break;
		case "date":
			this.icon.sprite = this.dateIcon;
			break;
		case "minigame":
			this.icon.sprite = this.minigameIcon;
			break;
		}
		// The entry is locked when the destination level exceeds the player's level. The cost
		// label then shows the level, e.g. "Lv5", beside a lock icon, and the whole entry is drawn
		// in transparent colors.
		if (data.level > KwGameManager.GetInstance().PlayerInfo.Level)
		{
			this.cost.text = "Lv" + data.level.ToString();
			this.costIcon.sprite = this.lockIcon;
			this.icon.color = AppUtility.TransparentImageColor;
			this.costIcon.color = AppUtility.TransparentImageColor;
			this.bg.color = AppUtility.TransparentImageColor;
			this.targetLocation.color = AppUtility.TransparentTextColor;
			this.cost.color = AppUtility.TransparentTextColor;
			this.locked = true;
		}
		else
		{
			// A zero cost hides the cost label and its icon.
			if (cost != 0)
			{
				this.cost.enabled = true;
				this.costIcon.enabled = true;
				this.cost.text = cost.ToString();
				this.costAmouont = cost;
			}
			else
			{
				this.cost.enabled = false;
				this.costIcon.enabled = false;
			}
			this.locked = false;
		}
	}

	public void OnClick()
	{
		if (this.locked)
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_negative");
			return;
		}
		if (this.costAmouont == 0)
		{
			this.PlayButtonSound();
			// Gives the game manager an action that shows the top and bottom HUD again.
			KwGameManager.GetInstance().InitPreSceneChangeAction(delegate
			{
				HudController.GetInstance().ShowTopHud();
				HudController.GetInstance().ShowBottomHud();
			});
			// For mini-game destinations, the map name is stored on the project manager before the
			// scene load.
			if (this.targetMapData.way2go == "minigame")
			{
				gtStaticComponent<gtProjectManager>.Instance.tempProjectDefinitionNameForSceneLoad = this.targetMapData.name;
			}
			gtGameManager.StartSceneTransition(this.targetMapData.scene_name, null, true);
			return;
		}
		// Paid trips check cash, subtract the cost from the player's coins here, and also pass it
		// as a cash Cost to the scene transition.
		if (gtGameManager.instance.CheckCost(gtHelpers.Hash("cash"), this.costAmouont))
		{
			this.PlayButtonSound();
			KwGameManager.GetInstance().InitPreSceneChangeAction(delegate
			{
				HudController.GetInstance().ShowTopHud();
				HudController.GetInstance().ShowBottomHud();
			});
			Cost cost = new Cost();
			cost.amount = this.costAmouont;
			cost.costType = "cash";
			Cost[] costs = new Cost[]
			{
				cost
			};
			KwGameManager.Instance.PlayerInfo.Coin -= this.costAmouont;
			if (this.targetMapData.way2go == "minigame")
			{
				gtStaticComponent<gtProjectManager>.Instance.tempProjectDefinitionNameForSceneLoad = this.targetMapData.name;
			}
			gtGameManager.StartSceneTransition(this.targetMapData.scene_name, costs, true);
		}
		else
		{
			// When cash is short, a message dialog appears and no scene change starts.
			HudController.GetInstance().ShowModalDialog("確認", "コインが不足しています", null, null, "はい");
		}
	}

	private void PlayButtonSound()
	{
		// Only four way2go values play a move sound, and subway and express share one. Any other
		// value, including null, plays nothing.
		string way2go = this.targetMapData.way2go;
		if (way2go != null)
		{
			if (way2go == "subway")
			{
				KwAudioManager.GetInstance().PlayAudioByName("move_train");
				return;
			}
			if (way2go == "bus")
			{
				KwAudioManager.GetInstance().PlayAudioByName("move_car");
				return;
			}
			if (way2go == "airplane")
			{
				KwAudioManager.GetInstance().PlayAudioByName("move_plain");
				return;
			}
			if (way2go == "express")
			{
				KwAudioManager.GetInstance().PlayAudioByName("move_train");
				return;
			}
		}
	}
}
