/*
 * Chat window variant for phone calls. GetPhoneChatState decides whether a call may start now and
 * returns its node. SetupPhoneCall then styles the window as a call, applies NPC styling and a
 * face from the node, and refreshes the UI. Face images come from external files, with a bundled
 * default as fallback.
 */
using System;
using pellaNo;
using pellaNo.Manager;
using UnityEngine;
using UnityEngine.UI;
using pellaNo.Objects;
using pellaNo.UI;

public class KwPhoneChatWindow : KwChatWindow
{
	private bool m_initialized;
	
	[SerializeField]
	private Image faceImage;
	
	public void Start()
	{
		if(false == m_initialized)
		{
			m_initialized = true;
		}
	}
	
	public bool GetPhoneChatState(out ChatNodeData node)
	{
		// Calls are allowed only while the active quest list exists and is empty.
		node = null;
		
		// Bug #2329
		if(gtSingleton<QuestDataManager>.Instance.GetActiveQuests() == null || 
			gtSingleton<QuestDataManager>.Instance.GetActiveQuests().Count > 0)
		{
			return false;
		}
		
		if(gtGameManager.currentLocation == null)
		{
			return false;
		}
		
		// Bug #2327:オープニングおよびスタッフロールで出ないように
		if(Application.loadedLevelName.Contains("_") || 
			Application.loadedLevelName.Contains("customize") || 
			Application.loadedLevelName.Contains("shop") || 
			Application.loadedLevelName.Contains("Redcarpet") || 
			Application.loadedLevelName.Contains("Runway"))
		{
			return false;
		}
		
		if(gtSingleton<ChatDataManager>.Exists())
		{
			node = gtSingleton<ChatDataManager>.Instance.GetChatNodeForCall(0);
		}

		// No call when the manager is absent, has nothing for call 0, or offers the node already
		// active.
		if(node == null || node == ActiveChatNode)
		{
			return false;
		}

		return true;
	}

	public bool SetupPhoneCall(ChatNodeData node)
	{
		ChatNodeData targetNode = null;

		if(node == null)
		{
			if(gtSingleton<ChatDataManager>.Exists())
			{
				targetNode = gtSingleton<ChatDataManager>.Instance.GetChatNodeForCall(0);
			}

			if(targetNode == null || targetNode == ActiveChatNode)
			{
				return false;
			}
		}
		else
		{
			// A node passed in is used as is, without the checks above.
			targetNode = node;
		}

		this.ChatWindow.SetSpeakerName(targetNode.speakerName);
		this.ChatWindow.SetStyle(KwChatUIObject.ChatWindowStyle.PhoneCall);
		
		int npcId = 0;
		// Rank styling is reset first; it and the face change only when entityName is a number
		// with NPC data, otherwise the previous face stays.
		this.ChatWindow.StyleForNPC(0);
		if(int.TryParse(targetNode.entityName, out npcId))
		{
			KwNPCData npcData = KwMasterData.GetNPCDataById(npcId);
			if(npcData != null)
			{
				ChatWindow.StyleForNPC(npcData.Rank);
				SetFaceIcon(npcId.ToString());
			}
		}
		
		RefreshUI(targetNode);

		return true;
	}
	
	public void SetFaceIcon(string id, bool isNPC = false)
	{
		gtFileManager.LoadExternalTexture("NPC", id, delegate (Texture2D obj)
		{
			faceImage.sprite = AppUtility.CreateSpriteByTexture2D(obj);
			// White makes the face visible again after HideFaceIcon made it clear.
			faceImage.color = Color.white;
		}, delegate
		{
			faceImage.sprite = Resources.Load<Sprite>("Image/player_default_thumbnail");
			faceImage.color = Color.white;
		}, ".png");
	}
	
	public void HideFaceIcon()
	{
		faceImage.color = Color.clear;
	}
	
	public void AddClosedCallback(gtEventHandler.CallbackFunction func)
	{
		this.ChatWindow.AddCallback(stKwChatEventType.Closed, func, "PhoneChat");
	}
}
