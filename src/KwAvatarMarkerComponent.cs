/*
 * Scene anchor that places avatars at its own position and sets up their facing and draw order.
 * InitalizeAllAvatarMarker clears the chat node cache, then has every marker read the scene's chat
 * node and show the player avatar, NPC avatars or a fallback player avatar. Random users and
 * friends are shown from a shared friend-avatar cache. For random users, InvokeRefresh then
 * attaches a generated chat node whose options depend on whether the player already follows that
 * user. PositionAvatar does the placement for every path, lining up a Marker inside the avatar
 * with this transform.
 */
using UnityEngine;
using pellaNo.Manager;
using pellaNo.Rendering;
using System.Collections.Generic;
using pellaNo.Objects;
using pellaNo.GameSystems.Conditioning;

public class KwAvatarMarkerComponent : MonoBehaviour {

	/// <summary>
	/// Random user last shown by PopOtherUser; InvokeRefresh and its follow check read it.
	/// </summary>
	public KwRandomUserData RandomUserData{ get; private set;}

	private ChatNodeData nodeData;

	public float         scaleRatio = 1.0f;

	public bool isRandomNPCMarker = true;

	public bool flipRandomNPC = true;

	/// <summary>
	/// Set once any avatar has been placed on this marker.
	/// </summary>
	private bool poped = false;
	
	private int extraMotionAvatarID = 0;

	private GameObject avatarObject;

	private bool alreadyBecomeFriend;

	public bool Poped
	{
		get{return poped;}
	}
	
	public static void InitalizeAllAvatarMarker(ChatNodeData nodeData)
	{
		// Clearing the cache makes the chat data manager rebuild node data instead of reusing a
		// stale node.
		pellaNo.Objects.gtSingleton<pellaNo.Manager.ChatDataManager>.Instance.nodeDataCache = null;
		var markers = GameObject.FindObjectsOfType<KwAvatarMarkerComponent>();
		foreach(var marker in markers)
		{
			marker.Initialize(nodeData);
		}
	}

