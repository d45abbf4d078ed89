using System.Collections.Generic;
using UnityEngine;
using pellaNo.Manager;

namespace pellaNo.Rendering
{
	/// <summary>
	/// A loaded batch file (.blb2): sprites exported together into one image, each with its place
	/// in it, for the atlas named by the scene. The file, after the framework's file header
	/// (data code "BLB2"), holds the batch flags (Batch2DFlags), the entry count and per entry its
	/// x and y, then the sprite header as in a bl2d scene: type, width, height, hash, name length
	/// and name.
	/// </summary>
	public class Batch2DLoader
	{
		public static readonly int kBatch2DFileDataCode = gtHelpers.FourCC("BLB2");
		public static readonly int kBatch2DFileVersion = 1;

		public TextureAtlas atlas;
		public int flags;
		public List<blBatch2DSpriteEntry> entries = new List<blBatch2DSpriteEntry>();

		/// <summary>
		/// Reads the batch file for the atlas; null when the file cannot be read.
		/// </summary>
		public static Batch2DLoader BlResourceMgr_LoadBatch2DLoaderInt(TextAsset batchFile, TextureAtlas atlas)
		{
			gtBuffer buffer = gtBufferManager.GetBufferFromPool();
			BlErrorCode err = gtFileManager.LoadFile(batchFile, kBatch2DFileDataCode, kBatch2DFileVersion, buffer);
			if (err != BlErrorCode.kSuccess)
			{
				gtBufferManager.FreeBuffer(buffer);
				gtLogger.LogError("rendering", "Batch file could not be read: {0}", err);
				return null;
			}

			Batch2DLoader loader = new Batch2DLoader();
			loader.atlas = atlas;

			buffer.BeginRead();
			loader.flags = buffer.ReadInt32();
			int count = buffer.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				blBatch2DSpriteEntry entry = new blBatch2DSpriteEntry();
				entry.x = buffer.ReadInt32();
				entry.y = buffer.ReadInt32();

				SSpriteInfo sprite = new SSpriteInfo();
				sprite.spriteType = (SSpriteInfo.SpriteType)buffer.ReadInt32();
				sprite.spriteWidth = buffer.ReadInt32();
				sprite.spriteHeight = buffer.ReadInt32();
				sprite.hashVal = (int)buffer.ReadUInt32();
				int nameLength = buffer.ReadInt32();
				sprite.name = buffer.ReadString(nameLength);
				sprite.hashName = gtHelpers.Hash(sprite.name);

				// The quad spans the sprite from its origin; corner 3 is the far corner.
				sprite.verts[0] = new Vector2(0.0f, 0.0f);
				sprite.verts[1] = new Vector2(sprite.spriteWidth, 0.0f);
				sprite.verts[2] = new Vector2(0.0f, sprite.spriteHeight);
				sprite.verts[3] = new Vector2(sprite.spriteWidth, sprite.spriteHeight);

				entry.sprite = sprite;
				loader.entries.Add(entry);
			}

			gtBufferManager.FreeBuffer(buffer);
			return loader;
		}
	}
}
