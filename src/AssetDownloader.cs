using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Downloads the assets of the asset list from the image server into the local root directory,
/// where gtFileManager reads them. A zip asset is unpacked into a folder named after its path
/// (BL2D.zip/Player.bl2d.bytes); any other asset is kept as the file of its path. An asset whose
/// hash matches the one recorded at its last download is not fetched again; the record, the file
/// ".assets" in the root directory, goes when the directory is deleted.
/// </summary>
public class AssetDownloader
{
	private const int MAX_TRIES = 3;

	private const string RECORD_FILE = ".assets";

	private static AssetDownloader instance;

	private static readonly object instanceLock = new object();

	/// <summary>
	/// The asset list by path; the caller fills it before Download.
	/// </summary>
	public Dictionary<string, AssetDefinition> AssetDefinitions = new Dictionary<string, AssetDefinition>();

	private readonly string rootDirectory;

	private int lastDownloadId;

	private readonly Dictionary<int, int> remainingCounts = new Dictionary<int, int>();

	public static AssetDownloader Instance
	{
		get
		{
			lock (instanceLock)
			{
				if (instance == null)
				{
					instance = new AssetDownloader();
				}
				return instance;
			}
		}
	}

	public AssetDownloader()
	{
		rootDirectory = Application.persistentDataPath + "/assets";
		Directory.CreateDirectory(rootDirectory);
	}

	/// <summary>
	/// The folder the assets are kept in on this device.
	/// </summary>
	public string RootDirectory
	{
		get
		{
			return rootDirectory;
		}
	}

	/// <summary>
	/// The local path of an asset, where its downloaded version lies.
	/// </summary>
	public string GetFullVersionedPathByAssetPath(string assetPath)
	{
		return rootDirectory + "/" + assetPath;
	}

	/// <summary>
	/// Starts downloading the listed assets that are missing or changed and returns the id to
	/// follow them with. Paths without a definition are skipped.
	/// </summary>
	public int Download(List<string> assetPaths)
	{
		lastDownloadId++;
		int downloadId = lastDownloadId;

		Dictionary<string, string> record = ReadRecord();
		List<AssetDefinition> toDownload = new List<AssetDefinition>();
		foreach (string assetPath in assetPaths)
		{
			AssetDefinition definition;
			if (!AssetDefinitions.TryGetValue(assetPath, out definition))
			{
				continue;
			}
			string recordedHash;
			if (record.TryGetValue(assetPath, out recordedHash) && recordedHash == definition.Hash && AssetExists(definition))
			{
				continue;
			}
			toDownload.Add(definition);
		}

		remainingCounts[downloadId] = toDownload.Count;
		foreach (AssetDefinition definition in toDownload)
		{
			KwGameManager.BeginCoroutine(DownloadRoutine(downloadId, definition));
		}
		return downloadId;
	}

	/// <summary>
	/// How many assets of the download have not finished yet; a failed asset counts as finished.
	/// </summary>
	public int GetRemainingDownloadCount(int downloadId)
	{
		int remaining;
		remainingCounts.TryGetValue(downloadId, out remaining);
		return remaining;
	}

	private IEnumerator DownloadRoutine(int downloadId, AssetDefinition definition)
	{
		byte[] data = null;
		for (int tries = 0; tries < MAX_TRIES && data == null; tries++)
		{
			using (WWW www = new WWW(definition.Url))
			{
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					data = www.bytes;
				}
				else
				{
					gtLogger.LogError("AssetDownloader: " + definition.Path + ": " + www.error);
				}
			}
		}

		if (data != null)
		{
			Exception failure = null;
			Thread store = new Thread(() =>
			{
				try
				{
					Store(definition, data);
				}
				catch (Exception e)
				{
					failure = e;
				}
			});
			store.Start();
			while (store.IsAlive)
			{
				yield return null;
			}

			if (failure != null)
			{
				gtLogger.LogException(failure);
			}
			else
			{
				Dictionary<string, string> record = ReadRecord();
				record[definition.Path] = definition.Hash;
				WriteRecord(record);
			}
		}

		remainingCounts[downloadId]--;
	}

	private void Store(AssetDefinition definition, byte[] data)
	{
		string target = GetFullVersionedPathByAssetPath(definition.Path);
		Directory.CreateDirectory(Path.GetDirectoryName(target));
		if (definition.Type == AssetType.Zip)
		{
			string zipFile = target + ".download";
			File.WriteAllBytes(zipFile, data);
			if (Directory.Exists(target))
			{
				Directory.Delete(target, true);
			}
			new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(zipFile, target, string.Empty);
			File.Delete(zipFile);
		}
		else
		{
			File.WriteAllBytes(target, data);
		}
	}

	private bool AssetExists(AssetDefinition definition)
	{
		string target = GetFullVersionedPathByAssetPath(definition.Path);
		return definition.Type == AssetType.Zip ? Directory.Exists(target) : File.Exists(target);
	}

	/// <summary>
	/// The recorded hashes, one "path,hash" line per downloaded asset.
	/// </summary>
	private Dictionary<string, string> ReadRecord()
	{
		Dictionary<string, string> record = new Dictionary<string, string>();
		string file = rootDirectory + "/" + RECORD_FILE;
		if (!File.Exists(file))
		{
			return record;
		}
		foreach (string line in File.ReadAllLines(file))
		{
			int comma = line.LastIndexOf(',');
			if (comma > 0)
			{
				record[line.Substring(0, comma)] = line.Substring(comma + 1);
			}
		}
		return record;
	}

	private void WriteRecord(Dictionary<string, string> record)
	{
		Directory.CreateDirectory(rootDirectory);
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> entry in record)
		{
			lines.Add(entry.Key + "," + entry.Value);
		}
		File.WriteAllLines(rootDirectory + "/" + RECORD_FILE, lines.ToArray());
	}
}
