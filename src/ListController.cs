/*
 * A vertical list that reuses a pool of _numCache row objects instead of creating one per element.
 * Row i sits at y = -i * cellSize under the layout image, whose height is set to cellSize *
 * _totalElement. Each FixedUpdate reads the layout's y offset and derives the top index. When that
 * index changes, it fills newly exposed indices from the free queue and then sorts the pool again
 * with UpdateLayout. Subclasses fill rows through UpdateItemInfo and supply data through
 * LoadMoreData. isFinishLoad pauses the scroll tracking while the list is being rebuilt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Holoville.HOTween;

public class ListController : MonoBehaviour
{
    //The number of item that we create as cache
    [SerializeField]
    int _numCache = 0;

    //The nuumber of item that we display in each moment
    [SerializeField]
    int _numDisplay = 0;

    //The number of item that we have in the list
    [SerializeField]
    int _totalElement = 0;

    //Background layout
    [SerializeField]
    public Image _imgListLayout;

    //Cached prefab to create item
    [SerializeField]
    GameObject _prefab;

    //Parent to contain item instances
    [SerializeField]
    public GameObject _parent;

    //Parent transform of contain item
    Transform _parentTranform;

    //Header update controller
    public ListUpdateMoreController updateHeaderObject;

    //Bottom update controller
    public ListUpdateMoreController updateBottomObject;

    //List current displayed item
    public List<ListItemController> lstItems;

    //List item that cache to used
    Queue<GameObject> queueCache;

    //List item all
    public List<ListItemController> lstCachesItems;

    //Flag to check list is load finish
    bool isFinishLoad = false;

    //Flag to check the current scroll is move to up
    bool isSwipeUp = false;

    //Index of item that display top
    int currentIndex = 0;

    //The scroll distance of list parent
    float currentScrollPos = 0;

    //Index of item that display top
    int tmpTopIndex = 0;

    //The height of each item, please change with the currernt size of prefab
    public float cellSize = 160;

    //Flat to check the list is editing (delete item)
    bool isEditing = false;

    /// <summary>
    /// _parentTranform is the layout image's transform. Its local y is the scroll offset that
    /// FixedUpdate reads and ResetListScrollPostion sets back to zero.
    /// </summary>
    void Awake()
    {
        isEditing = false;
        isFinishLoad = false;
        _parentTranform = _imgListLayout.GetComponent<Transform>();
    }

    /// <summary>
    /// The order of steps matters. ResetData destroys old rows and creates the collections,
    /// InitCache fills the pool and resizes the layout, and ShowList places the first rows from
    /// that pool.
    /// </summary>
    public virtual void InitWithTotalElement(int total)
    {
        _totalElement = total;

        ResetData();

        InitCache();

        ShowList();
    }

    //Create cached instances
    void InitCache()
    {
        // Pool rows start hidden and queued as free. lstCachesItems keeps every row, so ReIndex
        // and UpdateLayout can rebuild the queue from it later.
        for (int i = 0; i < _numCache; i++)
        {
            var rowObject = CreateObject(_prefab, _parent);
            ListItemController item = rowObject.GetComponent<ListItemController>();
            item.SetVisible(false);

            queueCache.Enqueue(rowObject);
            lstCachesItems.Add(item);
        }

        // The content height spans every element; for example, 1000 elements at 160 gives 160000.
        _imgListLayout.rectTransform.sizeDelta = new Vector2(_imgListLayout.rectTransform.sizeDelta.x, cellSize * _totalElement);
    }

    void ShowList()
    {
        if (_totalElement == 0)
        {
            return;
        }

        // Places at most _numDisplay rows, fewer for a short list. If the pool holds fewer rows
        // than that, UpdateItemStateAtIndex logs an error for each index it cannot fill.
        int shownCount = _numDisplay;
        if (_numDisplay > _totalElement)
        {
            shownCount = _totalElement;
        }

        for (int i = 0; i < shownCount; i++)
        {
            UpdateItemStateAtIndex(i);
        }

        // FixedUpdate starts tracking the scroll only after this flag is set.
        isFinishLoad = true;
    }

    //Update new total element
    public void UpdateTotalElement(int total)
    {
        // Only the content height changes here; rows already shown keep their data until
        // ReloadData.
        _totalElement = total;

        _imgListLayout.rectTransform.sizeDelta = new Vector2(_imgListLayout.rectTransform.sizeDelta.x, cellSize * _totalElement);
    }

    //Instantiate an object from source
    GameObject CreateObject(GameObject prefab, GameObject parent)
    {
        var instance = Instantiate(prefab);
        instance.transform.SetParent(parent.transform);
        instance.transform.localScale = Vector3.one;

        return instance;
    }

    //Reset the current List
    public void ResetData()
    {
        // The collections are created here on the first call, which is why InitWithTotalElement
        // has to run before the other members use them.
        if (lstItems == null)
        {
            lstItems = new List<ListItemController>();
        }

        for (var i = 0; i < lstItems.Count; i++)
        {
            Destroy(lstItems[i].gameObject);
        }

        lstItems.Clear();

        if (queueCache == null)
        {
            queueCache = new Queue<GameObject>();
        }

        while (queueCache.Count > 0)
        {
            Destroy(queueCache.Dequeue());
        }

        queueCache.Clear();

        if (lstCachesItems == null)
        {
            lstCachesItems = new List<ListItemController>();
        }

        for (var i = 0; i < lstCachesItems.Count; i++)
        {
            Destroy(lstCachesItems[i].gameObject);
        }

        lstCachesItems.Clear();

        isFinishLoad = false;

        currentIndex = 0;
    }

    //Reset scroll position to default
    public void ResetListScrollPostion()
    {
        _parentTranform.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Slides the row showing index off to the left. When the slide ends, it returns that row to
    /// the free queue and slides every later row up one cell. At 0.3 seconds it fills the last
    /// visible slot, sets the new total and reloads. At 0.5 seconds it clears isEditing, which
    /// keeps the update bars from being polled until then. The caller removes the data first and
    /// passes the new count.
    /// </summary>
    public void RemoveObjectAtIndex(int index, int newTotal, Action onFinish = null)
    {
        isFinishLoad = false;
        isEditing = true;

        for (var i = 0; i < lstItems.Count; i++)
        {
            GameObject rowObject = lstItems[i].gameObject;

            ListItemController item = rowObject.GetComponent<ListItemController>();

            // Only the first shown row with this index is animated. If that index is off screen,
            // nothing slides and the timed reload alone updates the rows.
            if (item.indexRow == index)
            {
                DoRemoveItemAnime(rowObject, 0.1f, () =>
                {
                    queueCache.Enqueue(rowObject);
                    lstItems.Remove(item);
                    _totalElement = newTotal;
                    item.SetVisible(false);

                    if (_totalElement > 0)
                    {
                        UpdateScrollListItems(index);
                    }
                });

                break;
            }
        }

        StartCoroutine(WaitForLoadList(0.3f, ()=>
        {
            if (newTotal > 0)
            {
                // For example, top index 5 with _numDisplay 6 gives slot 10, which is filled only
                // while it is below newTotal.
                int lastVisibleIndex = currentIndex + _numDisplay - 1;
                if (lastVisibleIndex < newTotal)
                {
                    UpdateItemStateAtIndex(lastVisibleIndex);
                }
            }

            _totalElement = newTotal;
            ReloadData(false);

            if (onFinish != null)
            {
                onFinish();
            }
        }));


        StartCoroutine(WaitForLoadList(0.5f, () =>
        {
            isEditing = false;
        }));
    }

    //Create scroll animation when remove item
    void DoRemoveItemAnime(GameObject rowObject, float time, Action onFinish = null)
    {
        Vector3 currentPos = rowObject.transform.localPosition;
        // The row slides 600 units left over time seconds, and onFinish runs from HOTween's
        // completion callback.
        Vector3 resultPos = new Vector3(currentPos.x - 600, currentPos.y, currentPos.z);

        HOTween.To(rowObject.transform, time, new TweenParms().Prop("localPosition", resultPos).Ease(EaseType.EaseOutSine).OnComplete(()=> {
            if (onFinish != null)
            {
                onFinish();
            }
        }));

    }

    //refresh all item position in list
    void UpdateScrollListItems(int indexRemove)
    {
        for (var i = 0; i < lstItems.Count; i++)
        {
            GameObject rowObject = lstItems[i].gameObject;
            ListItemController item = rowObject.GetComponent<ListItemController>();
            // Only rows below the removed one move, each up by one cellSize, which closes the gap;
            // rows above stay in place.
            if (item.indexRow > indexRemove)
            {
                DoScrollAnime(rowObject, 0.1f);
            }
        }
    }

    //Create scroll animation when refresh item position
    void DoScrollAnime(GameObject rowObject, float time)
    {
        Vector3 currentPos = rowObject.transform.localPosition;
        Vector3 resultPos = new Vector3(currentPos.x, currentPos.y + cellSize, currentPos.z);

        HOTween.To(rowObject.transform, time, new TweenParms().Prop("localPosition", resultPos).Ease(EaseType.Linear));
    }

    //Update all display items in list
    public void ReloadData(bool isReindex = false)
    {
        // Rebuilds the shown rows from the last recorded scroll offset. It resizes the content,
        // and then ReIndex frees the whole pool and places up to _numDisplay rows from the top
        // index. FixedUpdate is paused while this runs.
        isFinishLoad = false;

        _imgListLayout.rectTransform.sizeDelta = new Vector2(_imgListLayout.rectTransform.sizeDelta.x, cellSize * _totalElement);

        if (_totalElement >= 0)
        {
            ReIndex(currentScrollPos, currentScrollPos + cellSize * _numDisplay);
        }

        isFinishLoad = true;
    }

    //Reset lst display items
    void ReIndex(float yBegin, float yEnd)
    {
        // For example, an offset of 400 with cellSize 160 gives first index 2. A negative offset,
        // from pulling past the top, is clamped to 0.
        int iFirstIndex = Math.Max(0, (int)(yBegin / cellSize));

        lstItems.Clear();
        queueCache.Clear();

        // Every pooled row is hidden and queued again, so the refill below does not depend on
        // which rows were shown before.
        for (int cache = 0; cache < lstCachesItems.Count; cache++)
        {
            var rowObject = lstCachesItems[cache].gameObject;
            ListItemController item = rowObject.GetComponent<ListItemController>();
            item.SetVisible(false);
            queueCache.Enqueue(rowObject);
        }

        // lstItems was just cleared, so missingCount equals _numDisplay. Indices at or past
        // _totalElement are skipped, and their rows stay in the queue.
        if (lstItems.Count < _numDisplay)
        {
            int missingCount = _numDisplay - lstItems.Count;
            if (missingCount > 0)
            {
                for (int k = 0; k < missingCount; k++)
                {
                    if (iFirstIndex < _totalElement)
                    {
                        UpdateItemStateAtIndex(iFirstIndex);
                        iFirstIndex++;
                    }
                }
            }
        }
    }

    //Update the item information. This is virtual function, child class will override
    public virtual void UpdateItemInfo(int index, GameObject objItem) { }

    //Load more data, refresh list. This is virtual function, child class will override
    public virtual void LoadMoreData(bool isLoadLastest) {}

    void FixedUpdate()
	{
		if (!isFinishLoad)
		{
			return;
		}

		if (_totalElement <= 0)
		{
			return;
		}

		float currentPos = _parentTranform.localPosition.y;

		// A rising y moves the content up toward later indices, so isSwipeUp marks scrolling down
		// the list.
		if (currentScrollPos > currentPos)
		{
			isSwipeUp = false;
		}
		else
		{
			isSwipeUp = true;
		}

		currentScrollPos = currentPos;

		// For example, y = 500 with cellSize 160 gives top index 3. Offsets above the first row
		// give 0.
		if (currentPos < 0)
		{
			tmpTopIndex = 0;
		}
		else
		{
			tmpTopIndex = (int)(currentPos / cellSize);
		}

		if (!isEditing)
		{
			if (updateHeaderObject != null)
			{
				updateHeaderObject.UpdateBarPostion(this);
			}

			if (updateBottomObject != null)
			{
				updateBottomObject.UpdateBarPostion(this);
			}
		}


		// Acts only when the top index changes. count is the number of indices crossed since the
		// last step; for example, moving from 2 to 4 gives 2.
		if (tmpTopIndex != currentIndex)
		{
			int count = Math.Abs(tmpTopIndex - currentIndex);

			currentIndex = tmpTopIndex;

			if (isSwipeUp)
			{
				// Scrolling forward fills the count indices newly exposed at the bottom. For
				// example, top index 4 with _numDisplay 6 and count 2 fills indices 8 and 9.
				int lastVisibleIndex = currentIndex + _numDisplay - 1;

				for (int i = lastVisibleIndex - count + 1; i <= lastVisibleIndex; i++)
				{
					if (i >= 0 && i < _totalElement)
					{
						UpdateItemStateAtIndex(i);
					}
				}

				// UpdateLayout then hides rows outside the window and rebuilds the free queue. It
				// is skipped once the bottom slot is past the last element.
				if (lastVisibleIndex < _totalElement)
				{
					UpdateLayout(this.currentScrollPos, this.currentScrollPos + cellSize * _numDisplay);
				}
			}
			else
			{
				// Scrolling back fills the indices newly exposed at the top; for example, moving
				// from 4 to 2 fills 2 and 3. The window passed to UpdateLayout starts one cell
				// higher.
				for (int i = currentIndex; i <= currentIndex + count - 1; i++)
				{
					if (i >= 0 && i < _totalElement)
					{
						UpdateItemStateAtIndex(i);
					}
				}

				UpdateLayout(this.currentScrollPos - cellSize, this.currentScrollPos + cellSize * (_numDisplay - 1));
			}
		}
	}

    //Update the cache object state
    void UpdateItemStateAtIndex(int index)
    {
        // Takes a free row, marks it shown, places it at y = -index * cellSize (index 3 at 160
        // gives -480) and asks the subclass to fill it. If the queue is empty, the index stays
        // blank and an error is logged.
        if (queueCache.Count > 0)
        {
            var rowObject = queueCache.Dequeue();
            ListItemController item = rowObject.GetComponent<ListItemController>();

            item.SetVisible(true);

            item.indexRow = index;

            rowObject.transform.localPosition = new Vector3(0, -index * cellSize, 0);

            lstItems.Add(item);

            UpdateItemInfo(index, rowObject);
        }
        else
        {
            Debug.LogError("Queue have no object!");
        }
    }

    //Update all position and status of the cache object
    void UpdateLayout(float from, float to)
	{
		// Turns the pixel window into row indices. For example, 320 to 1280 at 160 gives indices 2
		// to 8, so 6 rows are expected.
		int fromIndex = (int)(from / cellSize);
		int toIndex = (int)(to / cellSize);

		int count = toIndex - fromIndex;

		lstItems.Clear();
		queueCache.Clear();

		for (int cache = 0; cache < lstCachesItems.Count; cache++)
		{
			var rowObject = lstCachesItems[cache].gameObject;
			ListItemController item = rowObject.GetComponent<ListItemController>();

			// Row positions are negative going down, so negating gives the distance from the top
			// in the same units as from and to.
			float itemPos = -item.transform.localPosition.y;
            // SetBaseVisible hides the content without changing isCacheObject, so the in-use test
            // below still sees the state last set by SetVisible.
            item.SetBaseVisible(false);

            if (!item.isCacheObject)
			{
				// An in-use row stays shown if it lies between one cell above from and to. A row
				// outside that range goes back to the free queue.
				if (itemPos >= from - cellSize && itemPos <= to)
				{
					if (!item.isCacheObject && lstItems.Count <= _numDisplay)
					{
						item.SetVisible(true);
						lstItems.Add(item);
                    }
				}
				else
				{
					item.SetVisible(false);
                    queueCache.Enqueue(rowObject);
				}
			}
			else
			{
                item.SetVisible(false);
				queueCache.Enqueue(rowObject);
			}
		}

		// If the number of rows kept differs from the expected count, a full ReloadData rebuilds
		// the rows from the scroll offset instead.
		if (lstItems.Count != count)
		{
			ReloadData();
		}
	}

	//Coroutine to check list is load
	public IEnumerator WaitForLoadList(float time, Action onFinish = null)
	{
		// Runs onFinish after time seconds of scaled game time. It only runs when started through
		// StartCoroutine, as RemoveObjectAtIndex does.
		yield return new WaitForSeconds(time);

        if (onFinish != null)
        {
            onFinish();
        }
    }
}
