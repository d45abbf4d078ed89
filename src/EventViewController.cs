/*
 * Horizontally scrolling list of running events that snaps to one card at a time. ShowEventView
 * rebuilds the cards from master feature data (improve, vacation, team and mission types inside
 * their From–To window) and slides the panel in; Update watches the ScrollRect velocity and, once
 * a fling slows, snaps the grid to a card index. Positions and indices convert through topX and
 * len, one cell plus spacing, and the shield object blocks input while a snap runs. Clicking a
 * card's detail opens one event detail popup at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;

public class EventViewController : MonoBehaviour
{
    [SerializeField]
    private GameObject shield;
    [SerializeField]
    private GameObject baseObject;
    [SerializeField]
    private Transform contentTop;
    [SerializeField]
    private ScrollRect scrollRect;
    public GridLayoutGroup grid;
    [SerializeField]
    private GameObject prefab;
    private List<KwFeatureData> lstFeatureEventData;

    [SerializeField]
    private GameObject buttonNext;
    [SerializeField]
    private GameObject buttonBack;

    [SerializeField]
    private GameObject prefabDetailPopup;

    private EventDetailPopupController detailPopupCtrl;
    /// <summary>
    /// isScrolling is set while the list moves at speed 2 or more; isProcess is set while a snap
    /// animation and its one-second cooldown run, and Update does nothing then.
    /// </summary>
    private bool isScrolling;
    private bool isProcess;
    /// <summary>
    /// Width of one card step, cell width plus spacing, made positive in ShowEventView; at 0
    /// FixCenterMove does nothing.
    /// </summary>
    private float len;
    /// <summary>
    /// Index of the card the grid is set on; UpdateButton uses it to choose which arrows show.
    /// </summary>
    private int currIndex;
    private Action _onClose;

    private List<EventItemController> eventContentList = new List<EventItemController>();
    private string noEvent = "開催中のイベントはありません";

	/// <summary>
	/// Grid x offset of the first card; positions are mapped to index as (|x| - topX) / len.
	/// </summary>
	private float topX = 532.0f;	
	

    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Awake only makes sure the list exists and is empty; RefreshContents repeats this on every
    /// show.
    /// </summary>
    void Awake()
    {
        if(lstFeatureEventData == null)
        {
            lstFeatureEventData = new List<KwFeatureData>();
        }

        lstFeatureEventData.Clear();
    }
    public void ShowEventView(Action onClose)
    {
        _onClose   = onClose;
        // E.g. cell width 460 and spacing 40 give a step of 500.
        len = grid.cellSize.x + grid.spacing.x;
        len = len > 0 ? len : -len;
        currIndex  = 0;
        GenerateGachaContents();
        ShowAnime(0.3f,()=>{

        });
    }

    private void GenerateGachaContents()
    {
        isScrolling  = false;
        isProcess    = false;
        shield.SetActive(false);
        currIndex = 0;
        // Old cards are destroyed and the list emptied before the master data is scanned again, so
        // showing again adds no duplicates.
        RefreshContents();

        foreach( var f in KwMasterData.LstFeatureData.Keys)
        {
            KwFeatureData value = KwMasterData.LstFeatureData[f];

            if(value.Type.Equals("improve") || value.Type.Equals("vacation") || value.Type.Equals("team") || value.Type.Equals("mission"))
            {

                // Server time is read for each candidate; a feature counts when From <= now <= To,
                // both ends inclusive.
                uint now = KwServerRequest.GetServerTimeStamp();

                if (now >= value.From && now <= value.To)
                {
                    lstFeatureEventData.Add(value);
                }
            }
        }

        // With more than one card only Next shows at first, since the list starts at index 0.
        if(lstFeatureEventData.Count <= 1)
        {
            buttonNext.gameObject.SetActive(false);
            buttonBack.gameObject.SetActive(false);
        }else{
            buttonNext.gameObject.SetActive(true);
            buttonBack.gameObject.SetActive(false);
        }

        // 開催中のイベントがありません
        if(lstFeatureEventData.Count == 0)
        {
            
            // With no running event, a dialog with the no-event message appears after a 0.3 second
            // wait.
            StartCoroutine(HudController.GetInstance().WaitForSomeSeconds(0.3f,()=>{
                // イベント
                HudController.GetInstance().ShowModalDialog("イベント",noEvent,null,null, "はい");
            }));
        }
        else
        {
            for(int i = 0 ; i < lstFeatureEventData.Count ; i++)
            {
                KwFeatureData featureData = lstFeatureEventData[i];

                GameObject obj = Instantiate(prefab);
                // Each card goes under contentTop at unit scale, and its detail click is routed to
                // OnClickDetail.
                obj.transform.SetParent(contentTop);
                obj.transform.localScale = Vector3.one;
                EventItemController itemCtrl = obj.GetComponent<EventItemController>();
                itemCtrl.Initialize(featureData,(EventItemController c)=>{
                    OnClickDetail(c);
                });

                eventContentList.Add(itemCtrl);
            }
        }
    }

    public void OnClickDetail(EventItemController item)
    {

        KwFeatureData featureData = item.GetFeatureData();
        // A card outside its started time plays the negative sound but still goes on to open the
        // popup.
        if(featureData.IsDuringStartedEventTime() == false)
        {
            KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        }else{
            KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        }

        // While a popup is open, further clicks only play a sound; its close callback destroys it
        // and clears the reference so the next click can create another.
        if(detailPopupCtrl == null)
        {
            detailPopupCtrl = HudController.GetInstance().CreateEventDetailPopup(item.featureData,()=>{
                Destroy(detailPopupCtrl.gameObject);
                detailPopupCtrl = null;
                
                KwGameManager.Instance.DisableMoveSceneCamera();
            });
        }
    }

    public void OnClickClose()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        HideAnime(0.3f ,()=>{
            if(_onClose != null)
            {
                _onClose();
            }
        });
    }

    private void RefreshContents()
    {
        if(lstFeatureEventData == null)
        {
            lstFeatureEventData = new List<KwFeatureData>();
        }

        lstFeatureEventData.Clear();

        foreach(EventItemController controller in eventContentList)
        {
            Destroy(controller.gameObject);
        }

        eventContentList.Clear();

        scrollRect.horizontalNormalizedPosition = 0;
    }
	
    void Update()
    {
        if(isProcess)
        {
            return;
        }

        // A speed of 2 or more in either direction marks the list as scrolling; this runs before
        // the stop test, so a drag at that speed keeps isScrolling set.
        if(Math.Abs(scrollRect.velocity.x) >= 2.0f)
        {
            isScrolling = true;
            isProcess = false;
        }

        UpdateButton();

        if(isScrolling)
        {
            // 処理中なら
            if(isProcess)
            {
                return;
            }

            // Once the speed drops below 2 the velocity is zeroed, the shield blocks input and the
            // grid snaps; isProcess then holds Update off until ScrollAnime's cooldown ends.
            if(scrollRect.velocity.x < 2.0f && scrollRect.velocity.x > -2.0f)
            {
                // この挙動で停止
                scrollRect.velocity = Vector3.zero;
                shield.SetActive(true);
                isProcess = true;
                isScrolling = false;
                FixCenterMove();                
            }
        }
    }

    private void FixCenterMove()
    {
        if(len <= 0)
        {
			
            return;
        }

		// ScrollAnime places the grid at negative x, so the absolute value minus topX is the
		// distance from the first card.
		float x = grid.transform.localPosition.x;
		
		x = x > 0 ? x : -x;
		
		// 1個目だから0
		x -= topX;
		
		
        // Dividing by len, one step of cell plus spacing, truncates toward the current
        // card; e.g. x 1032, topX 532, step 500 gives index 1.
        currIndex = (int)(x / len);
        
        ScrollAnime();

    }

    public void OnClickNext()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		
        float x = grid.transform.localPosition.x;
        x = x > 0 ? x : -x;
		
		// 1個目だから0
		x -= topX;
		
        // Same position-to-index conversion as FixCenterMove; e.g. x -1032 with topX 532 and step
        // 500 gives index 1, and Next aims at 2.
        currIndex = (int)(x / len);

        currIndex++;

        // The cap is Count - 1, so Next from the last card stays on that card.
        if(currIndex > lstFeatureEventData.Count - 1)
        {
            currIndex = lstFeatureEventData.Count - 1;
            UpdateButton();
            return;
        }

        ScrollAnime();
    }

    public void OnClickBack()
    {
		KwAudioManager.GetInstance().PlayAudioByName("button_negative");
        float x = grid.transform.localPosition.x;
        x = x > 0 ? x : -x;
		
		// 1個目だから0
		x -= topX;
		
        currIndex = (int)(x / len);
        
        // E.g. from index 0 Back gives -1, which is clamped to 0 and only refreshes the arrows
        // without moving.
        currIndex--;

        if(currIndex < 0)
        {
            currIndex = 0;
            UpdateButton();
            return;
        }
        ScrollAnime();
    }

    /// <summary>
    /// An index outside 0..Count-1 with more than one card matches no branch and leaves the arrows
    /// as they were.
    /// </summary>
    private void UpdateButton()
    {
        // 一個の場合は矢印は消す
        if(lstFeatureEventData.Count <= 1)
        {
            buttonNext.gameObject.SetActive(false);
            buttonBack.gameObject.SetActive(false);
        }else if(currIndex > 0 && currIndex < lstFeatureEventData.Count - 1)
        {
            buttonNext.gameObject.SetActive(true);
            buttonBack.gameObject.SetActive(true);
        }else if(currIndex == 0)
        {
            buttonNext.gameObject.SetActive(true);
            buttonBack.gameObject.SetActive(false);
        }else if(currIndex == (lstFeatureEventData.Count - 1))
        {
            buttonNext.gameObject.SetActive(false);
            buttonBack.gameObject.SetActive(true);
        }
    }

    private void ScrollAnime()
    {
        if(shield != null)
        {
            shield.SetActive(true);
			
			// Inverse of the position-to-index mapping; e.g. index 2 with step 500 and topX 532
			// gives target x -1532.
			float x = currIndex * len + topX;
			

            Vector3 rePos = new Vector3(-x,grid.transform.localPosition.y,grid.transform.localPosition.z);
			
            UpdateButton();
            // A 0.2 second linear tween moves the grid; on completion velocity is zeroed, and one
            // second later the flags and shield are cleared so Update resumes.
            HOTween.To(grid.transform, 0.2f, new TweenParms().
                Prop("localPosition",rePos).
                Ease(EaseType.Linear)
                .OnComplete(()=>{
                    // 移動完了した時点で位置を合わせる
                    grid.transform.localPosition = rePos;
                    scrollRect.velocity = Vector3.zero;
                    KwGameManager.BeginCoroutine(HudController.GetInstance().WaitForSomeSeconds(1.0F,(()=>{
                        isProcess = false;
                        isScrolling = false;
                        shield.SetActive(false);
                    })));
                }));
        }
    }
    private void ShowAnime(float time,Action onFinish = null)
    {
        // The panel slides to its local origin and scene camera movement is disabled while the
        // list is shown; HideAnime enables it again and moves the panel 2000 units right.
        KwGameManager.Instance.DisableMoveSceneCamera();
        HOTween.To(baseObject.transform, time, new TweenParms().
        Prop("localPosition",Vector3.zero).
        Ease(EaseType.EaseInSine)
        .OnComplete(()=>{
            if(onFinish != null)
            {
                onFinish();
            }
        }));
    }

    private void HideAnime(float time,Action onFinish = null)
    {
        KwGameManager.Instance.EnableMoveSceneCamera();
		Vector3 goPos = Vector3.right * 2000;
        HOTween.To(baseObject.transform, time, new TweenParms().
        Prop("localPosition",goPos).
        Ease(EaseType.EaseOutSine)
        .OnComplete(()=>{
            if(onFinish != null)
            {
                onFinish();
            }
        }));
    }
    public void ClearPopup()
    {
        // Closes the open detail popup, then destroys its object and clears the reference.
        if(detailPopupCtrl != null)
        {
            detailPopupCtrl.OnClickClose();
            Destroy(detailPopupCtrl.gameObject);
            detailPopupCtrl = null;
        }
    }

    public void ShowOneEventItem(int eventID)
    {
        // Linear search by feature Id; an Id not among the cards leaves index at Count, and the
        // method returns without moving.
        int index = 0;
        foreach( EventItemController itemController in eventContentList)
        {
            if (itemController.GetFeatureData().Id == eventID)
            {
                break;
            }

            index++;
        }

        if ( index >= eventContentList.Count)
        {
            return;
        }

        currIndex = index;

        float x = currIndex * len + topX;
        
        // The grid jumps without animation, then FixCenterMove computes the index again from that
        // position and runs the snap animation with its shield and cooldown.
        grid.transform.localPosition = new Vector3(-x, grid.transform.localPosition.y, grid.transform.localPosition.z);
        FixCenterMove();
    }
}
