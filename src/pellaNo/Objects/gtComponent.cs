using System;
using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// The base of every component the game manager keeps (the static components and the prefab
	/// holders): a MonoBehaviour with its own gtEventHandler. Awake hands over to OnAwake, the
	/// Unity Update to OnUpdate. When the component goes away it raises EObjectEvent_Type.Destroyed
	/// with itself as the user data, which is how the game manager drops it from its lists.
	/// </summary>
	public class gtComponent : MonoBehaviour, IGtComponent
	{
		private gtEventHandler eventHandler;
		private bool destroyRaised = false;

		public gtEventHandler EventHandler
		{
			get
			{
				// Created on first access, so callbacks can be added before Awake has run.
				if (eventHandler == null)
				{
					eventHandler = new gtEventHandler();
				}

				return eventHandler;
			}
		}

		protected virtual void Awake()
		{
			OnAwake();
		}

		/// <summary>
		/// Called once from Awake.
		/// </summary>
		protected virtual void OnAwake()
		{
		}

		protected void Start()
		{
		}

		public void Update()
		{
			OnUpdate();
		}

		/// <summary>
		/// Called every frame from Update.
		/// </summary>
		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// Raises the destroyed event at once, so the lists of the game manager are up to date when
		/// this returns, then destroys the game object at the end of the frame.
		/// </summary>
		public virtual void DestroyComponent()
		{
			RaiseDestroyed();
			Destroy(gameObject);
		}

		public virtual void OnPreSceneChange(string sceneName)
		{
		}

		public virtual void OnSceneChange()
		{
		}

		protected virtual void OnDestroy()
		{
			RaiseDestroyed();
		}

		private void RaiseDestroyed()
		{
			if (destroyRaised)
			{
				return;
			}

			destroyRaised = true;
			EventHandler.Raise(new gtEvent(EObjectEvent_Type.Destroyed, gameObject, this));
		}
	}
}
