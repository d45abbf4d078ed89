// ==================================================
// 描述：画面滑动挥动与点击事件处理模块
// ==================================================
using UnityEngine;
using UnityEngine.UI;
// ==================================================

public class FlickContentUI : MonoBehaviour {
	/// <summary>
	/// This transform is moved by dragging and tweened or placed when a page is set. HandleTouch
	/// passes it to every callback as content.
	/// </summary>
	[SerializeField]private Transform flickContent = null;

	private Vector2 touchPos;
	//是否已触碰，鼠标按下或触碰屏幕
	private bool isTouch;
	private TouchPhase touchPhase;

	/// <summary>
	/// Set when a press starts, meaning the previous phase was Canceled. deltaDragPosition measures
	/// the whole drag from this point.
	/// </summary>
	private Vector3 firstMousePosition;
	/// <summary>
	/// The mouse position at the previous DoTouchEvent call, used to compute the per-frame
	/// deltaPosition.
	/// </summary>
	private Vector3 lastMousePosition;

	// 預設的位置
	private bool everSetDefalutPosition = false;
	/// <summary>
	/// The local position captured once, used as the base of every tween target in SetNewPage.
	/// </summary>
	private Vector3 defalutPosition;
	/// <summary>
	/// Always zero. It is the base anchoredPosition when SetNewPage moves directly.
	/// </summary>
	private Vector2 defalutPosition2;

	// 拖曳滑動圖片時呼叫的 callback。預設會移動顯示的內容
	public delegate void OnDragContentCallBack(Transform content, TouchUIData touch);
	private OnDragContentCallBack dragContentCallBack;

	// 滑動圖片後呼叫的 callback。若沒呼叫預設，切換顯示的內容以實現翻頁
	public delegate void OnFlickContentCallBack(Transform content, TouchUIData touch, int pageChange);
	private OnFlickContentCallBack flickContentCallBack;

	// 滑動新增的功能：swipe.目前是跟flick用一樣的邏輯（不能只放單指，不能移動太久之後放）
	public delegate void OnSwipeContentCallBack(Transform content, TouchUIData touch, int pageChange);
	private OnSwipeContentCallBack swipeContentCallBack;

	// 點擊滑動開啟元件時呼叫的 callback，用來切換元件的顯示狀態
	public delegate void OnFlickMouseDownCallBack(bool isMouseDown, bool isFlicked);
	/// <summary>
	/// Null by default, so mouse down and up are reported only once an owner sets it.
	/// </summary>
	private OnFlickMouseDownCallBack mouseDownCallBack;

	//当前第几页
	private int nowPage;
	//总页数
	private int maxPage;

	//每页的间隔
	private float pageDistance;
	//第一页的起始位置
	private float pageStartPos;

	//是否已按下鼠标
	private bool mouseDown;
	//是否已滑动画面改变过页数
	private bool flicked;

	// 是否開啟滑動change page的功能
	private bool enableFlick = true;
	// 滑動change page的長度
	private float flickTriggerLength = 20;

	// 是否開啟swipe的功能
	private bool enableSwipe = true;
	// swipe的長度。預設100
	private float swipeTriggerLength = 100;

	// 上一次的觸碰狀態
	private TouchPhase lastTouchPrase = TouchPhase.Canceled;

	/// <summary>
	/// The defaults are installed here. Passing null to a setter disables that behaviour, because
	/// HandleTouch checks each callback for null.
	/// </summary>
	void Awake() {
		dragContentCallBack = OnDefaultDragContentCallBack;
		flickContentCallBack = OnDefaultFlickContentCallBack;
		swipeContentCallBack = OnDefaultSwipeContentCallBack;

		mouseDown = false;
		flicked = false;
	}

	/// <summary>
	/// An earlier external call to SetDefalutPosition wins, because the guard lets only the first
	/// call capture the position.
	/// </summary>
	void Start() {
		SetDefalutPosition();
	}

