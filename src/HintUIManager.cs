/*
 * Stacks hint popups vertically on a persistent "hintUI" canvas, spawning one copy of the object
 * given to SetQuestUiObject for each ShowHint call. Initialize must run before ShowHint, because
 * new hints are parented under the canvas that Initialize finds. Each entry in m_hints pairs the
 * spawned object with its display component and data, and list order is top-to-bottom order.
 * Touching a hint toggles it open or closed, and RefreshPosition then tweens every hint to a Y
 * built from the heights above it.
 */
using UnityEngine;
using pellaNo;
using pellaNo.UI;
using pellaNo.UI.Input;
using pellaNo.Objects;
using System.Collections.Generic;
using pellaNo.Manager;
using pellaNo.Tools;

using KWorld.Module.Ads;
using KWorld.Account;

public class HintUIManager : gtSingleton<HintUIManager> {

	/// <summary>
	/// Y offset of the first hint below the canvas top edge, also added as a gap when ShowHint
	/// appends below the last hint.
	/// </summary>
	private const float panelTop = -80.0f;
	private const float uiPadding = 10f;

	private GameObject m_hintUIObject;
	private gtCanvas m_hintUICanvas;

	private bool m_uiObjSet;
	private bool m_initialized;

	/// <summary>
	/// Ordered top to bottom: index 0 is the topmost hint and the one HiddenHint removes for a
	/// negative index.
	/// </summary>
	private List<HintItem> m_hints = new List<HintItem>();

	class HintItem
	{
		public GameObject hintItem;
		public ExampleHintUIObject hintDisplayObject;
		public HintData hintData;
	}

	public void SetQuestUiObject(GameObject objectForUi)
	{
		// Only the first non-null object is kept and later calls are ignored; until one is set,
		// ShowHint does nothing.
		if (objectForUi == null || m_uiObjSet)
		{
			return;
		}

		m_hintUIObject = objectForUi;

		m_uiObjSet = true;
	}

	public void Initialize() {
		// Guarded so repeated calls don't redo the canvas setup or call CheckStartHint again.
		if(m_initialized) return;

		m_hintUICanvas = GameObject.Find("hintUI").GetComponent<gtCanvas>();
		m_hintUICanvas.keepOnSceneChange = true;
		m_hintUICanvas.canvas.sortingOrder = -1;
		m_hintUICanvas.Start();

		HintDataManager.instance.CheckStartHint();

		m_initialized = true;
	}

	//-----------------------------------------------------------------------------------------------------------

	//生成
	public void ShowHint(string hintText)
	{
		if (m_hintUIObject == null)
		{
			return;
		}
		HintItem tempHint = new HintItem();
		// hintを生成
		tempHint.hintItem = Object.Instantiate( m_hintUIObject );
		tempHint.hintItem.transform.SetParent( m_hintUICanvas.transform, false );

		// hit下に移動に移動させる
		// 移動させるhintが無ければ一番上へ
		if (m_hints.Count == 0)
		{
			//位置を設定
			//一番上に吹き出してくるので、決め打ちで吹き出しの高さRectに変更する
			tempHint.hintItem.transform.localPosition = Reposition(new Vector3(15, panelTop, 0));
		}
		//あるなら一番下に移動
		else
		{
			// The new hint goes below the current last one: that hint's Y minus its background
			// height, plus panelTop as a further gap; a last hint at -80 with height 120 gives -80
			// - 120 - 80 = -280. Only X is passed through Reposition here.
			float newY = m_hints[m_hints.Count - 1].hintItem.transform.localPosition.y - m_hints[m_hints.Count - 1].hintDisplayObject.background.Dimensions.y + panelTop;
			Vector2 pos = Reposition(new Vector3( 15, 0 ));
			tempHint.hintItem.transform.localPosition = new Vector3 ( pos.x, newY, 0 );
		}
		//UIのデータと名前の設定
		HintData hintData = new HintData();
		hintData.hintText = hintText;

		tempHint.hintDisplayObject = tempHint.hintItem.GetComponent<ExampleHintUIObject>();
		tempHint.hintDisplayObject.StartUp( hintData );
		// Touch Down events on the hint go to HintNodeTouched, which finds the hint by comparing
		// the event target with hintItem.
		tempHint.hintDisplayObject.AddCallback( ETouchEvent_Type.Down, HintNodeTouched );
		tempHint.hintData = hintData;

		m_hints.Add( tempHint );

		gtGameManager.instance.MarkForSave(false);

		AllInfoUIManager.RefreshPosition ();

	}

