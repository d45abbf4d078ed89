// Stands in for the Unity engine (UnityEngine.GUI, GUILayout, GUILayoutOption, GUIStyle, GUIStyleState, GUISkin, Gizmos):
// the immediate-mode debug panels and editor gizmos draw nothing here, and no click reaches them.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle button { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUI
	{
		private static readonly GUISkin defaultSkin = new GUISkin();

		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get { return defaultSkin; } }

		/// <summary>
		/// Always false in this stub, unlike Unity, which returns true in the frame the button is
		/// clicked; GUILayout.Button below does the same.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void Box(Rect position, string text)
		{
		}

		// No typing reaches the panel: the text comes back as it went in.
		public static string TextArea(Rect position, string text)
		{
			return text;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption("width", width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption("height", height);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		/// <summary>
		/// Returns the text unchanged in this stub, unlike Unity, which returns the text as edited.
		/// </summary>
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