	void Update() {
		CheckTouchEvent();
	}

	/// <summary>
	/// 设置初始位置
	/// </summary>
	public void SetDefalutPosition() {
		if (!everSetDefalutPosition) {
			defalutPosition = flickContent.transform.localPosition;
			defalutPosition2 = new Vector2(0,0);
			everSetDefalutPosition = true;
		}
	}

	/// <summary>
	/// 设置总页数
	/// </summary>
	/// <param name="newMaxPage"></param>
	public void SetMaxPage(int newMaxPage) {
		// OnFlick clamps pages to 0..maxPage-1. A value of 0 or less pins every flick to page 0.
		maxPage = newMaxPage;
	}

	/// <summary>
	/// 设置每页的间隔以及第一页的起始位置
	/// </summary>
	/// <param name="newPageLength"></param>
	/// <param name="newPageStartPos"></param>
	public void SetPageData(float newPageLength, float newPageStartPos) {
		pageDistance = newPageLength;
		pageStartPos = newPageStartPos;
	}

    /// <summary>
    /// 設置新的拖曳滑動圖片callback
    /// </summary>
    /// <param name="callBack"></param>
    public void SetDragContentCallBack(OnDragContentCallBack callBack) {
        dragContentCallBack = callBack;
    }

    /// <summary>
    /// 設置新的滑動圖片callback
    /// </summary>
    /// <param name="callBack"></param>  
    public void SetFlickContentCallBack(OnFlickContentCallBack callBack) {
		flickContentCallBack = callBack;
	}

	// 滑動新增的功能：swipe
	// 目前是跟flick用一樣的邏輯（不能只放單指，不能移動太久之後放）
	public void SetSwipeContentCallBack(OnSwipeContentCallBack callBack) {
		swipeContentCallBack = callBack;
	}

	/// <summary>
	/// 設置點擊滑動開啟元件callback
	/// </summary>
	public void SetMouseDownCallBack(OnFlickMouseDownCallBack callBack) {
		mouseDownCallBack = callBack;
	}

	public bool GetIsMouseDown() {
		return mouseDown;
	}


	/// <summary>
	/// 鼠标按下
	/// </summary>
	public void OnMouseDown() {
		// mouseDown must be true before DoTouchEvent, so the phase comes out as Began, Moved or
		// Stationary rather than Canceled.
		mouseDown = true;
		flicked		= false;
		DoTouchEvent();

		//mouseDown状态改变，调用回传
		if (mouseDownCallBack != null) {
			mouseDownCallBack(mouseDown, flicked);
		}
	}

	/// <summary>
	/// 鼠标抬起
	/// </summary>
	public void OnMouseUp() {
		// Clearing mouseDown first makes DoTouchEvent report Canceled, which is the only phase
		// that triggers the flick and swipe decision in HandleTouch.
		mouseDown = false;
		DoTouchEvent();

		//mouseDown状态,是否有滑动过,调用回传
		if (mouseDownCallBack != null) {
			// flicked now holds HandleTouch's verdict for this release: true if a page change was
			// requested, false if nothing triggered.
			mouseDownCallBack(mouseDown, flicked);
		}
		// Reset after reporting, so the next gesture starts clean.
		flicked = false;
	} 


	/// <summary>
	/// 
	/// 在 Update 中一直执行的
	/// 
	/// 检查当前是否有按下
	/// 如果有就执行视图滑动检查
	///
	/// </summary>
	public void CheckTouchEvent() {
		// Only presses are tracked per frame. The release is processed once, by OnMouseUp.
		if (mouseDown) {
			DoTouchEvent();
		}
	}

