/*
 * Animates a reward icon from one screen point to another along a Hermite curve and then destroys
 * itself. Initialize picks the sprite by reward type and sets up the curve; Update moves the icon
 * each frame; OnDestroy triggers the matching status bar icon animation.
 */
using UnityEngine;

public class RewardParticleController : MonoBehaviour
{
	private Vector3 startVec;
	private Vector3 endVec;

	[SerializeField]
	private Sprite xpsprite;
	[SerializeField]
	private Sprite cashsprite;
	[SerializeField]
	private Sprite starsprite;
	[SerializeField]
	private Sprite staminasprite;
	[SerializeField]
	private Sprite questProjectSprite;
	[SerializeField]
	private Sprite dateProjectSprite;
	[SerializeField]
	private Sprite partyProjectSprite;
	[SerializeField]
	private Sprite eventProjectSprite;

	//vector調整用
	public float startVecPower = 1;
	public float endVecPower = 1;

	private Vector3 startPosition;
	private Vector3 endPosition;
	private Vector3 targetPosition;
	private float maxTime, currentTime;


	private System.Action onCompleteAction;
	private RectTransform rectTrans;

	private string type;

	/// <summary>
	/// Unrecognised types keep the prefab's sprite; a project reward with no active project
	/// destroys the object at once.
	/// </summary>
	public void Initialize(string type, Vector3 startPosition, Vector3 endPosition, System.Action action, float time = 1f)
	{
		this.type = type;
		UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
		switch (type)
		{
			case "cash":
				image.sprite = cashsprite;
				break;
			case "diamond":
				image.sprite = starsprite;
				break;
			case "xp":
				image.sprite = xpsprite;
				break;
			case "energy":
				image.sprite = staminasprite;
				break;
			case "project":
				{
					if (pellaNo.Objects.gtStaticComponent<pellaNo.Manager.gtProjectManager>.Instance.CurrentActiveProject != null)
					{
						switch (pellaNo.Objects.gtStaticComponent<pellaNo.Manager.gtProjectManager>.Instance.CurrentActiveProject.ProjectDefinition.Type)
						{
							// Help, quest and any unlisted project type share the quest sprite.
							case "help":
							case "quest":
							default:
								image.sprite = questProjectSprite;
								break;

							case "party":
								image.sprite = partyProjectSprite;
								break;
							case "date":
								image.sprite = dateProjectSprite;
								break;
							case "feature":
								image.sprite = eventProjectSprite;
								break;

						}
					}
					else
					{
						Destroy(gameObject);
						return;
					}
					break;
				}
		}
		image.SetNativeSize();
		rectTrans = GetComponent<RectTransform>();
		// A zero duration becomes one second, so Update never divides by zero.
		if (time == 0f)
		{
			maxTime = 1;
		}
		else
		{
			maxTime = time;
		}
		// Shifts by half the screen size so the screen centre becomes (0,0): on a 1080×1920
		// screen, point (540,960) maps to (0,0).
		this.startPosition = startPosition - new Vector3((float)Screen.width, (float)Screen.height) * 0.5f;
		rectTrans.localPosition = this.startPosition;
		this.endPosition = endPosition - new Vector3((float)Screen.width, (float)Screen.height) * 0.5f;

		// The start tangent is random within ±startVecPower on x and y; the end tangent points
		// from start to end, scaled by endVecPower.
		startVec = new Vector3(Random.Range(-startVecPower, startVecPower), Random.Range(-startVecPower, startVecPower), 0);
		endVec = (endPosition - startPosition).normalized * endVecPower;

		onCompleteAction = action;


	}

	void Update()
	{
		// The curve parameter runs from 0 toward 1; once elapsed time reaches maxTime the callback
		// runs and the object is destroyed.
		rectTrans.localPosition = HermiteCalculator.GetPointByHermite(this.startPosition, this.endPosition, startVec, endVec, currentTime / maxTime);
		currentTime += Time.deltaTime;
		if (currentTime >= maxTime)
		{
			if (onCompleteAction != null) onCompleteAction();
			Destroy(this.gameObject);
		}
	}



	/// <summary>
	/// Also runs when Initialize destroyed the object early.
	/// </summary>
	void OnDestroy()
	{
		HudController.GetInstance().PlayStatusBarIconAnimation(type);
	}
}
