/*
 * Quest screen with goal and trophy tabs that share one grid under contentTop. Initialize opens
 * the goal tab. Each tab click sets the grid cell height, restyles both tabs, clears the grid and
 * fills it with 20 copies of that tab's prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestHudController : HudControllerBase {
	
	//各ゴール/トロフィーコントローラー
	[SerializeField] Transform contentTop;
	[SerializeField] GoalContentsController goalContentPrefab;
	[SerializeField] AchievementsContentsController achievementsContentPrefab;
	
	
	[SerializeField] GridLayoutGroup grid;
	[SerializeField] GameObject goalTab;
	[SerializeField] GameObject achievementsTab;
	
	public Color32 enableTextColor;
	public Color32 disableTextColor;

	/// <summary>
	/// ゴールのサイズ
	/// </summary>
	public float goalContentGridHeight = 120f;
	
	/// <summary>
	/// トロフィーのサイズ
	/// </summary>
	public float achievementContentGridHeight = 120f;
	
	public override void Initialize() {
		OnClickGoalTabButton();
	}
	
	#region Input
	public void OnClickGoalTabButton() {
		grid.cellSize = new Vector2(grid.cellSize.x, goalContentGridHeight);
		EnableGoalTabButton();
		InitializeGoal();
	}
	
	public void OnClickAchievementsTabButton() {
		grid.cellSize = new Vector2(grid.cellSize.x, achievementContentGridHeight);
		EnableAchievementsTabButton();
		InitializeAchievements();
	}
	
	/// <summary>
	/// ゴールタブ選択時タブの色替え
	/// </summary>
	public void EnableGoalTabButton() {
		// The selected tab takes its Button's pressed sprite and the enable color, and the other
		// tab takes its disabled sprite and the disable color; neither Button's own interactable
		// state changes.
		goalTab.GetComponent<Image>().sprite = goalTab.GetComponent<Button>().spriteState.pressedSprite;
		goalTab.GetComponentInChildren<Text>().color = enableTextColor;
		achievementsTab.GetComponent<Image>().sprite = achievementsTab.GetComponent<Button>().spriteState.disabledSprite;	// 無理矢理
		achievementsTab.GetComponentInChildren<Text>().color = disableTextColor;
	}
	
	/// <summary>
	/// トロフィータブ選択時タブの色替え
	/// </summary>
	public void EnableAchievementsTabButton() {
		goalTab.GetComponent<Image>().sprite = goalTab.GetComponent<Button>().spriteState.disabledSprite;	// 無理矢理
		goalTab.GetComponentInChildren<Text>().color = disableTextColor;
		achievementsTab.GetComponent<Image>().sprite = achievementsTab.GetComponent<Button>().spriteState.pressedSprite;
		achievementsTab.GetComponentInChildren<Text>().color = enableTextColor;
		
	}
	
	#endregion
	
	/// <summary>
	/// 現在コンテンツを削除
	/// </summary>
	void RemoveCurrentContents(){
		// GetComponentsInChildren includes contentTop itself, which the check skips, and it also
		// lists nested children, which are destroyed too. Destroy is deferred to the end of the
		// frame, so the old items are still in the grid when the new ones are added.
		Transform[] children = contentTop.GetComponentsInChildren<Transform>();
		for(int i = 0; i < children.Length; i++){
			if(children[i] != contentTop) {
				Destroy(children[i].gameObject);
			}
		}
	}
	
	
	
	/// <summary>
	/// ゴールを初期化
	/// </summary>
	public void InitializeGoal() {
		RemoveCurrentContents();
		
		DebugInitializeGoal();
	}
	
	/// <summary>
	/// トロフィーを初期化
	/// </summary>
	public void InitializeAchievements() {
		RemoveCurrentContents();
		
		DebugInitializeAchievements();
	}
	
		

	
	/// <summary>
	/// Debug
	/// ゴール
	/// </summary>
	void DebugInitializeGoal(){
		for(int i = 0; i < 20; i++){
			GameObject obj = (GameObject)Instantiate(goalContentPrefab.gameObject);
			// Passing false keeps the prefab's local transform, so the grid layout sizes and
			// places the item.
			obj.transform.SetParent(contentTop, false);
		}
	}
	
	/// <summary>
	/// Debug
	/// トロフィー
	/// </summary>
	void DebugInitializeAchievements() {
		for(int i = 0; i < 20; i++){
			GameObject obj = (GameObject)Instantiate(achievementsContentPrefab.gameObject);
			obj.transform.SetParent(contentTop, false);
		}
	}
	
}
