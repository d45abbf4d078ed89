// Stands in for the Unity engine: the small engine enums the game's code names, with the engine's values.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum TextureFormat
	{
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		B = 98,
		D = 100
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}

	// Only the engine's own loading priority; KwMasterDataHandler names System.Threading's in full.
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
