/*
 * Sets every progress image to the current set's flat sprite, filled to the given progress divided
 * by 0.2, so all images share one fill level.
 */
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;

public class QuestProgressComponent : MonoBehaviour {

	public Image bgImage;
	public Image[] progressImages;

	public MiniGameHudController.MiniGameSprites[] spriteStructs;
	private MiniGameHudController.MiniGameSprites currentSpriteSet;
	
	public void UpdateProgressImage(float progess)
	{
		for (int i = 0; i < progressImages.Length; i++) {
			if(progressImages[i].sprite != currentSpriteSet.icon)
			{
				progressImages[i].sprite = currentSpriteSet.icon;
				progressImages[i].fillAmount = 1;
			}
			progressImages[i].sprite = currentSpriteSet.flat;
			// For example, progress 0.1 gives a fill of 0.5; from 0.2 upward Unity clamps
			// fillAmount to 1.
			progressImages[i].fillAmount = progess/0.2F;
		}
	}
}
