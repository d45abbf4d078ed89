/*
 * A pull-to-refresh bar at the top of a ScrollRect (when isLoadLastest is set) or at its bottom.
 * The owning ListController calls UpdateBarPostion from FixedUpdate while it is not editing. That
 * call remembers the list and moves the bar with the drag, moving currentState from Begin to
 * Middle once the pull passes rangeShowLoading. Releasing in Middle makes UpdateData switch to
 * Loading, detach the ScrollRect's content and ask the list for more data. UpdateDataFinish must
 * follow to reattach the content and reset the bar. Subclasses override UpdateUI to draw each
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListUpdateMoreController : MonoBehaviour
{
    [SerializeField]
    GameObject _barObj;

    [SerializeField]
    ScrollRect _scrollRect;

    RectTransform _scrollContent;

    //List controller
    ListController _lstController;

    //Current loadmore state
    LoadMoreState currentState;

    //Value of scroll mask height
    float scrollViewMaskLength;

    //Falg to check list is call upodate data or not
    bool isCallUpdateData;

    //Flag to check if mouse is dodwn
    bool isMouseDown;

    //Flag to check the update item is lastest or old. "Lastest" will add new item to up, "Old" will add new to bottom
    public bool isLoadLastest;

    //Drag distance to start update
    int rangeShowLoading = 50;

    void Awake()
    {
        currentState = LoadMoreState.None;
        isMouseDown = false;
        // The content is saved here so UpdateDataFinish can give it back to the ScrollRect after
        // UpdateData detaches it.
        _scrollContent = _scrollRect.content;
        scrollViewMaskLength = _scrollRect.GetComponent<Image>().rectTransform.sizeDelta.y;
        // The mask height is forced negative (800 becomes -800) so it can be compared with
        // downward content offsets.
        scrollViewMaskLength = scrollViewMaskLength > 0 ? -scrollViewMaskLength : scrollViewMaskLength;
    }

    void Update()
    { 
        // Only the primary mouse button is tracked. A press starts the held branch of the drag
        // handling, and a release lets UpdateData fire.
        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;
        }
    }

    //Update status of item
    public void UpdateBarPostion(ListController lst)
    {        
		// The first list that calls is kept, and later callers do not replace it.
		if (_lstController == null)
		{
			_lstController = lst;
		}

		if (isLoadLastest)
		{
			ProcessLoadLatestState();
		}
		else
		{
			ProcessLoadOldState();
		}
    }

    void ProcessLoadLatestState()
    {
        float curentPos = _scrollContent.transform.localPosition.y;

        if (!isMouseDown)
        {
            // After release, the bar follows the content only while it is within rangeShowLoading
            // of its rest point. UpdateData then loads only if the pull had reached Middle.
            if (curentPos >= -rangeShowLoading)
            {
                _barObj.transform.localPosition = new Vector3(0, curentPos, 0);
            }
            UpdateData();
        }
        else
        {
            // While held and pulled 50 units or more (content y of -50 or lower), the bar stays
            // fixed at -50. The state becomes Middle only while the pull is within 150 units: y =
            // -80 gives Middle, and y = -200 keeps the earlier state.
            if (curentPos <= -rangeShowLoading)
            {
                _barObj.transform.localPosition = new Vector3(0, -rangeShowLoading, 0);

                //Update state
                if (curentPos >= -rangeShowLoading * 3 && currentState != LoadMoreState.Middle)
                {
                    UpdateUI(LoadMoreState.Middle, isLoadLastest);
                }
            }
            else
            {
                _barObj.transform.localPosition = new Vector3(0, curentPos, 0);
                // Falling back under the threshold clears isCallUpdateData, so the next release
                // can trigger a load again.
                isCallUpdateData = false;

                //Update state
                if (currentState != LoadMoreState.Begin)
                {
                    UpdateUI(LoadMoreState.Begin, isLoadLastest);
                }
            }
        }

    }

    void ProcessLoadOldState()
    {
        ////Value of distance between scroll content and scroll pos top
        float curentPos = _scrollContent.transform.localPosition.y - _scrollContent.sizeDelta.y;

        //Current scroll distance from top
        float contenFromPos = scrollViewMaskLength - curentPos;

        // Reacts only when the content has been pulled past its end. For example, with mask 800,
        // content height 1000 and y 250, curentPos is -750, which is above -800, and contenFromPos
        // is -50.
        if (scrollViewMaskLength < curentPos)
        {
            if (_scrollContent.sizeDelta.y < -scrollViewMaskLength)
            {
                // When the content is shorter than the mask, the pull is measured from y 0
                // instead, so y 60 gives -60.
                contenFromPos = -_scrollContent.transform.localPosition.y;
            }


            if (!isMouseDown)
            {
                if (contenFromPos >= -rangeShowLoading)
                {
                    _barObj.transform.localPosition = new Vector3(0, -contenFromPos, 0);
                }
                UpdateData();
            }
            else
            {
                if (contenFromPos <= -rangeShowLoading)
                {
                    // Same threshold as the top bar, but the bar is fixed at +50 because it hangs
                    // below the content.
                    _barObj.transform.localPosition = new Vector3(0, rangeShowLoading, 0);

                    //Update state
                    if (contenFromPos >= -rangeShowLoading * 3 && currentState != LoadMoreState.Middle)
                    {
                        UpdateUI(LoadMoreState.Middle, isLoadLastest);
                    }
                }
                else
                {
                    _barObj.transform.localPosition = new Vector3(0, -contenFromPos, 0);
                    isCallUpdateData = false;

                    //Update state
                    if (currentState != LoadMoreState.Begin)
                    {
                        UpdateUI(LoadMoreState.Begin, isLoadLastest);
                    }
                }
            }
        }
        else
        {
            // When not pulled past the end, contenFromPos is zero or positive. A bar above rest is
            // moved to -contenFromPos, and a bar below rest snaps back to 0.
            if (_barObj.transform.localPosition.y > 0)
            {
                _barObj.transform.localPosition = new Vector3(0, -contenFromPos, 0);
            }
            else if (_barObj.transform.localPosition.y < 0)
            {
                _barObj.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    //Call update data function in listcontroller
    public void UpdateData()
    {
        // Loading starts only from Middle, and the base UpdateUI then sets the state to Loading so
        // later steps skip this. isCallUpdateData allows one LoadMoreData call until a new pull
        // clears it.
        if (currentState == LoadMoreState.Middle)
        {
            UpdateUI(LoadMoreState.Loading, isLoadLastest);

            if (!isCallUpdateData)
            {
                isCallUpdateData = true;

                // With no content set, the ScrollRect stops moving the content during the load;
                // UpdateDataFinish puts it back.
                _scrollRect.content = null;

                if (_lstController != null)
                {
                    _lstController.LoadMoreData(isLoadLastest);
                }
            }
        }
    }

    //Reset to update data finish
    public void UpdateDataFinish()
    {
        // Must be called after each load, otherwise the ScrollRect stays without content and the
        // list cannot scroll.
        _scrollRect.content = _scrollContent;
        _barObj.transform.localPosition = Vector3.zero;
    }

    //Child implement this function to update UI
    public virtual void UpdateUI(LoadMoreState loadState, bool isLoadLastest)
    {
        // Overrides should call this base so that currentState matches the state shown.
        currentState = loadState;
    }
}
