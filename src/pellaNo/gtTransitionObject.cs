/*
 * Exposes a UI Image's alpha, colour, rect size and its transform's local position and scale as
 * the values tweens set. It also keeps destroy listeners, each a listener paired with a callback.
 * When Unity destroys the object, each callback is called with a Destroyed event that carries its
 * listener as user data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace pellaNo
{
	/// <summary>
	/// The full-screen image that covers the screen during a scene change; the game manager fades
	/// it in and out by tweening its alpha.
	/// </summary>
	public class gtTransitionObject : MonoBehaviour, IGtTweenable
	{
		public Image image;

		private List<KeyValuePair<object, gtEventHandler.CallbackFunction>> destroyListeners = new List<KeyValuePair<object, gtEventHandler.CallbackFunction>>();

		public float Alpha
		{
			get { return image.color.a; }
			set
			{
				// Color is a struct, so a copy is changed and then written back whole.
				Color colour = image.color;
				colour.a = value;
				image.color = colour;
			}
		}

		public Color Colour
		{
			get { return image.color; }
			set { image.color = value; }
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

		public Vector2 Dimensions
		{
			get { return image.rectTransform.sizeDelta; }
			set { image.rectTransform.sizeDelta = value; }
		}

		public void OnFadeTween(float fadeAmount)
		{
			Alpha = fadeAmount;
		}

		/// <summary>
		/// The image has no children of its own to fade.
		/// </summary>
		public void OnChildAlphaTween(float alpha, float progress)
		{
		}

		public void AddDestroyListener(object listener, gtEventHandler.CallbackFunction callback)
		{
			// The same pair added twice is called twice.
			destroyListeners.Add(new KeyValuePair<object, gtEventHandler.CallbackFunction>(listener, callback));
		}

		public void RemoveDestroyListener(object listener, gtEventHandler.CallbackFunction callback)
		{
			// Removes every entry matching both listener and callback; no match does nothing.
			destroyListeners.RemoveAll(entry => entry.Key == listener && entry.Value == callback);
		}

		void OnDestroy()
		{
			// Copying and clearing first keeps callbacks that add or remove listeners from
			// changing this loop.
			KeyValuePair<object, gtEventHandler.CallbackFunction>[] listeners = destroyListeners.ToArray();
			destroyListeners.Clear();
			for (int i = 0; i < listeners.Length; ++i)
			{
				listeners[i].Value(new gtEvent(EObjectEvent_Type.Destroyed, gameObject, listeners[i].Key));
			}
		}
	}
}
