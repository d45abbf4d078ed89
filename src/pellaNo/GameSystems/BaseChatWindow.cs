using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.UI;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// A chat window placed in the scene. It owns a canvas for its chat bubble, shows the chat node
	/// it is given page by page through a Window, and hands the option the player picks to the
	/// ChatDataManager. The anchor and location names say which chats belong here; an empty name
	/// matches any.
	/// </summary>
	public class BaseChatWindow : MonoBehaviour
	{
		/// <summary>
		/// One chat option as the window shows it: its text and the callback run when it is picked.
		/// </summary>
		public class Option
		{
			public string Text;
			public gtEventHandler.CallbackFunction Callback;
			public object CallbackData;

			public Option(string text, gtEventHandler.CallbackFunction callback, object callbackData)
			{
				Text = text;
				Callback = callback;
				CallbackData = callbackData;
			}
		}

		/// <summary>
		/// The pages of one chat node and its options, with a cursor on the page shown next.
		/// </summary>
		public class Window
		{
			public List<string> Pages = new List<string>();
			public List<Option> Options = new List<Option>();
			public int CurrentPage;

			public Window(ChatNodeData chatNode, gtEventHandler.CallbackFunction optionCallback)
			{
				if (chatNode.text != null)
				{
					Pages.AddRange(chatNode.text);
				}

				if (chatNode.options != null)
				{
					for (int i = 0; i < chatNode.options.Count; ++i)
					{
						Options.Add(new Option(chatNode.options[i].text, optionCallback, chatNode.options[i]));
					}
				}
			}

			/// <summary>
			/// The page under the cursor, or an empty string once the cursor is past the pages.
			/// </summary>
			public string GetCurrentPage()
			{
				if (CurrentPage < 0 || CurrentPage >= Pages.Count)
				{
					return string.Empty;
				}

				return Pages[CurrentPage];
			}

			/// <summary>
			/// True from the last page on, and also when there are no pages.
			/// </summary>
			public bool OnLastPage()
			{
				return CurrentPage >= Pages.Count - 1;
			}

			public void NextPage()
			{
				++CurrentPage;
			}
		}

		public string AnchorName = string.Empty;
		public string LocationName = string.Empty;

		private Window m_currentWindow;
		private ChatNodeData m_activeChatNode;
		private gtCanvas m_chatWindowCanvas;

		public Window CurrentWindow
		{
			get { return m_currentWindow; }
			set { m_currentWindow = value; }
		}

		public ChatNodeData ActiveChatNode
		{
			get { return m_activeChatNode; }
			set { m_activeChatNode = value; }
		}

		/// <summary>
		/// The canvas the chat bubble is placed on, made in Start.
		/// </summary>
		public gtCanvas ChatWindowCanvas
		{
			get { return m_chatWindowCanvas; }
		}

		/// <summary>
		/// Hash of the anchor name; 0 for an empty name, which matches any anchor.
		/// </summary>
		public int AnchorId
		{
			get { return string.IsNullOrEmpty(AnchorName) ? 0 : gtHelpers.Hash(AnchorName); }
		}

		/// <summary>
		/// Hash of the location name; 0 for an empty name, which matches any location.
		/// </summary>
		public int LocationId
		{
			get { return string.IsNullOrEmpty(LocationName) ? 0 : gtHelpers.Hash(LocationName); }
		}

		protected void Start()
		{
			if (m_chatWindowCanvas == null)
			{
				m_chatWindowCanvas = gtCanvas.CreateUICanvas("chat_window_canvas", RenderMode.WorldSpace);
				m_chatWindowCanvas.transform.SetParent(transform);
				m_chatWindowCanvas.transform.localPosition = Vector3.zero;
				m_chatWindowCanvas.transform.localScale = Vector3.one;
				m_chatWindowCanvas.Start();
			}
		}

		/// <summary>
		/// Makes a started copy of the bubble prefab on this window's canvas.
		/// </summary>
		protected T CreateChatWindow<T>(T prefab) where T : gtUIObject
		{
			T chatWindow = Instantiate(prefab);
			chatWindow.transform.SetParent(m_chatWindowCanvas.transform, false);
			chatWindow.Start();
			return chatWindow;
		}

		/// <summary>
		/// Shows the given node: it becomes the active node and its pages and options the current
		/// window. A node flagged to open by itself asks for the window to open.
		/// </summary>
		public virtual void RefreshUI(ChatNodeData chatNode)
		{
			ActiveChatNode = chatNode;
			if (chatNode == null)
			{
				return;
			}

			SetCurrentWindow(new Window(chatNode, ChatOptionSelected));

			if (chatNode.autoOpen)
			{
				AutoOpen();
			}
		}

		public virtual void SetCurrentWindow(Window window)
		{
			CurrentWindow = window;
		}

		/// <summary>
		/// Called with the option's data as the event's user data. An option the player cannot pay
		/// for goes to CannotAffordOption; one that leads to its next node shows that node; any
		/// other ends the conversation.
		/// </summary>
		public virtual void ChatOptionSelected(gtEvent e)
		{
			ChatOptionData option = (ChatOptionData)e.UserData;
			ChatNodeData nextChatNode;

			if (!gtSingleton<ChatDataManager>.Instance.ChatOptionSelected(option, out nextChatNode))
			{
				CannotAffordOption(option);
				return;
			}

			if (nextChatNode != null && nextChatNode == option.targetNode)
			{
				RefreshUI(nextChatNode);
			}
			else
			{
				ActiveChatNode = nextChatNode;
				LastChatOptionSelected();
			}
		}

		public virtual void CannotAffordOption(ChatOptionData optionData)
		{
		}

		public virtual void LastChatOptionSelected()
		{
		}

		public virtual void AutoOpen()
		{
		}
	}
}
