// Stands in for the Adjust SDK (com.adjust.sdk.Adjust): ad attribution is a service that is not rebuilt, so
// trackEvent sends nothing and keeps each event it is given.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		/// <summary>The events tracked so far, oldest first.</summary>
		public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			lock (TrackedEvents)
			{
				TrackedEvents.Add(adjustEvent);
			}
		}
	}
}
