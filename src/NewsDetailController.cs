/*
 * Sliding panel that shows one news item. Initialize stores the item, fills the date, category,
 * title and body, and colors the category image through NewsDialogController. It then shows the
 * mask and slides the panel in from x = 800. Closing slides the panel back out and then hides the
 * mask and panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using pellaNo;

public class NewsDetailController : MonoBehaviour
{
	[SerializeField]
	private GameObject				_mask;

	[SerializeField]
	private GameObject				baseObject;

	[SerializeField]
	private Text					_txtTime;

	[SerializeField]
	private Text					_txtCategory;

	[SerializeField]
	private Text					_txtTitle;

	[SerializeField]
	private Text					_txtContent;

	[SerializeField]
	private Image 					_category;

    [SerializeField]
    private GameObject              _newIcon;

	/// <summary>
	/// Holds the item last passed to Initialize.
	/// </summary>
	public KwNewsData				newsData;
		
	public void Initialize(KwNewsData _newsData)
	{
		newsData = _newsData;

		_txtTime.text		= _newsData.CreatedAt;

        _txtCategory.text 	= _newsData.Category;
        _txtTitle.text		= _newsData.Title;
        // The new icon shows only for items that are not past their time and that
        // NewsDialogController does not report as read. This method reads the read state but never
        // records it.
        if(!_newsData.IsOverTime) {
            _newIcon.SetActive(!NewsDialogController.IsReadNewsOrNot(_newsData.Id));    
        } else {
            _newIcon.SetActive(false);
        }
		_txtContent.text	= _newsData.Body;

		NewsDialogController.SetCategoryColor(_category, _newsData.CategoryType);

		//mask
		_mask.SetActive (true);
		baseObject.gameObject.SetActive (true);
		ShowAnimation(0.3f, null);
	}
	
	public void OnClickClose()
	{
		KwAudioManager.GetInstance ().PlayAudioByName ("button_negative");
		HideAnimation(0.3f, () => {
			_mask.SetActive (false);
			baseObject.gameObject.SetActive (false);
		});
	}

	private void ShowAnimation (float time, Action onFinish = null)
	{
		// Both animations move only x, between 800 and 0, keeping the current y and z.
		Vector3 offsetPosition = new Vector3 (0F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		baseObject.transform.localPosition = new Vector3 (800F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		HOTween.To(baseObject.transform, time, new TweenParms().Prop("localPosition", offsetPosition).Ease(EaseType.EaseInSine).OnComplete(() => {
			if(onFinish != null) onFinish();
		}));
	}
	
	private void HideAnimation (float time, Action onFinish = null)
	{
		Vector3 offsetPosition = new Vector3 (800F, baseObject.transform.localPosition.y, baseObject.transform.localPosition.z);
		HOTween.To (baseObject.transform, time, new TweenParms ().Prop ("localPosition", offsetPosition).Ease (EaseType.EaseOutSine).OnComplete (() => {
			if(onFinish != null) onFinish();
		}));
	}
}