	public void HiddenHint (int removeIdx) {
		//消す
		if(m_hints.Count > 0) {
			// Any negative index removes the topmost hint; a non-negative index must lie within
			// m_hints.
			if(removeIdx < 0) {
				Destroy(m_hints[0].hintItem);
				m_hints.RemoveAt(0);
			}
			else {
				Destroy(m_hints[removeIdx].hintItem);
				m_hints.RemoveAt(removeIdx);
			}
		}
	}

	public float GetAllHintDisplayHeight()
	{
		float height = 0;

		for(int i = 0; i < m_hints.Count; i++)
		{
			HintItem hint = m_hints[i];

			// uiPadding is subtracted once for each hint after the first, so three hints of height
			// 100 give 300 - 20 = 280.
			if(i != 0)
			{
				height -= uiPadding;
			}
			if (hint != null)
			{
				height += hint.hintDisplayObject.GetUiHeight();
			}
		}

		return height;
	}

	//チュートリアル後・タイムアウト後の後片付けのみ
	public void OutsideCleanup () {
		// Destroys every hint but keeps the canvas and the stored prefab, so ShowHint can be used
		// again without calling Initialize.
		for(int i = 0; i < m_hints.Count; i++)
		{
			if(m_hints[i].hintItem != null) {
				Destroy( m_hints[i].hintDisplayObject.gameObject );
				Destroy( m_hints[i].hintItem.gameObject );
			}
		}

		m_hints.Clear();
	}

	// 破棄
	protected override void Cleanup()
	{
		//HintUI消す
		for(int i = 0; i < m_hints.Count; i++)
		{
			if(m_hints[i].hintItem != null) {
				Destroy( m_hints[i].hintDisplayObject.gameObject );
				Destroy( m_hints[i].hintItem.gameObject );
			}
		}

		m_hints.Clear();
		// Unlike OutsideCleanup, this also destroys the canvas before the base cleanup runs.
		Destroy ( m_hintUICanvas.gameObject);
		base.Cleanup();
	}

	public void HideAllHint () {
		for(int i = 0; i < m_hints.Count; i++)
		{
			// Only open hints are closed; hints in any other state are left as they are.
			if(m_hints[i].hintDisplayObject.CurrentState == HintUIState.Open)
			{
				m_hints[i].hintDisplayObject.CloseBox( true );

			}
		}
	}

	private void HintNodeTouched( gtEvent pEvent )
	{
		gtTouchEvent e = (gtTouchEvent)pEvent;
		for(int i = 0; i < m_hints.Count; i++)
		{
			if(object.ReferenceEquals(e.Target, m_hints[i].hintItem))
			{
				if(m_hints[i].hintDisplayObject.CurrentState == HintUIState.Closed)
				{
					m_hints[i].hintDisplayObject.OpenBox( true );
				}
				else if(m_hints[i].hintDisplayObject.CurrentState == HintUIState.Open)
				{
					m_hints[i].hintDisplayObject.CloseBox( true );
				}
			}
		}
		// Opening or closing changes a hint's height, so the whole stack is repositioned
		// afterwards.
		RefreshPosition();
	}

	/// <summary>
	/// UIの左端とHintUIの左上が重なるように合わせる
	/// </summary>
	/// <param name="vector">Vector.</param>

	private Vector2 Reposition(Vector2 vector){
		//左に移動する　Pivot (0.5f, 0.5f)
		vector.x -= m_hintUICanvas.Dimensions.x/2;
		// With the canvas pivot at its centre, subtracting half the width and adding half the
		// height turns an offset from the top-left corner into a centre-relative position; on an
		// 800x600 canvas, (15, -80) becomes (-385, 220).
		vector.y += m_hintUICanvas.Dimensions.y/2;

		return vector;
	}

	/// <summary>
	/// 各コマンドの位置を調整する
	/// </summary>
	public void RefreshPosition()
	{
		float height = panelTop;

		for(int i = 0; i < m_hints.Count; i++)
		{
			HintItem hint = m_hints[i];

			Vector3 newPos;
			Vector2 pos = Reposition(new Vector2(15, height));
			newPos = new Vector3( pos.x, pos.y, 0 );

			// Only Y is tweened, with ease in-out; X stays where the hint was placed when it was
			// spawned.
			gtTweener.AddTween(hint.hintDisplayObject.uiObjectRoot, 400, gtTweener.EProgressStyle.EaseInOut, true).TweenY(newPos.y, true);

			// The next hint starts lower by this hint's height minus uiPadding; starting at -80
			// with height 100, the next target is -80 - 90 = -170.
			height -= hint.hintDisplayObject.GetUiHeight() - uiPadding;
		}

	}
}
