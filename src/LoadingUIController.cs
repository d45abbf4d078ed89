/*
 * Shows a loading overlay with animated Loading text, either at once or after a delay set by
 * ShowLoadingByCountDown, which Update checks each frame. Any direct ShowLoadingUI call cancels a
 * pending delay.
 */
using UnityEngine;
using pellaNo.Data;
using UnityEngine.UI;

public class LoadingUIController : MonoBehaviour
{
	[SerializeField]
	private Text loadingText;
	[SerializeField]
	private GameObject UIObject;
	
	public delegate bool CheckNeedShowLoading();
	
	float endTime = 0;
	float limitTime = 0;
	bool startCount = false;
	int loadingViewCount = 0;

	bool showViewObject = false;
	bool countDownToShow = false;
	
	private void Start()
    {
		startCount = false;
		showViewObject = false;
    }
	
	void Update()
	{
		if(startCount)
		{
			// Acts only while the shown state differs from the target state.
			if( (!showViewObject && countDownToShow) || (showViewObject && !countDownToShow))
			{
				if(Time.time >= endTime)
				{
					if(countDownToShow)
					{
						ShowLoadingUI(true);
					}
					else
					{
						ShowLoadingUI(false);
					}
				}
			}
		}
	}
	
	void SetLoadingText(string text)
	{
		this.loadingText.text = text;
	}

	public void ShowLoadingUI(bool visible)
	{
		showViewObject = visible;

		this.UIObject.SetActive(visible);
		
		if(visible)
		{
			// The text cycles Loading with zero to five dots, one step every half second, then
			// starts again with no dots.
			loadingViewCount = 0;
			this.InvokeRepeating("UpdateLoadingView", 0.5f, 0.5f);
			UpdateLoadingView();
		}
		else
		{
			this.CancelInvoke("UpdateLoadingView");
		}
		
		startCount = false;
	}
	
	void UpdateLoadingView()
	{
		string strLoading = "Loading";
		string strCount = string.Empty;
		for(int i = 0 ; i < loadingViewCount ; i ++)
		{
			strCount += ".";
		}
		this.loadingText.text = strLoading + strCount;
		
		loadingViewCount ++;
		if(loadingViewCount > 5)
		{
			loadingViewCount = 0;
		}
	}

	public void ShowLoadingByCountDown(float seconds)
	{
		startCount = true;
		// For example, a call at time 10 with 2 shows the overlay on the first frame at or after
		// 12.
		endTime = Time.time + seconds;
		countDownToShow = true;
	}
}
