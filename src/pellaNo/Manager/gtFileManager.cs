/*
 * Loads game data bytes from several sources and passes them through LoadFile(byte[]). The sources
 * are disk paths, TextAssets (an asset bundle copy is preferred over the given or Resources asset)
 * and server downloads saved to local files. LoadFile(byte[]) reads an SFileHeader. Data without a
 * recognized header is copied to the caller's buffer whole. Headered data must match the expected
 * data code and version, and is then copied or ZLib-decompressed. Decompressed payloads are kept
 * in a static dictionary keyed by a hash of the file name and, for names without "bl2d", in files
 * under "/b" beneath the downloader root. The remaining helpers load textures, serialize objects,
 * encrypt strings with a password-derived key, and unzip archives on tracked background threads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using pellaNo.gtDebug;
using pellaNo.IO;

namespace pellaNo.Manager
{
	/// <summary>
	/// Handles loading of all data files.
	/// </summary>
	public static class gtFileManager
	{
		#region Constants
		/// <summary>
		/// Bit tested on SFileHeader.fileFlag through gtHelpers.GetBitState; when set, the payload
		/// is ZLib-decompressed, otherwise it is copied as stored.
		/// </summary>
		public const int kBlFileHeaderFlags_Compressed	= 1; // 0x00000001
		#endregion
		
		#region Attributes
		public static readonly string			kBlFileHeaderTag		= "BLFF";
		public static readonly string			kBlUnityFileHeaderTag	= "BLUF";		// UNITY
		#endregion

		/// <summary>
		/// Decompressed payloads keyed by gtHelpers.Hash of the name passed to LoadFile(byte[]);
		/// LoadFileFromCahce reads the same map, and nothing in this class removes entries, so they
		/// stay for the life of the process.
		/// </summary>
		static Dictionary<int, byte[]> uncompressByteCache = new Dictionary<int, byte[]>();
		
		/// <summary>
		/// Loads the original data from where it can be JSON, XML, text or custom.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="filePath">File path.</param> Given file path and file name.
		/// <param name="dataCode">Data code.</param> Data Id.
		/// <param name="version">Version.</param>
		/// <param name="buffer">Buffer.</param>
		public static BlErrorCode LoadFile(string filePath, int dataCode, int version, gtBuffer buffer, bool ignoreError = false)
		{
			// check if the file actually exists
			if ( !System.IO.File.Exists(filePath) )
			{
				// The returned code is whatever gtLogger.LogError hands back after logging the
				// path.
				return gtLogger.LogError("managers", BlErrorCode.kFileNotFound, filePath);
			}

			byte[] fileReadBytes = System.IO.File.ReadAllBytes(filePath);

			// check if the file is null or not
			if ( fileReadBytes.Length < 1 )
			{
				// A zero-length file is reported as kEndOfFile before any header parsing is tried.
				return gtLogger.LogError("managers", BlErrorCode.kEndOfFile, filePath);
			}

			// No file name is passed, so fileName is empty and the compressed branch neither reads
			// nor writes the memory or disk caches.
			return LoadFile(fileReadBytes, dataCode, version, buffer);
		}

		public static BlErrorCode LoadFile(TextAsset textAsset, int dataCode, int version, gtBuffer buffer)
		{
			// Convenience overload that discards the asset actually resolved.
			TextAsset ignored = null;
			return LoadFile(textAsset, dataCode, version, buffer, out ignored);
		}

		public static void LoadExternalTexture(string path, string filename, Action<Texture2D> onLoadAction, Action onErrorAction = null, string fileFormat = ".png") {
			string filePath = string.Empty;
			// Example: root "/data", path "img", filename "icon" and the default format give
			// "/data/img/icon.png".
			filePath += AssetDownloader.Instance.RootDirectory + "/" + path + "/" + filename + fileFormat;
			byte[] imageBuffer = ReadFromDisk(filePath);

			if(imageBuffer != null) {
				// The 1x1 size is only a start; LoadImage replaces it with the decoded image's
				// dimensions.
				Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB4444, false, true);
				texture.LoadImage(imageBuffer);

				onLoadAction.Invoke(texture);
			} else {
				// ReadFromDisk returns null and logs when the file is missing, which routes here.
				if(onErrorAction != null) onErrorAction.Invoke();
			}
		}

        public static void LoadExternalBl2DText(string path, string filename, Action<byte[]> onLoadAction, Action onErrorAction = null, string fileFormat = ".bytes")
        {
            string filePath = string.Empty;
            // Same path scheme as LoadExternalTexture, but the raw bytes are handed over
            // undecoded.
            filePath += AssetDownloader.Instance.RootDirectory + "/" + path + "/" + filename + fileFormat;
            byte[] textBytes = ReadFromDisk(filePath);

            if (textBytes != null)
            {
                onLoadAction.Invoke(textBytes);
            }
            else
            {
                if (onErrorAction != null) onErrorAction.Invoke();
            }
        }

		public static void LoadStreamingAssetsTexture(string path, Action<Texture2D> onLoadAction)
		{
			// The static class cannot run a coroutine itself, so KwGameManager hosts it.
			KwGameManager.BeginCoroutine(LoadStreamingAssetsRoutine(path, onLoadAction));
		}

		static IEnumerator LoadStreamingAssetsRoutine(string path, Action<Texture2D> onComplete)
		{
			string url = string.Empty;

			// The jar: URL addresses an entry under assets/ inside the archive at
			// Application.dataPath.
			url = "jar:file://" + Application.dataPath + "!/assets/" + path;

			WWW data = new WWW(url);

			// Suspends the coroutine until the WWW request completes.
			yield return data;

			// textureNonReadable yields a texture without a CPU-readable pixel copy.
			onComplete(data.textureNonReadable);
			yield return 0;
		}

		public static BlErrorCode LoadFile(TextAsset textAsset, int dataCode, int version, gtBuffer buffer, out TextAsset output)
		{
			// A null asset gets no bundle lookup; output is set to null because it is an out
			// parameter.
			if (textAsset == null)
			{
				output = null;
				return gtLogger.LogError("managers", BlErrorCode.kFileNotFound, string.Empty);
			}
			
			// Try and find this file in the AssetBundle
			output = AssetBundleManager.LoadFile<TextAsset>(textAsset.name);
			
			// If not in Assetbundle, then try the original file
			if (output == null) {
				output = textAsset;
			}

			// Unity's bool conversion also treats a destroyed object as false, not just a null
			// reference.
			if (!output)
			{
				return gtLogger.LogError("managers", BlErrorCode.kFileNotFound, string.Empty);
			}


			// The asset name becomes the cache key, so its decompressed result is reused on later
			// loads of the same name.
			return LoadFile(output.bytes, dataCode, version, buffer, textAsset.name);
		}

        public static bool LoadFileFromCahce(int hash, gtBuffer buffer)
        {
            // The hash must be computed like the one LoadFile(byte[]) stores, which is
            // gtHelpers.Hash of the name or path passed to it.
            if (uncompressByteCache.ContainsKey(hash))
            {
                byte[] cachedBytes = uncompressByteCache[hash];
                buffer.EnsureCapacity(cachedBytes.Length);
                if (cachedBytes != null) buffer.AppendData(cachedBytes, 0, cachedBytes.Length);
                // On a hit the cached bytes are appended after whatever the buffer already holds.
                return true;
            }

            return false;

        }

		/// <summary>
		/// Loads the original data from where it can be JSON, XML, text or custom.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="data">data.</param> Byte array from File.
		/// <param name="dataCode">Data code.</param> Data Id.
		/// <param name="version">Version.</param>
		/// <param name="buffer">Buffer.</param>
		public static BlErrorCode LoadFile(byte[] data, int dataCode, int version, gtBuffer buffer, string fileName = "")
		{
			// Checking if the Length of the File data is not 0
			if ( null == data || data.Length < 1 ) 
			{
                // Null and empty arrays are both treated as end of file.
                gtDebugConsole.Log("data is null or zero");
				return gtLogger.LogError("managers", BlErrorCode.kEndOfFile, string.Empty);
			}

			// Temporary buffer borrowed from gtBufferManager; each return below hands it back with
			// FreeBuffer.
			gtBuffer infoBuffer	= gtBufferManager.GetPrimaryLoadBuffer();
			infoBuffer.AppendData(data);

			BlErrorCode error = BlErrorCode.kSuccess;

			// AppendData reports failure through lastError; since BeginRead has not run yet, this
			// path calls Unlock instead of EndRead.
			if (infoBuffer.lastError != BlErrorCode.kSuccess)
			{
                gtDebugConsole.Log("has error");
				error = infoBuffer.lastError;
				infoBuffer.Unlock();
				gtBufferManager.FreeBuffer(infoBuffer);
				return error;
			}

			// Reading starts at the beginning so the header is parsed first.
			infoBuffer.BeginRead();

			SFileHeader fileHeader	= new SFileHeader();
			// kNotBlFile means the bytes have no recognized header and are treated as raw data.
			error = fileHeader.Read(infoBuffer);
			if (error == BlErrorCode.kNotBlFile) // it may be a json file or other type or file
			{
				// We simply load the whole file to output.
				gtBuffer.CopyBuffer(infoBuffer, buffer, -1);

				// Release the temp buffer.
				infoBuffer.EndRead();
				gtBufferManager.FreeBuffer(infoBuffer);

				return BlErrorCode.kSuccess;
			}
			else
			{
				// Example: a header with data code 7 loaded by a caller expecting 8 fails here
				// with kBadDataCode; both a text message and the code are logged.
				if (fileHeader.dataCode != dataCode)
				{
					gtLogger.LogError("managers", "Bad Data Code");
					infoBuffer.EndRead();
					gtBufferManager.FreeBuffer(infoBuffer);
					return gtLogger.LogError("managers", BlErrorCode.kBadDataCode, string.Empty);
				}


				// Only an exact version match is accepted; there is no fallback for older or newer
				// files.
				if (fileHeader.version != version)
				{
					gtLogger.LogError("managers", "Bad Version");
					infoBuffer.EndRead();
					gtBufferManager.FreeBuffer(infoBuffer);
					return gtLogger.LogError("managers", BlErrorCode.kBadVersion, string.Empty);
				}

                // Lookup order for compressed data: memory cache, then the disk cache file, then
                // actual decompression.
                if (gtHelpers.GetBitState(fileHeader.fileFlag, kBlFileHeaderFlags_Compressed))
                {
                    byte[] uncompress = null;
                    if (!String.IsNullOrEmpty(fileName) && uncompressByteCache.ContainsKey(gtHelpers.Hash(fileName)))
                    {
                        uncompress = uncompressByteCache[gtHelpers.Hash(fileName)];
                    }
                    else
                    {
						// First Level Memory Cache. Third Level Disk Cache (First is Internet).
						if (!fileName.Contains("bl2d") && !String.IsNullOrEmpty(fileName)) { // To prevent from freezing up on lagging-storage smartphone, we have largely disable them cache in order to improve performance.
							// The disk cache file is named by the decimal hash; if the hash were
							// 12345 the file would be root/b/12345.
							uncompress = ReadFromDisk(AssetDownloader.Instance.RootDirectory + "/b/" + gtHelpers.Hash(fileName).ToString());
						}

                        if (null == uncompress)
                        {
                            // Decompression is given the temp buffer and the size recorded in the
                            // header.
                            uncompress = blCompression.Uncompress(infoBuffer, fileHeader.fileSize, ECompressionType.ZLib);
							if (!fileName.Contains("bl2d") && !String.IsNullOrEmpty(fileName)) {
								WriteToDisk(AssetDownloader.Instance.RootDirectory + "/b", gtHelpers.Hash(fileName).ToString(), uncompress);
							}
                        }
						if(!String.IsNullOrEmpty(fileName) && null != uncompress && uncompress.Length > 0) { // if uncompress is length 0, that means cache data is not successfully done in downloading time.
                        	// Dictionary.Add throws on duplicate keys; this branch runs only after
                        	// ContainsKey found no entry for this hash.
                        	uncompressByteCache.Add(gtHelpers.Hash(fileName), uncompress);
						}
                    }

                    // The output buffer is grown to the payload size before appending.
                    buffer.EnsureCapacity(uncompress.Length);
                    if(uncompress != null) buffer.AppendData(uncompress, 0, uncompress.Length);

                }
                else
                {
                    // Copy to buffer.
                    buffer.EnsureCapacity(fileHeader.fileSize);
                    // Exactly fileSize bytes are copied; a failure still releases the temp buffer
                    // before returning the error.
                    error = gtBuffer.CopyBuffer(infoBuffer, buffer, fileHeader.fileSize);
                    if (error != BlErrorCode.kSuccess)
                    {
                        // Release the temp buffer.
                        infoBuffer.EndRead();
                        gtBufferManager.FreeBuffer(infoBuffer);

                        return error;
                    }
                }
			}

			// Success path releases the temp buffer the same way the error paths do.
			infoBuffer.EndRead();
			gtBufferManager.FreeBuffer(infoBuffer);
			
			return BlErrorCode.kSuccess;
		}
		
		/// <summary>
		/// Loads the file from resource.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="directory">Directory.</param>
		/// <param name="fileName">File name.</param>
		/// <param name="dataCode">Data code.</param>
		/// <param name="version">Version.</param>
		/// <param name="buffer">Buffer.</param>
		public static BlErrorCode LoadFileFromResource(string directory, string fileName, int dataCode, int version, gtBuffer buffer, bool ignoreErrorOutput = false)
		{
			// Convenience overload that discards the resolved asset.
			TextAsset ignored = null;
			return LoadFileFromResource(directory, fileName, dataCode, version, buffer, out ignored, ignoreErrorOutput);
		}

		public static IEnumerator CacheExternalSprite(string path, string fileName)
		{
			string resourcePath = null;
			if(path != null) {
				// A null path falls back to the application's temporary cache directory.
				resourcePath = path +"/"+ fileName;
			} else {
				resourcePath = Application.temporaryCachePath +"/"+ fileName;
			}

			byte[] byteArray = null;
			// An existing file is left untouched, so nothing is fetched again.
			if(!File.Exists(resourcePath))
			{
				// The master version is part of the query string, so each version requests its own
				// URL.
				WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/ExternalSprites/" + fileName + "?m=" + KwGameManager.MasterVersion.ToString() + "&u=DEVICE_UID_PLACEHOLDER");
				yield return www;
				
				if (string.IsNullOrEmpty(www.error))
				{
					byteArray = www.bytes;
					string targetDir = path != null ? path : Application.temporaryCachePath;
					// The write runs on a separate thread so the file write does not happen inside
					// the coroutine; the closure captures byteArray and targetDir.
					System.Threading.Thread writeThread = new System.Threading.Thread(delegate() { 
						WriteToDisk(targetDir, fileName, byteArray);
					});
					writeThread.Start();
				}
				else
				{
					Debug.LogError("Invalid data detected");
				}
			}

			yield return 0;
		}

		private static byte[] DownloadByniary (string path, string fileName)
		{
			byte[] byteArray = null;
			
            // Synchronous download that polls isDone for at most 5 seconds of real time, blocking
            // the caller meanwhile.
            float lastTime = Time.realtimeSinceStartup;
            WWW www = new WWW(path);
            while (!www.isDone)
            {
                if (Time.realtimeSinceStartup - lastTime > 5f) break;
            }

			// A download cut off by the wait is no data: LoadExternalFile then tries again.
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				byteArray = www.bytes;
				// The file is written to root/ExternalSprites on a background thread, while the
				// bytes are returned to the caller right away.
				System.Threading.Thread writeThread = new System.Threading.Thread(delegate() { 
					WriteToDisk(AssetDownloader.Instance.RootDirectory + "/" + "ExternalSprites", fileName, byteArray);
				});
				writeThread.Start();
			}
			else
			{
				Debug.LogError("Invalid data detected");
			}
			
			// Null means failure, which the retry loop in LoadExternalFile checks for.
			return byteArray;
		}
		
		/// <summary>
		/// Resolution order: memory cache by hash of the full path, then the file on disk, then up
		/// to three downloads, else a background download and an error.
		/// </summary>
		public static BlErrorCode LoadExternalFile(string path, string fileName, int dataCode, int version, gtBuffer buffer, bool ignoreErrorOutput = false)
		{
			string resourcePath = null;
			if(path != null) {
				resourcePath = path +"/"+ fileName;
			} else {
				resourcePath = Application.temporaryCachePath +"/"+ fileName;
			}
			
			// The cache key matches LoadFile(byte[]) because resourcePath is passed as its
			// fileName at the end.
			if(LoadFileFromCahce(gtHelpers.Hash(resourcePath), buffer)) return BlErrorCode.kSuccess;

			byte[] byteArray = null;

		// already downloaded? yes than load from cache //no than downloaded
			if(!File.Exists(resourcePath))
			{
				string url = KwServerRequest.ImageServerUrl + "/s/ExternalSprites/" + fileName + "?m=" + KwGameManager.MasterVersion.ToString() + "&u=DEVICE_UID_PLACEHOLDER";
				// Counting 3, 2, 1 gives three attempts; at up to 5 seconds each, a total failure
				// can block for about 15 seconds.
				for(int i=3; i>0; i--) {
					byteArray = DownloadByniary(url, fileName);
					if(byteArray != null) break;
				}
			}
			else
			{
				byteArray = ReadFromDisk(resourcePath);
			}


			if (null == byteArray)
			{
                // The coroutine fetches the file into path/fileName for later calls, but this call
                // still fails.
                KwGameManager.BeginCoroutine(DownloadLackedAsset(path, fileName));
                if (ignoreErrorOutput)
                    return BlErrorCode.kFileNotFound;
                else
                    return gtLogger.LogError("managers", BlErrorCode.kFileNotFound, resourcePath);
			}
		
			// Bytes from disk or download are parsed like any other data file, header checks
			// included.
			return LoadFile(byteArray, dataCode, version, buffer, resourcePath);
		}

		public static void ReadObject (string path, string fileName, Action<object> onLoadAction, Action onErrorAction)
		{
			try
			{
				// Any exception, whether from a missing file, bad data or one thrown inside
				// onLoadAction, ends in onErrorAction.
				using(FileStream stream = new FileStream(path + "/" + fileName, FileMode.Open, FileAccess.Read))
				{
					BinaryFormatter formatter = new BinaryFormatter();

					if(stream != null && stream.CanRead)
						onLoadAction.Invoke(formatter.Deserialize(stream));
					else if(onErrorAction != null)
						onErrorAction.Invoke();
				}
			}
			catch(Exception)
			{
				if(onErrorAction != null) onErrorAction.Invoke();
			}
		}
		public static void WriteObject (string path, string fileName, object obj)
		{
			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			// FileMode.Create overwrites an existing file, so the object replaces earlier
			// contents.
			using(FileStream stream = new FileStream(path + "/" + fileName, FileMode.Create, FileAccess.Write))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, obj);
			}
		}
		
		/// <summary> Saves any file to the disk. </summary>
		public static void WriteToDisk (string path, string fileName, byte[] bs) {
			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			// An existing file is truncated; a null array leaves an empty file behind.
			using(FileStream stream = new FileStream(path + "/" + fileName, FileMode.Create, FileAccess.Write))
			{
				if(bs != null) stream.Write(bs, 0, bs.Length);
			}
		}

		/// <summary> Given a path, this function returns the binary data from disk. </summary>
		public static byte[] ReadFromDisk(string path)
		{
			byte[] byteArray = null;
			
			if(File.Exists(path))
			{
				// The whole file is read into an array sized by stream.Length; the int cast limits
				// it to files under 2 GB.
				using(FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					if(stream != null) 
					{
						byteArray = new byte[stream.Length];
						stream.Read(byteArray, 0, (int)stream.Length);
					}
				}
			}
			else
			{
                // Null is the not-found signal that callers such as LoadExternalTexture and
                // LoadExternalFile test for.
                Debug.LogError(path + "not found");
				return null;
			}

			return byteArray;
		}

		/// <summary> Handles download a missing asset and import it automatically. </summary>
		public static IEnumerator DownloadLackedAsset(string path, string fileName)
		{
			// Same URL form as CacheExternalSprite, but the download is written to the given path
			// without first checking whether the file exists.
			WWW www = new WWW(KwServerRequest.ImageServerUrl + "/s/ExternalSprites/" + fileName + "?m=" + KwGameManager.MasterVersion.ToString() + "&u=DEVICE_UID_PLACEHOLDER");
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				byte[] byteArray = www.bytes;
				System.Threading.Thread writeThread = new System.Threading.Thread(delegate() { 
					WriteToDisk(path, fileName, byteArray);
				});
				writeThread.Start();
			}
			else
			{
				Debug.LogError("Invalid data detected");
			}
		}

		public static string EncryptString(string sourceString, string password)
		{
			// RijndaelManaged defaults to a 256-bit key, 128-bit block, CBC mode and PKCS7
			// padding; the text is encoded as UTF-16 and the ciphertext returned as Base64.
			RijndaelManaged RMCrypto = new RijndaelManaged();
			
			byte[] key, iv;
			// Key and IV both come from the password alone, so the same password and text always
			// produce the same Base64 output.
			GenerateKeyFromPassword(password, RMCrypto.KeySize, out key, RMCrypto.BlockSize, out iv);
			RMCrypto.Key = key;
			RMCrypto.IV = iv;
			
			byte[] encryptedSourceBytes = System.Text.Encoding.Unicode.GetBytes(sourceString);
			ICryptoTransform encryptor = RMCrypto.CreateEncryptor();
			
			byte[] cipherBytes = encryptor.TransformFinalBlock(encryptedSourceBytes, 0, encryptedSourceBytes.Length);
			encryptor.Dispose();
			
			return Convert.ToBase64String(cipherBytes);
		}
		
		public static string DecryptString(string sourceString, string password)
		{
			// Reverses EncryptString: Base64 decode, decrypt with the same derived key and IV,
			// then decode as UTF-16.
			RijndaelManaged RMCrypto = new RijndaelManaged();
 
			byte[] key, iv;
			GenerateKeyFromPassword(password, RMCrypto.KeySize, out key, RMCrypto.BlockSize, out iv);
			RMCrypto.Key = key;
			RMCrypto.IV = iv;
 
			// Convert.FromBase64String throws FormatException on input that is not valid Base64.
			byte[] encryptedSourceBytes = Convert.FromBase64String(sourceString);
			ICryptoTransform encryptor = RMCrypto.CreateDecryptor();
			
			byte[] cipherBytes = encryptor.TransformFinalBlock(encryptedSourceBytes, 0, encryptedSourceBytes.Length);
			encryptor.Dispose();
			
			return System.Text.Encoding.Unicode.GetString(cipherBytes);
		}
		
		/// <summary>
		/// PBKDF2 through Rfc2898DeriveBytes with a fixed salt and 1000 iterations; with default
		/// sizes the key takes the first 32 bytes and the IV the next 16 of one stream, so
		/// reordering the two calls changes both values.
		/// </summary>
		private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
		{
			byte[] salt = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
 
    		Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt);
    		rfc2898.IterationCount = 1000;
 
    		key = rfc2898.GetBytes(keySize / 8);
    		iv = rfc2898.GetBytes(blockSize / 8);
		}

		/// <summary>
		/// Loads the file from resource.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="directory">Directory.</param>
		/// <param name="fileName">File name.</param>
		/// <param name="dataCode">Data code.</param>
		/// <param name="version">Version.</param>
		/// <param name="buffer">Buffer.</param>
		public static BlErrorCode LoadFileFromResource(string directory, string fileName, int dataCode, int version, gtBuffer buffer, out TextAsset textAsset, bool ignoreErrorOutput = false)
		{
			string resourcePath = null;
			if(directory != null)
				resourcePath = directory+"/"+fileName;
			else
				resourcePath = fileName;

			// The bundle is searched by the bare file name, while the Resources fallback uses
			// directory/fileName.
			textAsset = AssetBundleManager.LoadFile<TextAsset>(fileName);

			if(textAsset == null) {
				textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));
			}

			if (textAsset == null)
			{
                if (ignoreErrorOutput)
                    return BlErrorCode.kFileNotFound;
                else
				    return gtLogger.LogError("managers", BlErrorCode.kFileNotFound, resourcePath);
			}

			// No file name is passed, so compressed resources are decompressed on every call
			// rather than cached.
			return LoadFile(textAsset.bytes, dataCode, version, buffer);
		}
		
		/// <summary>
		/// Loads the text file from resource.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="directory">Directory.</param>
		/// <param name="fileName">File name.</param>
		public static BlErrorCode LoadTextFileFromResource(string directory, string fileName, out TextAsset textAsset)
		{
			string resourcePath = null;
			if(directory != null)
				resourcePath = directory+"/"+fileName;
			else
				resourcePath = fileName;

			// Same bundle-then-Resources lookup as LoadFileFromResource, but it only reports
			// whether the asset was found and does no parsing.
			textAsset = AssetBundleManager.LoadFile<TextAsset>(fileName);

			if(textAsset == null)
				textAsset = Resources.Load<TextAsset>(resourcePath);


			if (textAsset == null)
			{
				return BlErrorCode.kFileNotFound;
			}
				
			return BlErrorCode.kSuccess;
		}

		/// <summary>
		/// Loads all text files of a directory from resource.
		/// </summary>
		/// <returns>The error code of the load.</returns>
		/// <param name="directory">Directory.</param>
		public static BlErrorCode LoadAllTextFilesFromResource(string directory, out TextAsset[] textAssets)
		{
			// Resources.LoadAll returns an empty array when nothing is found, so an empty
			// directory still gives kSuccess.
			textAssets = Resources.LoadAll<TextAsset>(directory);
			
			if (textAssets == null)
			{
				return BlErrorCode.kFileNotFound;
			}

			for(int i = 0; i < textAssets.Length; i++) {
				// Each asset found in Resources is swapped for a bundle copy of the same name, if
				// one exists.
				TextAsset output = AssetBundleManager.LoadFile<TextAsset>(textAssets[i].name);
				if(output != null) {
					textAssets[i] = output;
				}
			}
				
			return BlErrorCode.kSuccess;
		}

		public static int ThreadCount {
			get {
				// Number of extraction threads added but not yet finished; each thread removes
				// itself when done.
				return threadList.Count;
			}
		}

		#region For Writing Zip File into File Dir
		/// <summary>
		/// Set true just before an extraction thread is created and false at the end of that
		/// thread's work, so callers can poll it.
		/// </summary>
		public static bool extractingZip = false;

		/// <summary>
		/// Guarded by lock because worker threads remove themselves while other code may be adding.
		/// </summary>
		static List<System.Threading.Thread> threadList = new List<System.Threading.Thread>(); // referencing thread list

		public static void ExtractZipFile(string path, string zipfilename)
		{
			// Actual File where is the zip file.
			// This name should be synced with the given server.
			string zippath = AssetDownloader.Instance.RootDirectory + "/" + path + "/" + zipfilename; // uses external storage. the overload written at AssetDownloader.
			
			// A missing archive returns quietly without touching extractingZip.
			if(!File.Exists(zippath)) return;

			extractingZip = true;

			System.Threading.Thread extractThread = new System.Threading.Thread(delegate() {
				ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
				// Unpacks into the archive's own directory, and the archive is deleted afterwards.
				fastZip.ExtractZip(zippath, Path.GetDirectoryName(zippath), string.Empty);
				File.Delete(zippath);

				lock(threadList) {
					threadList.Remove(System.Threading.Thread.CurrentThread);
				}

				extractingZip = false;
			});
			extractThread.Priority = System.Threading.ThreadPriority.Highest;
			// The thread is added under lock before Start, so its own Remove cannot run before the
			// Add.
			lock(threadList) {
				threadList.Add(extractThread);
			}
			extractThread.Start();
		}
		#endregion
	}
}
