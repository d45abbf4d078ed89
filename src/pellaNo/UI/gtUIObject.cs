using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.UI
{
	/// <summary>
	/// Base of the framework's UI components. It raises and dispatches gtEvents through its own
	/// gtEventHandler and can be tweened through its alpha, colour, position, scale and size.
	/// Start may be called by hand on an object that has not been started yet (a fresh copy from
	/// Instantiate); Init then runs once, whichever call comes first.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class gtUIObject : MonoBehaviour, IGtEventHandler, IGtTweenable
	{
		private gtEventHandler eventHandler;
		private RectTransform m_rectTransform;
		private bool m_started;
		private float m_alpha = 1.0f;
		private List<KeyValuePair<object, gtEventHandler.CallbackFunction>> m_destroyListeners = new List<KeyValuePair<object, gtEventHandler.CallbackFunction>>();

		#region Properties

		public gtEventHandler EventHandler
		{
			get
			{
				// Created on first use, so callbacks can be added before Start has run.
				if (eventHandler == null)
				{
					eventHandler = new gtEventHandler();
				}

				return eventHandler;
			}
		}

		public RectTransform rectTransform
		{
			get
			{
				if (m_rectTransform == null)
				{
					m_rectTransform = GetComponent<RectTransform>();
					// A UI object always lives on a RectTransform; one is added if the object was
					// built without it.
					if (m_rectTransform == null)
					{
						m_rectTransform = gameObject.AddComponent<RectTransform>();
					}
				}

				return m_rectTransform;
			}
		}

		/// <summary>
		/// The size of the object, which is its RectTransform size.
		/// </summary>
		public virtual Vector2 Dimensions
		{
			get { return rectTransform.sizeDelta; }
			set { rectTransform.sizeDelta = value; }
		}

		/// <summary>
		/// The alpha of the graphic on this object; without a graphic the value is only kept.
		/// </summary>
		public virtual float Alpha
		{
			get
			{
				Graphic graphic = GetComponent<Graphic>();
				if (graphic != null)
				{
					return graphic.color.a;
				}
				return m_alpha;
			}
			set
			{
				m_alpha = value;
				Graphic graphic = GetComponent<Graphic>();
				if (graphic != null)
				{
					Color colour = graphic.color;
					colour.a = value;
					graphic.color = colour;
				}
			}
		}

		public virtual Color Colour
		{
			get
			{
				Graphic graphic = GetComponent<Graphic>();
				if (graphic != null)
				{
					return graphic.color;
				}
				return new Color(1.0f, 1.0f, 1.0f, m_alpha);
			}
			set
			{
				m_alpha = value.a;
				Graphic graphic = GetComponent<Graphic>();
				if (graphic != null)
				{
					graphic.color = value;
				}
			}
		}

		public Vector3 LocalPosition
		{
			get { return transform.localPosition; }
			set { transform.localPosition = value; }
		}

		public Vector3 LocalScale
		{
			get { return transform.localScale; }
			set { transform.localScale = value; }
		}

		#endregion

		#region Life cycle

		public void Start()
		{
			if (m_started)
			{
				return;
			}

			m_started = true;
			Init();
		}

		/// <summary>
		/// Set-up of the object; runs once, from the first Start call.
		/// </summary>
		protected virtual void Init()
		{
		}

		/// <summary>
		/// Tells every destroy listener that this object is going away. The event's user data is
		/// the listener that was registered with the callback.
		/// </summary>
		protected virtual void OnDestroy()
		{
			List<KeyValuePair<object, gtEventHandler.CallbackFunction>> listeners = new List<KeyValuePair<object, gtEventHandler.CallbackFunction>>(m_destroyListeners);
			m_destroyListeners.Clear();

			for (int i = 0; i < listeners.Count; ++i)
			{
				listeners[i].Value(new gtEvent(EObjectEvent_Type.Destroyed, gameObject, listeners[i].Key));
			}
		}

		#endregion

		#region IGtEventHandler

		public void AddCallback(Enum type, gtEventHandler.CallbackFunction func, object userData = null)
		{
			EventHandler.AddCallback(type, func, userData, true);
		}

		public void AddCallback(Enum type, MethodInfo method, object userData)
		{
			EventHandler.AddCallback(type, method, userData);
		}

		public void RemoveCallbacks(Enum type)
		{
			EventHandler.RemoveCallbacks(type);
		}

		public void RemoveCallbacks(Enum type, gtEventHandler.CallbackFunction func)
		{
			EventHandler.RemoveCallbacks(type, func);
		}

		public void Raise(gtEvent pEvent)
		{
			EventHandler.Raise(pEvent);
		}

		#endregion

		#region IGtTweenable

		public virtual void OnFadeTween(float fadeAmount)
		{
			Alpha = fadeAmount;
		}

		/// <summary>
		/// Sets the alpha of every graphic below this object, this one included.
		/// </summary>
		public virtual void OnChildAlphaTween(float alpha, float progress)
		{
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			for (int i = 0; i < graphics.Length; ++i)
			{
				Color colour = graphics[i].color;
				colour.a = alpha;
				graphics[i].color = colour;
			}
			m_alpha = alpha;
		}

		public void AddDestroyListener(object listener, gtEventHandler.CallbackFunction callback)
		{
			m_destroyListeners.Add(new KeyValuePair<object, gtEventHandler.CallbackFunction>(listener, callback));
		}

		public void RemoveDestroyListener(object listener, gtEventHandler.CallbackFunction callback)
		{
			for (int i = m_destroyListeners.Count - 1; i >= 0; --i)
			{
				if (m_destroyListeners[i].Key == listener && m_destroyListeners[i].Value == callback)
				{
					m_destroyListeners.RemoveAt(i);
				}
			}
		}

		#endregion
	}
}
