// Stands in for the Unity engine (UnityEngine.Input, UnityEngine.Touch): input keeps the state the start gives it.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public static class Input
	{
		internal static Vector3 pointer;
		internal static readonly bool[] buttonsDown = new bool[3];
		internal static readonly bool[] buttonsUp = new bool[3];
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get { return pointer; } }
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		// True in the frame the button went down.
		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown[button];
		}

		// True in the frame the button came up.
		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp[button];
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}
	}
}

namespace UnityEngine.StandIn
{
	// How the start works the stand-in's input: keys held and fingers on the screen for the next frame, text typed
	// into a field. EndFrame clears what lasts only one frame; the frame loop calls it after each frame.
	public static class DeviceInput
	{
		public static void HoldKeysForFrame(params KeyCode[] keys)
		{
			Input.keysHeld.UnionWith(keys);
		}

		public static void Type(UI.InputField field, string text)
		{
			field.Type(text);
		}

		// That many fingers on the screen.
		public static void TouchForFrame(int count)
		{
			for (int i = 0; i < count; i++)
				Input.touches.Add(new Touch());
		}

		public static void EndFrame()
		{
			for (int i = 0; i < Input.buttonsDown.Length; i++)
			{
				Input.buttonsDown[i] = false;
				Input.buttonsUp[i] = false;
			}
			Input.keysHeld.Clear();
			Input.touches.Clear();
		}
	}
}
