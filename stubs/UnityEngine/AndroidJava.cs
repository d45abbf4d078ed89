// Stands in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass): no phone and no Java runtime are here,
// so calls reach nothing and answer the type's default; each call is written to the log ("[Android] class.method(args)"),
// so what the game tells the phone can be seen.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass))
				Log("<init>", args);
		}

		private void Log(string methodName, object[] args)
		{
			Player.WriteLog("Android", className + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a is string ? "\"" + a + "\"" : a ?? "null")) + ")");
		}

		public void Call(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return default(FieldType);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
