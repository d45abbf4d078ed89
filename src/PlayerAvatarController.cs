/*
 * Drives an avatar drawn by a FlashScene on the same object. Unless the object is a friend prefab,
 * Start loads the local player's avatar JSON into it through AvatarService. Clothes are applied by
 * matching customization slots, and the current state is serialized back into a JSON string for
 * saving or reading. A name label and rank badges come from a sprite array indexed by rank.
 */
using UnityEngine;
using pellaNo;
using pellaNo.Rendering;
using pellaNo.Animation;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerAvatarController : MonoBehaviour{
	private FlashScene flash;
	private string currentCustomizeData;
	private GameObject placementMarker;

	[SerializeField]
	private SpriteRenderer shadowRender;

	public GameObject PlacementMarker{ get{ return placementMarker; }}

	public int motionLevel = 0;
	public int rightHandMotionLevel = 0;
	public int leftHandMotionLevel = 0;

	public bool isFriendPrefab = false;

	public RankSpriteSet[] rankSpriteSet;
	public GameObject nameLabelObject;
	public Text nameLabel;
	public GameObject rankImageParent;
	public Image rankBG;
	public Image rankText;

	void Awake(){
		flash = GetComponent<FlashScene>();
		placementMarker = GetComponentInChildren<pellaNo.Objects.Marker>().gameObject;
	}

	void Start(){
		GetComponent<RectTransform>().sizeDelta = Vector3.zero;
		Initialize();
	}

	public void RepositionShadow() {
		// Placing the shadow one sorting step below the avatar layer makes it draw behind the
		// avatar.
		shadowRender.sortingOrder = flash.LayerSortingOrder - 1;
	}

	public void Initialize(){
		// Friend prefabs skip this, so they never load the local player's avatarJson.
		if (!isFriendPrefab) {
			currentCustomizeData = KwGameManager.GetInstance ().PlayerInfo.avatarJson;
			AvatarService.GetInstance ().LoadAvatarData (flash, currentCustomizeData, false);
		}
	}

	public void ShowNameLabel(){
		nameLabelObject.SetActive (true);
	}

	public void HideNameLabel(){
		nameLabelObject.SetActive (false);
	}

	public void InitializeUserData(string name, int rank){
		nameLabel.text = name;
		// The array is indexed before the check, so every rank, including 0, must be a valid
		// index. Rank 0 then hides the badge.
		RankSpriteSet rankSpriteSet = this.rankSpriteSet [rank];

		if (rank > 0) {
			rankImageParent.SetActive (true);
			rankBG.sprite = rankSpriteSet.bg;
			rankText.sprite = rankSpriteSet.text;

		} else {
			rankImageParent.SetActive (false);
		}
	}

	public void DressUpCloth(ClothModel cloth){
		// Every slot whose name equals the cloth category is changed. The avatar is then
		// serialized again, marked dirty and redrawn at once.
		foreach (SCustomizationSlot slot in flash.GetSceneData().slots)
		{
			if(slot.name == cloth.category){
				slot.ChangeCustomization(cloth.id,flash);
			}
		}
		currentCustomizeData = AvatarService.GetInstance().GetAvatarDataString(flash);
		flash.isDirty = true;
		flash.Update();
	}

	public void SaveAvatarData(){
		// Friend prefabs never save, so only the local player's avatar is stored.
		if (isFriendPrefab)
			return;

		currentCustomizeData = AvatarService.GetInstance().GetAvatarDataString(flash);
		AvatarService.GetInstance().SaveAvatarData(flash);
	}

	public Dictionary<string, object> GetAvatarCustomizeData(){
		// The string is built fresh from the scene, not from currentCustomizeData. The cast
		// expects the top-level JSON value to be an object.
		return (Dictionary<string, object>)Json.Deserialize(AvatarService.GetInstance().GetAvatarDataString(flash));
	}
}