	/// <summary>
	/// 實際執行視圖滑動檢查
	/// </summary>
	private void DoTouchEvent() {
		TouchUIData touch = new TouchUIData();
		touch.fingerId		= 10;						// 另設置來替代實際的fingerId
		touch.position		= Input.mousePosition;
		touch.deltaTime		= Time.deltaTime;
		// Movement since the last call only, so at release it reflects just the final frame's
		// motion.
		touch.deltaPosition = Input.mousePosition - lastMousePosition;

		if (mouseDown) {
			// The phase is also Canceled initially, so the very first press records its start
			// position as well.
			if (lastTouchPrase == TouchPhase.Canceled) {
				firstMousePosition = Input.mousePosition;
			}

			// moved的判斷：位移超過1px才算移動
			touch.phase			= Input.GetMouseButtonDown(0) ?
				TouchPhase.Began : touch.deltaPosition.sqrMagnitude > 1f ?
				TouchPhase.Moved : TouchPhase.Stationary;
		} else {
			// A release always yields Canceled. Because firstMousePosition is not reset here,
			// deltaDragPosition still spans the whole gesture.
			touch.phase			= TouchPhase.Canceled;
		}
		
		touch.tapCount			= 1;
		touch.deltaDragPosition = (Input.mousePosition - firstMousePosition);
		
		lastMousePosition = Input.mousePosition;
		// Storing Canceled after a release is what makes the next press reset firstMousePosition.
		lastTouchPrase = touch.phase;

		HandleTouch(touch);
	}

	/// <summary>
	/// 
	/// 根据滑动距离
	/// 改变显示图片
	/// 改变当前页数
	/// 将显示图片对应翻页
	///
	/// </summary>
	/// <param name="touch">滑动信息</param>
	/// <param name="pageChange">往上滑动1,往下滑动-1</param>
	public void OnFlick(TouchUIData touch, int pageChange) {
		//最小页数
		int minPage = 0;
		//页数变化后检查范围			
		int newPage = nowPage + pageChange;
		// Clamped to 0..maxPage-1 inclusive. On page 0 a change of -1 stays 0.
		newPage = Mathf.Clamp(newPage, minPage, Mathf.Max(maxPage - 1, minPage));
		//更新页数并翻页
		SetNewPage(newPage);
	}

	/// <summary>
	/// Only the y axis counts, so paging and dragging are vertical.
	/// </summary>
	private float GetVectorPos(Vector3 vec) {
		return vec.y;
	}

	/// <summary>
	/// 設置新的頁數
	/// </summary>
	/// <param name="newPage">新的頁數</param>
	public void SetNewPage(int newPage, bool directlyMove = false) {
		nowPage = newPage;

		//翻页动画时间
		float time = 0.5f;
		// Without directlyMove, the content is tweened relative to its captured local position.
		// Otherwise anchoredPosition is set at once from a zero base. SetNewPage does not clamp
		// newPage itself; OnFlick does that before calling it.
		if(!directlyMove) {
			//翻页动画目的值
			Vector3 toPos = defalutPosition;
			// For example, a base y of 0, pageDistance 400, pageStartPos 0 and page 2 give a
			// target y of 800.
			toPos.y += nowPage * pageDistance + pageStartPos;
			// Takes 0.5 seconds in local space and ignores Time.timeScale, so the tween also runs
			// while the game is paused.
			iTween.MoveTo(flickContent.transform.gameObject, iTween.Hash("islocal", true,"ignoretimescale",true , "time", time, "position", toPos));
		} else {
			Vector2 toPos = defalutPosition2;
			toPos.y += nowPage * pageDistance + pageStartPos;
            RectTransform rectFlickContentUI = flickContent.gameObject.GetComponent<RectTransform>();
            rectFlickContentUI.anchoredPosition = toPos;

        }
	}

    /// <summary>
    /// 預設的拖曳滑動圖片callback
    /// 主要用途在於
    /// 玩家拖曳滑動圖片時，更改圖片位置
    /// </summary>
    /// <param name="content"></param>
    /// <param name="touch"></param>
    public void OnDefaultDragContentCallBack(Transform content, TouchUIData touch) {
        // Moves flickContent by this frame's vertical mouse delta, in pixels. Translate with three
        // floats works in the object's own space.
        flickContent.Translate(0, GetVectorPos(touch.deltaPosition), 0);
    }

