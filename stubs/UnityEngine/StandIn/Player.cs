// Part of the stand-in for the Unity engine (no Unity counterpart): the player loop that Unity runs for the
// scripts. The start (and the tests) drive it: settings, the scene table, frames, posting callbacks of network
// requests onto the loop's thread, finding live components to deliver taps to.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
	public static partial class Player
	{
		// ---- Settings (set by the start before the first frame) ----

		// Game time each frame adds (Time.deltaTime).
		public static float FrameStep = 1f / 30f;
		// How long a frame waits for a network request in flight when nothing has arrived yet (zero: no wait).
		public static TimeSpan WorkWait = TimeSpan.FromSeconds(10);
		public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		public static string TemporaryCachePath = Path.Combine(AppContext.BaseDirectory, "cache");
		// The folder Resources.Load reads (Resources/ beside the running program).
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string ProductName = "Game";
		public static string Version = "1.0";
		public static string BundleIdentifier = "com.example.game";
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static bool IsDebugBuild;
		// Where Debug.Log and the other log calls go.
		public static TextWriter LogOutput = Console.Out;

		// ---- State ----

		public static int FrameCount { get; private set; }
		public static string LoadedLevelName { get; private set; } = "";
		// Set by Application.Quit; at the end of that frame OnApplicationQuit is sent and HasQuit is set.
		public static bool QuitRequested;
		public static bool HasQuit { get; private set; }
		// What Application.OpenURL was given.
		public static readonly List<string> OpenedUrls = new List<string>();

		private static readonly object s_LogLock = new object();
		private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		private static readonly AutoResetEvent s_Signal = new AutoResetEvent(false);
		private static int s_Work;
		private static int s_Completed;
		private static int s_SeenCompleted;

		internal static void WriteLog(string kind, object message)
		{
			lock (s_LogLock)
				LogOutput.WriteLine("[" + kind + "] " + (message != null ? message.ToString() : "Null"));
		}

		// ---- Callbacks from other threads ----

		// A network request has gone out: frames wait (up to WorkWait) until something comes back.
		public static void BeginWork()
		{
			Interlocked.Increment(ref s_Work);
		}

		// The request is back; its callback (if any) runs on the loop's thread in the next frame.
		public static void EndWork(Action callback = null)
		{
			if (callback != null)
				s_Posted.Enqueue(callback);
			Interlocked.Increment(ref s_Completed);
			Interlocked.Decrement(ref s_Work);
			s_Signal.Set();
		}

		// Before a frame: while requests are in flight and none has come back since the last frame, wait.
		private static void WaitForWork()
		{
			DateTime deadline = DateTime.UtcNow + WorkWait;
			while (Volatile.Read(ref s_Work) > 0 && s_Posted.IsEmpty && Volatile.Read(ref s_Completed) == s_SeenCompleted)
			{
				TimeSpan left = deadline - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
					break;
				s_Signal.WaitOne(left);
			}
			s_SeenCompleted = Volatile.Read(ref s_Completed);
		}

		private static void RunPosted()
		{
			int count = s_Posted.Count;
			Action action;
			while (count-- > 0 && s_Posted.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---- Frames ----

		// One frame: Start, FixedUpdate, Update, Invoke calls, coroutines, LateUpdate, the canvases' rebuild,
		// end-of-frame coroutines, then the objects destroyed this frame go, scene loads are carried out and
		// the input of this frame is cleared.
		public static void Frame()
		{
			WaitForWork();
			FrameCount++;
			Time.s_DeltaTime = FrameStep;
			Time.s_Time += FrameStep;
			Time.StepRealTime(FrameStep);
			RunPosted();
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Started && c.m_Awoken && IsRunning(c))
				{
					c.m_Started = true;
					Messages.Call(c, "Start");
				}
			}
			SendToRunning("FixedUpdate");
			SendToRunning("Update");
			RunInvokes();
			StepRoutines(false);
			SendToRunning("LateUpdate");
			CanvasUpdate.Update();
			StepRoutines(true);
			RunDestroys();
			RunLoads();
			DeviceInput.EndFrame();
			if (QuitRequested && !HasQuit)
				Quit();
		}

		// Runs n frames, fewer if the game quits.
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !HasQuit; i++)
				Frame();
		}

		// Runs frames until the condition holds (checked before each frame); false if maxFrames passed first.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !HasQuit; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		// Sends OnApplicationQuit to the scripts and writes PlayerPrefs, as Unity does on quitting.
		public static void Quit()
		{
			if (HasQuit)
				return;
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Destroyed)
					Messages.Call(c, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
			HasQuit = true;
		}

		// Back to no objects, no scene and time zero (the scene table and the settings stay); PlayerPrefs are read
		// again from the file on next use.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					DestroyNow(go);
			}
			s_Objects.Clear();
			s_Components.Clear();
			s_Routines.Clear();
			s_Invokes.Clear();
			s_PendingDestroys.Clear();
			s_Loads.Clear();
			Action ignored;
			while (s_Posted.TryDequeue(out ignored))
			{
			}
			FrameCount = 0;
			Time.s_Time = 0f;
			Time.s_DeltaTime = 0f;
			LoadedLevelName = "";
			QuitRequested = false;
			HasQuit = false;
			OpenedUrls.Clear();
			PlayerPrefs.Unload();
		}

		private static bool IsRunning(Component c)
		{
			if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
				return false;
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		private static void SendToRunning(string message)
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (c.m_Started && IsRunning(c))
					Messages.Call(c, message);
			}
		}

		// ---- Finding things for the start (taps) ----

		// A type of the game or the engine by its name or full name.
		public static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.FullName == name || t.Name == name))
						return t;
				}
			}
			return null;
		}

		// The first component of that type name (or full name) on an active object of the loaded scenes.
		public static Component FindComponent(string typeName)
		{
			Component[] all = FindComponents(typeName);
			return all.Length > 0 ? all[0] : null;
		}

		public static Component[] FindComponents(string typeName)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && (c.GetType().Name == typeName || c.GetType().FullName == typeName))
					found.Add(c);
			}
			return found.ToArray();
		}

		// The path of an object from its root, as the start shows and taps it: names joined by '/', a name shared by
		// siblings followed by its place among them ("row[2]").
		public static string PathOf(Transform t)
		{
			string name = t.name;
			List<Transform> siblings = Siblings(t.m_Parent).FindAll(s => s.name == name);
			if (siblings.Count > 1)
				name += "[" + (siblings.FindIndex(s => ReferenceEquals(s, t)) + 1) + "]";
			return t.m_Parent == null ? name : PathOf(t.m_Parent) + "/" + name;
		}

		private static List<Transform> Siblings(Transform parent)
		{
			if (parent != null)
				return parent.m_Children.FindAll(c => !c.m_Destroyed);
			List<Transform> roots = new List<Transform>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					roots.Add(go.m_Transform);
			}
			return roots;
		}

		// The object at that path (as PathOf gives it), if it is active in the hierarchy.
		public static GameObject FindByPath(string path)
		{
			Transform t = null;
			foreach (string part in path.Split('/'))
			{
				string name = part;
				int place = 1;
				int open = part.LastIndexOf('[');
				if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out place))
					name = part.Substring(0, open);
				List<Transform> named = Siblings(t).FindAll(s => s.name == name);
				if (place < 1 || place > named.Count)
					return null;
				t = named[place - 1];
			}
			return t != null && t.m_GameObject.activeInHierarchy ? t.m_GameObject : null;
		}

		// The component of that type on the object, else on the nearest object above it, else below it (inactive
		// objects below too where asked): where the start's taps and typing find their handler. None is added to a
		// placeholder.
		public static Component FindNear(GameObject go, Type type, bool includeInactiveBelow)
		{
			return FindAbove(go, type) ?? Array.Find(go.GetComponentsInChildren<Component>(includeInactiveBelow), type.IsInstanceOfType);
		}

		// The component of that type on the object, or else on the nearest object above it; null if none has one.
		public static Component FindAbove(GameObject go, Type type)
		{
			for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
			{
				Component own = FindOwn(t.m_GameObject, type);
				if (own != null)
					return own;
			}
			return null;
		}

		// A typed argument as the parameter's type: an object or live component named by its path or (a single
		// live one) by its type; otherwise converted from the text. ArgumentException when it does not fit.
		private static object Convert(string arg, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = FindByPath(arg);
				object found = go != null ? (type == typeof(GameObject) ? (object)go : FindOwn(go, type)) : null;
				if (found == null)
				{
					Component[] live = Array.FindAll(FindComponents(arg), type.IsInstanceOfType);
					found = live.Length == 1 ? live[0] : null;
				}
				if (found == null)
					throw new ArgumentException("'" + arg + "' names no object with a " + type.Name + " (an object's path, or the type of a single live one)");
				return found;
			}
			try
			{
				if (type.IsEnum)
					return Enum.Parse(type, arg, true);
				return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				throw new ArgumentException("'" + arg + "' is no " + type.Name);
			}
		}

		// Calls a method by name with arguments (strings are converted to the parameter types, see Convert), as a
		// button bound to that handler does; a handler written as a coroutine is started. Exceptions of the handler
		// are logged; an argument that does not fit throws ArgumentException before the call. Optional parameters
		// left out take their defaults.
		public static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = Messages.Find(target.GetType(), method, args.Length);
			for (int n = args.Length + 1; m == null && n <= args.Length + 8; n++)
			{
				m = Messages.Find(target.GetType(), method, n);
				if (m != null && !m.GetParameters()[args.Length].IsOptional)
					m = null;
			}
			if (m == null)
				throw new MissingMethodException(target.GetType().FullName, method);
			ParameterInfo[] ps = m.GetParameters();
			object[] converted = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				if (i >= args.Length)
					converted[i] = ps[i].DefaultValue;
				else if (args[i] is string && pt != typeof(string) && pt != typeof(object))
					converted[i] = Convert((string)args[i], pt);
				else if (args[i] != null && !pt.IsInstanceOfType(args[i]))
					throw new ArgumentException(args[i] + " is no " + pt.Name);
				else
					converted[i] = args[i];
			}
			return Messages.Invoke(target, m, converted);
		}

		// The app goes to the background (paused) or comes back, as the phone tells the player: OnApplicationFocus
		// and OnApplicationPause to the live scripts.
		public static void Pause(bool paused)
		{
			if (paused)
				SendToLive("OnApplicationFocus", false);
			SendToLive("OnApplicationPause", paused);
			if (!paused)
				SendToLive("OnApplicationFocus", true);
		}

		private static void SendToLive(string message, bool value)
		{
			foreach (Component c in s_Components.ToArray())
			{
				MethodInfo m = Messages.Find(c.GetType(), message, 1);
				if (m != null && c.m_Awoken && IsRunning(c))
					Messages.Invoke(c, m, new object[] { value });
			}
		}
	}
}
