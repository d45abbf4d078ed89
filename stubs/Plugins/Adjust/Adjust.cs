// Stands in for the Adjust SDK (com.adjust.sdk.Adjust): ad attribution is a service that is not rebuilt, so
// trackEvent sends nothing.
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
		}
	}
}
