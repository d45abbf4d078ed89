/*
 * Singleton that connects chat dialogs to the game's currencies, rewards, quest events and saving,
 * and decides which chat windows show a node. Its constructor hooks these handlers into
 * ChatDataManager and adds a task-complete callback. Windows register themselves and are refreshed
 * whenever a chat or task completes.
 */
using UnityEngine;
using System.Collections.Generic;
using pellaNo.Manager;
using pellaNo.GameSystems.Conditioning;
using pellaNo.GameSystems;
using pellaNo.Components.UI.Extensions;
using pellaNo.Objects;

public class KwChatUIManager : gtSingleton<KwChatUIManager> {
	
	public ChatNodeData currentNodeData;
	
	public List<KwChatWindow> m_chatWindows = new List<KwChatWindow>();

	public KwChatUIManager()
	{
		// The chat hooks are added only if ChatDataManager already exists when this singleton is
		// constructed.
		if(ChatDataManager.Exists())
		{
			ChatDataManager.Instance.AddCanSpendCostItemCallback(CanSpendCostItem);
			ChatDataManager.Instance.AddSpendCostItemCallback(SetSpendCostItem);
			ChatDataManager.Instance.AddVarAdjustCallback(HandleVarAdjust);
			ChatDataManager.Instance.AddRewardCallback(HandleReward);
			ChatDataManager.Instance.AddEventCallback(HandleEvent);
			ChatDataManager.Instance.AddSaveCallback(Save);
		}
		
		gtTaskManager.Instance.AddTaskCompleteCallback(TaskCompleted);
		
	}
	
	private void Save()
	{
		KwGameManager.Instance.MarkForSave(true);
	}
	
	private bool CanSpendCostItem(ChatCostItem CostItem) 
	{
		switch(CostItem.costName)
		{
		case("cash"):
			if(KwGameManager.Instance.PlayerInfo.Coin >= CostItem.costValue)
			{
				return true;
			}
			else
			{
				// Shortfall in coins, converted to a diamond price. For example, a cost of 500
				// with 320 coins gives 180. An exchange dialog is offered, but the check still
				// returns false.
				var innerPrice = CostItem.costValue - KwGameManager.Instance.PlayerInfo.Coin;
				var outerPrice = ShopManager.GetInstance().CoinCalculateExchangeDiamond(innerPrice);
				
				HudController.GetInstance().ShowCoinExchangeModalDialog(innerPrice, outerPrice, 0,
					null,
					(data) => 
					{
					},
					null, null, "はい", "いいえ"
				);
				return false;
			}
		case("diamond"):
			// Diamonds can never be exchanged here; the balance must already cover the cost.
			return KwGameManager.Instance.PlayerInfo.Diamond >= CostItem.costValue;
		}
		// Any cost name other than "cash" or "diamond" returns false.
		return false;
	}
	
	void SetSpendCostItem(ChatCostItem CostItem)
	{
		switch(CostItem.costName)
		{
		case("cash"):
			// Deducts with no check of its own, so the matching CanSpendCostItem check is expected
			// to run first. Unknown cost names deduct nothing.
			KwGameManager.Instance.PlayerInfo.Coin -= CostItem.costValue;
			break;
		case("diamond"):
			KwGameManager.Instance.PlayerInfo.Diamond -= CostItem.costValue;
			break;
		}
	}
	
	private void HandleReward(QuestRewardData reward)
	{
		if(gtRewardManager.Instance != null)
		{
			// The reward appears at the mouse position in world space, with its id hashed.
			gtRewardManager.Instance.GenerateReward(Camera.main.ScreenToWorldPoint(Input.mousePosition), gtHelpers.Hash(reward.rewardId), reward.rewardAmount);
		}
	}
	
	private void HandleEvent(QuestEventData eventData)
	{
		KwQuestEventHandler.QuestEvent(eventData);
	}
	
	private void HandleVarAdjust(QuestVarChangeData varChange)
	{
		KwQuestEventHandler.VariableChange(varChange);
	}

	public void RegisterWindow(KwChatWindow chatWindow)
	{
		m_chatWindows.Add(chatWindow);
		SetWindowChatNode(chatWindow);
	}
	
	public void UnRegisterWindow(KwChatWindow chatWindow)
	{
		m_chatWindows.Remove(chatWindow);
	}
	
	public void ChatComplete(KwChatWindow chatWindow)
	{
		RefreshChatWindows();
	}
	
	private void TaskCompleted(pellaNo.GameSystems.Task task)
	{
		RefreshChatWindows();
	}
	
	public void RefreshChatWindows()
	{
		currentNodeData = null;
		ChatDataManager.Instance.nodeDataCache = null;
		// Windows are checked in registration order and refreshing stops at the first one that
		// gets a node. For example, if the second of three gets one, the third is not refreshed.
		for(int i=0; i<m_chatWindows.Count; ++i)
		{
			currentNodeData = SetWindowChatNode(m_chatWindows[i]);
			if(currentNodeData != null)
			{
				break;
			}
		}	
	}

	private ChatNodeData SetWindowChatNode(KwChatWindow chatWindow)
	{
		if(ChatDataManager.Exists())
		{
			// Looks up the node by the window's location and anchor ids, with the other keys zero.
			// The window is refreshed even when the result is null.
			var nodeData = ChatDataManager.Instance.GetChatNodeForEntity(chatWindow.LocationId, 0, chatWindow.AnchorId, 0);
			chatWindow.RefreshUI(nodeData);
			return nodeData;
		}
		return null;
	}
}