	private void Initialize(ChatNodeData nodeData)
	{
		if(nodeData == null)
		{
			// With no node given, the node for the loaded level is fetched by its hashed name with
			// all other keys zero.
			nodeData = pellaNo.Objects.gtSingleton<pellaNo.Manager.ChatDataManager>.Instance.GetChatNodeForEntity(gtHelpers.Hash(Application.loadedLevelName), 0, 0, 0);
		}

		Marker marker = GetComponent<Marker>();
		
		if(nodeData != null)
		{
			foreach (AvatarInitializeItem avatar in nodeData.initializeAvatars)
			{
				// Matching is by substring of this object's name, so every entry whose anchor is
				// contained in it is placed on this marker.
				if (gameObject.name.Contains(avatar.anchor))
				{
					if(avatar.id == 0)
					{
						GameObject avatarPrefab = KwGameManager.Instance.PlayerAvatarObject;

						if(avatarPrefab == null)
						{
							// A missing player avatar returns from the whole method, so the
							// remaining entries are not processed.
							return;
						}
						avatarPrefab.SetActive(true);
						avatarPrefab.GetComponent<FlashScene>().flipX = avatar.flip;

						poped = true;

						FlashScene flashScene = avatarPrefab.GetComponent<FlashScene>();
						if(marker != null)
						{
							flashScene.LayerSortingOrder = marker.sortOrder;
							flashScene.SetSortingLayer(marker.sortingLayer);
						}

						PositionAvatar(avatarPrefab);
					}
					else
					{
						KwNPCData npc = KwMasterData.GetNPCDataById(avatar.id);

						bool exists = false;

						GameObject extraAvatar = null;

						foreach(ExtraMotionAvatarList aliveAvatar in KwGameManager.GetInstance().extraAvatarList)
						{
							if(aliveAvatar.id == avatar.id)
							{
								exists = true;	
								extraAvatar = aliveAvatar.obj;

								FlashScene extraAvatarFlash = extraAvatar.GetComponent<FlashScene>();

								// The avatar's data is loaded only when it has none yet. The file is
								// read at once, so the clone below is made with the data.
								if(extraAvatarFlash.dataBytes == null || extraAvatarFlash.DataBytes.Length == 0)
								{
									pellaNo.Manager.gtFileManager.LoadExternalBl2DText("BL2D.zip", extraAvatar.gameObject.name + ".bl2d",
										(data) => {
											extraAvatarFlash.DataBytes = data;
										},	
										null,
										".bytes"
									);
								}
								break;
							}
						}

						GameObject avatarPrefab;
						
						if(exists)
						{
							// An NPC with an extra-motion avatar is cloned from that live avatar.
							// Other NPCs take a cached avatar chosen by gender.
							avatarPrefab = GameObject.Instantiate(extraAvatar);
						}
						else
						{
							avatarPrefab = KwGameManager.Instance.GetNPCCache(npc.IsFemale);
						}

						if(avatarPrefab == null)
						{
							return;
						}

						avatarPrefab.GetComponent<AvatarRandomAnimator>().InitializeAnimationType(npc.motion);

						FlashScene flashScene = avatarPrefab.GetComponent<FlashScene>();
						// Loads the NPC's look, then applies the flip and the sorting order and
						// layer from this marker's Marker, if it has one.
						AvatarService.GetInstance().LoadAvatarData(flashScene, npc.AvatarData, false);
						flashScene.flipX = avatar.flip;
						if(marker != null)
						{
							flashScene.LayerSortingOrder = marker.sortOrder;
							flashScene.SetSortingLayer(marker.sortingLayer);
						}

						PositionAvatar(avatarPrefab);

						poped = true;
					}
				}
			}
		}
		else if(gameObject.name.Contains("01"))
		{
			GameObject avatarPrefab = KwGameManager.Instance.PlayerAvatarObject;

			if(avatarPrefab == null)
			{
				return;
			}
			avatarPrefab.SetActive(true);
			avatarPrefab.GetComponent<FlashScene>().flipX = false;

			poped = true;

			FlashScene flashScene = avatarPrefab.GetComponent<FlashScene>();

			if(marker != null)
			{
				flashScene.LayerSortingOrder = marker.sortOrder;
				flashScene.SetSortingLayer(marker.sortingLayer);
			}

			PositionAvatar(avatarPrefab);

		}
	}
	
	public void PopOtherUser(KwRandomUserData randomUser)
	{
		avatarObject = KwGameManager.GetInstance().GetFriendAvatarCache();

		if(avatarObject == null)
		{
			return;
		}

		KwChatWindow chatWindow = avatarObject.GetComponentInChildren<KwChatWindow>();
		if(chatWindow != null)
		{
			// Clears the window first so it shows no text from the previous user.
			chatWindow.RefreshUI(null);
		}

		// Sets the name and rank label for the random user.
		avatarObject.GetComponent<PlayerAvatarController>().InitializeUserData(randomUser.name, randomUser.rank); 
		avatarObject.GetComponent<PlayerAvatarController>().ShowNameLabel();

		RandomUserData = randomUser;

		PositionAvatar(avatarObject);
		
		if (avatarObject != null)
		{
			var flashObject = avatarObject.GetComponent<FlashScene>();
			flashObject.flipX = this.flipRandomNPC;
			
			Marker marker = GetComponent<Marker>();

			if(marker != null)
			{
				flashObject.LayerSortingOrder = marker.sortOrder;
				flashObject.SetSortingLayer(marker.sortingLayer);
			}

			AvatarService.GetInstance().LoadAvatarData(flashObject, randomUser.avatar);
		}

		// Chat setup is delayed 0.3 seconds through Invoke, which finds the method by its name
		// string.
		Invoke("InvokeRefresh", 0.3f);
	}

	public static void PopFriendUser(Dictionary<string, object> avatarData)
	{
		var markers = GameObject.FindObjectsOfType<KwAvatarMarkerComponent>();
		foreach(var marker in markers)
		{
			// Only markers named exactly "_avatar_02" show a friend.
			if(marker.gameObject.name == "_avatar_02")
			{
				marker.PopFriendAvatar(avatarData);
			}
		}
	}

