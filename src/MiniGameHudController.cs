/*
 * Drives a mini-game HUD with a title, a remaining-time label and a row of progress images, each
 * covering 0.2 of progress. InitializeMiniGame picks a sprite set and resets both progress values.
 * UpdateProgress sets the target. Each UpdateRemainTime call then moves the displayed progress
 * 0.01 toward that target through UpdateProgressImage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameHudController : HudControllerBase 
{
	public Text title;
	public Text remainTime;
	private float currentprogress;
	private float tempprogress;
	public float Progress
	{
		get { return this.currentprogress ; }  
	}
	public float TempProgress
	{
		get { return this.tempprogress ; }  
	}

	public Image[] progressImages;
	public Image[] bgImages;
	public MiniGameSprites[] spriteStructs;
	private MiniGameSprites currentSpriteSet;

	public void InitializeMiniGame(string minigameTitle, string type="normal")
	{
		this.title.text = minigameTitle;
		switch (type)
		{
		// Any type not listed falls through to sprite set 0, as do normal, help and quest.
		default:
		case	"normal":
		case	"help":
		case	"quest":
			this.currentSpriteSet = this.spriteStructs[0];
			break;
		case	"date":
			this.currentSpriteSet = this.spriteStructs[1];
			break;
		case	"party":
			this.currentSpriteSet = this.spriteStructs[2];
			break;
		case	"feature":
			this.currentSpriteSet = this.spriteStructs[3];
			break;
		}

		// Every background and progress image is sized to half the pixel size of the background
		// texture.
		float width = currentSpriteSet.bg.texture.width * 0.5f;
		float height = currentSpriteSet.bg.texture.height * 0.5f;
		foreach (Image image in this.bgImages)
		{
			image.sprite = this.currentSpriteSet.bg;
			image.GetComponent<LayoutElement>().preferredWidth = width;
			image.GetComponent<LayoutElement>().preferredHeight = height;
		}
		foreach (Image image in this.progressImages)
		{
			image.fillMethod = Image.FillMethod.Horizontal;
			image.fillAmount = 0;
			image.sprite = this.currentSpriteSet.icon;
			image.GetComponent<LayoutElement>().preferredWidth = width;
			image.GetComponent<LayoutElement>().preferredHeight = height;
		}
		this.currentprogress = 0;
		this.tempprogress = 0;
	}

	public void UpdateRemainTime(uint span)
	{
		this.remainTime.text = string.Empty;

		// Splits seconds into parts, e.g. 3725 gives 1h, then 125 left gives 2m, leaving 5:
		// "1h2m5s". Zero hours or minutes are omitted but seconds always show, so 60 gives "1m0s".
		uint hs = span / 3600;
		span -= (3600 * hs);
		uint ms = span / 60;
		span -= (60 * ms);
		
		if (hs != 0)
			this.remainTime.text = this.remainTime.text + hs + "h" ;

		if (ms != 0)
			this.remainTime.text = this.remainTime.text + ms + "m" ;

		this.remainTime.text = this.remainTime.text + span + "s";

		this.UpdateProgressImage();
	}

	public bool UpdateProgressImage()
	{
		// Returns false without drawing once the displayed value is past the target. Equal values
		// still advance one more step.
		if (currentprogress < tempprogress)
		{
			return false;
		}
		tempprogress += 0.01f;

		float rest = tempprogress;
		// Walks the images in order, taking 0.2 each: at 0.3, image 0 takes the full-fill branch
		// leaving 0.1, image 1 gets fillAmount 0.5, and later images get 0.
		for(int i=0; i < this.progressImages.Length; i++)
		{
			if (rest > 0.2f)//full fill
			{
				// The pop animation and full fillAmount are applied only when the sprite is not
				// already the icon sprite.
				if (this.progressImages[i].sprite != this.currentSpriteSet.icon)//full fill(sprite not changed)
				{
					iTween.ScaleFrom(this.progressImages[i].gameObject, iTween.Hash("islocal",true,"scale", Vector3.one*1.2f,"time", 0.3f,"easetype", iTween.EaseType.easeInQuint));

					this.progressImages[i].sprite = this.currentSpriteSet.icon;
					this.progressImages[i].fillAmount = 1.0f;
				}
				rest -= 0.2f;
			}
			else if (rest > 0f)//partial fill
			{
				this.progressImages[i].sprite = this.currentSpriteSet.icon; ;
				this.progressImages[i].fillAmount = rest / 0.2f ;
				rest = 0;
			}
			else//unfill
			{
				this.progressImages[i].fillAmount = 0;			
			}
		}
		return true;
	}

	public Vector3 GetIconPosition()
	{
		// Index of the image the displayed value is in, clamped to the last image; e.g. 0.45 / 0.2
		// floors to 2.
		int index = Mathf.FloorToInt(tempprogress / 0.2f);
		if (index >= this.progressImages.Length)
		{
			index = this.progressImages.Length - 1;
		}
		return this.progressImages[index].transform.position;
	}

	public void UpdateProgress(float progress)
	{
		this.currentprogress = progress;
	}

	[Serializable]
	public struct MiniGameSprites
	{
		public string type;
		public Sprite icon;
		public Sprite flat;
		public Sprite bg;
	}
}
