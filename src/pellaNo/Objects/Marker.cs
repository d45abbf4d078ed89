using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// A named spot of a FlashScene, made from one of its marker sprites. The scene moves it with
	/// its sprite frame and gives it the frame's sorting, which objects placed on the marker copy.
	/// The first position the scene computes for it is kept as its original position.
	/// </summary>
	public class Marker : MonoBehaviour
	{
		public string markerName;
		public int spriteID;
		public int sortOrder;
		public string sortingLayer = "Default";

		private Vector3 originalPosition;
		private bool hasOriginalPosition;

		public Vector3 OriginalPosition
		{
			get { return originalPosition; }
			set
			{
				originalPosition = value;
				hasOriginalPosition = true;
			}
		}

		public bool HasOriginalPosition
		{
			get { return hasOriginalPosition; }
		}

		public void SetSortingOrder(int order)
		{
			sortOrder = order;
		}

		public void SetSortingLayer(string layerName)
		{
			sortingLayer = layerName;
		}
	}
}
