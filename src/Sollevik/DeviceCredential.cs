using System;
using System.IO;
using UnityEngine;

namespace Sollevik
{
	/// <summary>
	/// The device's own id (CredentialType.Uiid), with which AuthorizeWithDevice signs the device in.
	/// It is made once and kept in a file of its own under the app's data folder, apart from PlayerPrefs,
	/// so that PlayerPrefs.DeleteAll (after a transfer) does not turn the device into a new one.
	/// </summary>
	internal static class DeviceCredential
	{
		private const string FileName = "sollevik-uiid";

		private static string uiid;

		public static string Uiid
		{
			get
			{
				if (uiid == null)
				{
					uiid = Load();
				}
				return uiid;
			}
		}

		private static string Load()
		{
			string folder = Application.persistentDataPath;
			if (string.IsNullOrEmpty(folder))
			{
				// No data folder: the id lasts as long as the program.
				return Guid.NewGuid().ToString("N");
			}

			string path = Path.Combine(folder, FileName);
			try
			{
				if (File.Exists(path))
				{
					string saved = File.ReadAllText(path).Trim();
					if (saved.Length > 0)
					{
						return saved;
					}
				}
				string made = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(folder);
				File.WriteAllText(path, made);
				return made;
			}
			catch (IOException e)
			{
				Logger.Log("DeviceCredential", "cannot keep the device id: " + e.Message);
				return Guid.NewGuid().ToString("N");
			}
			catch (UnauthorizedAccessException e)
			{
				Logger.Log("DeviceCredential", "cannot keep the device id: " + e.Message);
				return Guid.NewGuid().ToString("N");
			}
		}
	}
}