    /// <summary>
    /// 預設的滑動圖片callback
    /// </summary>
    /// <param name="content"></param>
    /// <param name="touch"></param>
    /// <param name="pageChange"></param>
    public void OnDefaultFlickContentCallBack(Transform content, TouchUIData touch, int pageChange) {
        // With pageChange 0 this reapplies the current page, so a drag that triggered nothing
        // tweens back into place.
        OnFlick(touch, pageChange);
    }

	public void OnDefaultSwipeContentCallBack(Transform content, TouchUIData touch, int pageChange){
		OnFlick(touch, pageChange);		
	}

	/// <summary>
	/// 
	/// touch处理
	/// 开始按下或者滑动结束
	/// 
	/// </summary>
	/// <param name="touch"></param>
	public void HandleTouch(TouchUIData touch) {
        // 玩家拖曳滑動圖片時，更改圖片位置
        if(touch.phase == TouchPhase.Moved){
            if(dragContentCallBack != null){
                dragContentCallBack(flickContent,touch);
            }
        }

        // deltaPosition可能因為裝置不同有變化
        // 有時候deltaPosition.y值會到251左右
        // deltaDragPosition第一次滑下到第二次滑下只有8.1857的差異
        // 有時候deltaPosition.y值會到-9左右
        // （會產生這個不一致的原因是為了達成拖曳滑動時的判斷計算）
        if(touch.phase == TouchPhase.Canceled){
            // Flick is tested first, on the last frame's motion. Swipe is tested next, on the
            // total drag. With the defaults of 20 and 100: a last-frame dy of 25 flicks +1; a last
            // frame of 5 with a total of 150 swipes +1; a total of 60 falls through to a 0 change.
            Vector2 touchDeltaPosition = touch.deltaPosition;
            // Set before the branches and cleared only in the final else, so any flick or swipe
            // counts even when its callback is null.
            flicked = true;

            // 往上滑換頁
            if(touchDeltaPosition.y > flickTriggerLength && enableFlick){
                if(flickContentCallBack != null){
                    flickContentCallBack(flickContent,touch,1);
                }

                // 往下滑換頁
            }else if(touchDeltaPosition.y < (flickTriggerLength*-1) && enableFlick){
                if(flickContentCallBack != null){
                    flickContentCallBack(flickContent,touch,-1);
                }

            }else if(touch.deltaDragPosition.y > swipeTriggerLength && enableSwipe){
				if(swipeContentCallBack != null){
                    swipeContentCallBack(flickContent,touch,1);
                }

			}else if(touch.deltaDragPosition.y < (swipeTriggerLength*-1) && enableSwipe){
				if(swipeContentCallBack != null){
                    swipeContentCallBack(flickContent,touch,-1);
                }

			} else{
                if(flickContentCallBack!=null){
                    flickContentCallBack(flickContent,touch,0);
                }
                flicked = false;                
            }
        }
    } 

    public int GetNowPage() {
		return nowPage;
	}

	/// <summary>
	/// Disabling affects only the release decision. Dragging still moves the content.
	/// </summary>
	public void SetFlickEnable(bool enable) {
		enableFlick = enable;
	}
	/// <summary>
	/// The threshold is compared against the final frame's vertical mouse movement, in pixels.
	/// </summary>
	public void SetFlickLength(float length) {
		flickTriggerLength = length;
	}

	public void SetSwipeEnable(bool enable) {
		enableSwipe = enable;
	}
	/// <summary>
	/// The threshold is compared against the vertical distance from the press point to the release
	/// point, in pixels.
	/// </summary>
	public void SetSwipeLength(float length) {
		swipeTriggerLength = length;
	}
}