	public void PopFriendAvatar(Dictionary<string, object> avatarData)
	{
		avatarObject = KwGameManager.GetInstance().GetFriendAvatarCache();

		if(avatarObject == null)
		{
			return;
		}

		// Friends are shown without a name label, and no chat node is attached.
		avatarObject.GetComponent<PlayerAvatarController>().HideNameLabel();

		PositionAvatar(avatarObject);
		
		if (avatarObject != null)
		{
			var flashObject = avatarObject.GetComponent<FlashScene>();
			flashObject.flipX = this.flipRandomNPC;
			
			Marker marker = GetComponent<Marker>();

			if(marker != null)
			{
				flashObject.LayerSortingOrder = marker.sortOrder;
				flashObject.SetSortingLayer(marker.sortingLayer);
			}

			AvatarService.GetInstance().LoadAvatarData(flashObject, avatarData);
		}
	}

	public void InvokeRefresh()
	{
		KwChatWindow window = avatarObject.GetComponentInChildren<KwChatWindow>();
		if(window != null && gameObject != null)
		{
			window.AnchorName = gameObject.name;
			window.LocationName = gtGameManager.currentLocation.SceneName;
			// Draws the chat canvas at sorting order 101.
			window.ChatWindowCanvas.SortingOrder = 101;
			// After the dialog closes, the window is unlocked, cleared and set up again, so the
			// random user's options come back.
			window.ChatWindow.onCompleteClose = () =>
			{
				window.Lock = false;
				window.RefreshUI(null);
				InvokeRefresh();
			};

			// The node is built only after the player's following list arrives. The response and
			// error callbacks do nothing, so on failure the window stays unlocked and empty.
			KwSystemManager.Instance.GetFollowingOfUserId(KwGameManager.Instance.PlayerInfo.UId, (result) =>
			{
				this.alreadyBecomeFriend = false;

				foreach(KwPlayerRelationDataModel dataModel in result)
				{
					// A match on uid anywhere in the following list hides the follow option.
					if(dataModel.UId == RandomUserData.uid)
					{
						this.alreadyBecomeFriend = true;
						break;
					}
				}

				ChatNodeData nodeData = this.GenerateNPCChatNode(RandomUserData);
				window.RefreshUI(nodeData);

				window.Lock = true;

			}, (response) =>
			{

			}, (error) =>
			{

			});
		}

	}
	
