using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace pellaNo.Utilities
{
	/// <summary>
	/// Values that stay on the device for good (the A/B group, the device id): a small file of
	/// "key=value" lines under Application.persistentDataPath, kept apart from PlayerPrefs so that
	/// wiping the save leaves them. Each change is written at once.
	/// </summary>
	public static class PermData
	{
		private const string kFileName = "permdata.txt";

		private static Dictionary<string, string> values;

		public static bool VarExists(string name)
		{
			return Values.ContainsKey(name);
		}

		/// <summary>
		/// 0 when the value was never set.
		/// </summary>
		public static int GetInt(string name)
		{
			int result;
			string text;
			return Values.TryGetValue(name, out text) && int.TryParse(text, out result) ? result : 0;
		}

		public static void SetInt(string name, int value)
		{
			SetString(name, value.ToString());
		}

		internal static string GetString(string name)
		{
			string text;
			return Values.TryGetValue(name, out text) ? text : null;
		}

		internal static void SetString(string name, string value)
		{
			Values[name] = value;
			Write();
		}

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, kFileName); }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int separator = line.IndexOf('=');
							if (separator > 0)
							{
								values[line.Substring(0, separator)] = line.Substring(separator + 1);
							}
						}
					}
				}

				return values;
			}
		}

		private static void Write()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> entry in values)
			{
				lines.Add(entry.Key + "=" + entry.Value);
			}

			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}
}
