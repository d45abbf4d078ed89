using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using pellaNo.Objects;
using pellaNo.Serialization;

namespace pellaNo.Manager
{
	/// <summary>
	/// Keeps the player's save: one file under Application.persistentDataPath holding a block of
	/// bytes for each piece of save data, keyed by its type id and name and stamped with its
	/// version. Load reads the file. RegisterSerializedData hands a piece its data (read from its
	/// block when the file has one of the same version, new otherwise) and keeps it, so that Save
	/// writes every registered piece back. A piece is written by its own SerializeOut when it is
	/// IGtSerializable, else with the binary formatter. WipeSave deletes the file and the blocks;
	/// the pieces stay registered, so the next Save writes what they hold then.
	/// </summary>
	public class gtSerializationManager : gtStaticComponent<gtSerializationManager>
	{
		private const string kSaveFileName = "gtsave.bin";
		private const int kSaveFileTag = 0x56535447; // "GTSV"

		private class SBlock
		{
			public string typeId;
			public string name;
			public int version;
			public byte[] data;
		}

		private class SRegistration
		{
			public string typeId;
			public string name;
			public int version;
			public object data;
		}

		private Dictionary<string, SBlock> blocks = new Dictionary<string, SBlock>();
		private List<SRegistration> registrations = new List<SRegistration>();

		private static string SaveFilePath
		{
			get { return Path.Combine(Application.persistentDataPath, kSaveFileName); }
		}

		public static void WipeSave()
		{
			if (File.Exists(SaveFilePath))
			{
				File.Delete(SaveFilePath);
			}

			if (Exists())
			{
				Instance.blocks.Clear();
			}
		}

		public SerializationManagerResult Load()
		{
			blocks.Clear();
			if (!File.Exists(SaveFilePath))
			{
				return SerializationManagerResult.OPERATION_COMPLETE;
			}

			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(SaveFilePath)))
				{
					if (reader.ReadInt32() != kSaveFileTag)
					{
						gtLogger.LogError("serialization", BlErrorCode.kNotBlFile, SaveFilePath);
						return SerializationManagerResult.OPERATION_FAILED;
					}

					int count = reader.ReadInt32();
					for (int i = 0; i < count; ++i)
					{
						SBlock block = new SBlock();
						block.typeId = reader.ReadString();
						block.name = reader.ReadString();
						block.version = reader.ReadInt32();
						block.data = reader.ReadBytes(reader.ReadInt32());
						blocks[Key(block.typeId, block.name)] = block;
					}
				}
			}
			catch (Exception exception)
			{
				// A broken file gives the game no save data rather than a half read one.
				blocks.Clear();
				gtLogger.LogError("serialization", "Failed to read the save: {0}", exception.Message);
				return SerializationManagerResult.OPERATION_FAILED;
			}

			return SerializationManagerResult.OPERATION_COMPLETE;
		}

		public SerializationManagerResult Save()
		{
			SerializationManagerResult result = SerializationManagerResult.OPERATION_COMPLETE;
			for (int i = 0; i < registrations.Count; ++i)
			{
				SRegistration registration = registrations[i];
				try
				{
					SBlock block = new SBlock();
					block.typeId = registration.typeId;
					block.name = registration.name;
					block.version = registration.version;
					block.data = Write(registration.data);
					blocks[Key(block.typeId, block.name)] = block;
				}
				catch (Exception exception)
				{
					// The piece keeps what it had in the file; the others are still written.
					gtLogger.LogError("serialization", "Failed to write the save data {0}/{1}: {2}", registration.typeId, registration.name, exception.Message);
					result = SerializationManagerResult.OPERATION_FAILED;
				}
			}

			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(SaveFilePath));
				using (BinaryWriter writer = new BinaryWriter(File.Create(SaveFilePath)))
				{
					writer.Write(kSaveFileTag);
					writer.Write(blocks.Count);
					foreach (SBlock block in blocks.Values)
					{
						writer.Write(block.typeId);
						writer.Write(block.name);
						writer.Write(block.version);
						writer.Write(block.data.Length);
						writer.Write(block.data);
					}
				}
			}
			catch (Exception exception)
			{
				gtLogger.LogError("serialization", "Failed to write the save: {0}", exception.Message);
				return SerializationManagerResult.OPERATION_FAILED;
			}

			return result;
		}

		/// <summary>
		/// Registering the same type id and name again replaces the piece kept for it.
		/// </summary>
		public void RegisterSerializedData<T>(string typeId, string name, int version, out T data) where T : new()
		{
			data = default(T);
			SBlock block;
			if (blocks.TryGetValue(Key(typeId, name), out block))
			{
				if (block.version == version)
				{
					try
					{
						data = Read<T>(block.data);
					}
					catch (Exception exception)
					{
						gtLogger.LogError("serialization", "Failed to read the save data {0}/{1}: {2}", typeId, name, exception.Message);
						data = default(T);
					}
				}
				else
				{
					gtLogger.LogWarning("serialization", "Save data {0}/{1} has version {2}, {3} is needed: it starts anew.", typeId, name, block.version, version);
				}
			}

			if (data == null)
			{
				data = new T();
			}

			registrations.RemoveAll(entry => entry.typeId == typeId && entry.name == name);
			SRegistration registration = new SRegistration();
			registration.typeId = typeId;
			registration.name = name;
			registration.version = version;
			registration.data = data;
			registrations.Add(registration);
		}

		private static string Key(string typeId, string name)
		{
			return typeId + "/" + name;
		}

		private static byte[] Write(object data)
		{
			IGtSerializable serializable = data as IGtSerializable;
			if (serializable == null)
			{
				return gtBinarySerializeWriter.SerializeObject(data);
			}

			gtBuffer buffer = new gtBuffer();
			BlErrorCode error = serializable.SerializeOut(buffer);
			if (error != BlErrorCode.kSuccess || buffer.lastError != BlErrorCode.kSuccess)
			{
				throw new gtException("Failed to write save data " + data.GetType().Name, error != BlErrorCode.kSuccess ? error : buffer.lastError);
			}

			byte[] bytes = new byte[buffer.Size];
			if (buffer.Size > 0)
			{
				Buffer.BlockCopy(buffer.Data, 0, bytes, 0, buffer.Size);
			}
			return bytes;
		}

		private static T Read<T>(byte[] bytes) where T : new()
		{
			if (!typeof(IGtSerializable).IsAssignableFrom(typeof(T)))
			{
				return (T)gtBinarySerializeReader.DeserializeObject(bytes, 0, bytes.Length);
			}

			T data = new T();
			gtBuffer buffer = new gtBuffer(bytes);
			buffer.BeginRead();
			BlErrorCode error = ((IGtSerializable)data).SerializeIn(buffer);
			BlErrorCode readError = buffer.EndRead();
			if (error != BlErrorCode.kSuccess || readError != BlErrorCode.kSuccess)
			{
				throw new gtException("Failed to read save data " + typeof(T).Name, error != BlErrorCode.kSuccess ? error : readError);
			}
			return data;
		}
	}
}