	private ChatNodeData GenerateNPCChatNode(KwRandomUserData userData)
	{
		// Builds a one-line greeting node. Each option carries one event keyed by the user's uid:
		// follow ("become_friend", uid, "0"), visit ("visit_friend_home", uid, "1") and close
		// ("pop_user_close", uid).
		ChatNodeData chatNode = new ChatNodeData();
		chatNode.chatTreeName = "makefrined";
		chatNode.text = new List<string>();
		chatNode.text.Add(userData.greetingText);
		chatNode.options = new List<ChatOptionData>();
		ChatOptionData chatOption = new ChatOptionData();
		chatOption.text = "フォローする";
		chatOption.costs = new List<ChatCostItem>();
		chatOption.ownerNode = chatNode;
		QuestOutcome outcome = new QuestOutcome();
		outcome.outcomeRewards = new List<QuestRewardData>();
		outcome.outcomeVarChanges = new List<QuestVarChangeData>();
		outcome.outcomeEvents = new List<QuestEventData>();
		QuestEventData outcomeEvent = new QuestEventData();
		outcomeEvent.eventType = "become_friend";
		outcomeEvent.eventParams = new List<string>();
		outcomeEvent.eventParams.Add(userData.uid.ToString());
		outcomeEvent.eventParams.Add("0");
		outcome.outcomeEvents.Add(outcomeEvent);
		chatOption.onSelectOutcome = outcome;
		
		// The follow option is built in every case but added only when the user is not yet
		// followed, so the node has two or three options.
		if(this.alreadyBecomeFriend == false)
		{
			chatNode.options.Add(chatOption);
		}

		chatOption = new ChatOptionData();
		chatOption.text = "部屋に遊びに行く";
		chatOption.costs = new List<ChatCostItem>();
		chatOption.ownerNode = chatNode;
		outcome = new QuestOutcome();
		outcome.outcomeRewards = new List<QuestRewardData>();
		outcome.outcomeVarChanges = new List<QuestVarChangeData>();
		outcome.outcomeEvents = new List<QuestEventData>();
		outcomeEvent = new QuestEventData();
		outcomeEvent.eventType = "visit_friend_home";
		outcomeEvent.eventParams = new List<string>();
		outcomeEvent.eventParams.Add(userData.uid.ToString());
		outcomeEvent.eventParams.Add("1");
		outcome.outcomeEvents.Add(outcomeEvent);
		chatOption.onSelectOutcome = outcome;
		chatNode.options.Add(chatOption);
		chatOption = new ChatOptionData();
		chatOption.text = "またあとでね！";
		chatOption.costs = new List<ChatCostItem>();
		chatOption.ownerNode = chatNode;
		outcome = new QuestOutcome();
		outcome.outcomeRewards = new List<QuestRewardData>();
		outcome.outcomeVarChanges = new List<QuestVarChangeData>();
		outcome.outcomeEvents = new List<QuestEventData>();
		outcomeEvent = new QuestEventData();
		outcomeEvent.eventType = "pop_user_close";
		outcomeEvent.eventParams = new List<string>();
		outcomeEvent.eventParams.Add(userData.uid.ToString());
		outcome.outcomeEvents.Add(outcomeEvent);
		chatOption.onSelectOutcome = outcome;
		chatNode.options.Add(chatOption);
		chatNode.locationName = gtGameManager.currentLocation.SceneName;
		chatNode.entityName = string.Empty;
		chatNode.speakerName = userData.name;
		chatNode.anchorName = gameObject.name;
		chatNode.style = "normal";
		chatNode.isCall = false;
		chatNode.autoOpen = false;
		chatNode.requirements = new List<ChatRequirementItem>();
		ChatRequirementItem requirementItem = new ChatRequirementItem();
		// Adds one "makefriend" requirement whose ranges are 0 and 0.
		requirementItem.requirementName = "makefriend";
		requirementItem.ranges = new List<int>();
		requirementItem.ranges.Add(0);
		requirementItem.ranges.Add(0);
		chatNode.requirements.Add(requirementItem);
		chatNode.initializeAvatars = new List<AvatarInitializeItem>();
		return chatNode;
	}
	
	private void PositionAvatar(GameObject avatarObject)
	{
		// position
		avatarObject.gameObject.SetActive(true);
		avatarObject.transform.SetParent(this.transform);
		// Sets the avatar's local x to 0 and its local y to minus this marker's world y, and keeps
		// the avatar's world z as its local z.
		avatarObject.transform.localPosition = new Vector3(0, -this.transform.position.y, avatarObject.transform.position.z);

		avatarObject.transform.localScale = Vector3.one * scaleRatio;
		
		Marker marker = avatarObject.GetComponentInChildren<Marker>();
		// Moves the avatar so its own Marker lands exactly on this transform. For example, if this
		// is at (2,3,0) and the avatar's marker is at (2,1,0), the avatar moves up by 2.
		var posDiff = this.transform.position - marker.transform.position;
		avatarObject.transform.position	+= posDiff;
		
		KwChatWindow chatWindow = avatarObject.GetComponentInChildren<KwChatWindow>();
		if(chatWindow != null)
		{
			chatWindow.RefreshUI(null);
		}
		// Any component under the avatar with a RepositionShadow method gets the call; it is not
		// an error if none has one.
		avatarObject.BroadcastMessage("RepositionShadow", SendMessageOptions.DontRequireReceiver);
	}
}
