using System;
using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// A gtComponent of which one instance lives at a time, reached through the static Instance.
	/// The game manager creates these from its prefabs; the instance is set when the component
	/// wakes and cleared when it is destroyed. Instance is null while none exists.
	/// </summary>
	public class gtStaticComponent<T> : gtComponent where T : gtStaticComponent<T>
	{
		private static T instance;

		public static T Instance
		{
			get { return instance; }
		}

		public static bool Exists()
		{
			return instance != null;
		}

		protected override void Awake()
		{
			instance = (T)this;
			base.Awake();
		}

		public override void DestroyComponent()
		{
			if (instance == this)
			{
				instance = null;
			}

			base.DestroyComponent();
		}

		protected override void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}

			base.OnDestroy();
		}
	}
}
