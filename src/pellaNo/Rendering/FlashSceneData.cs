using System;
using UnityEngine;
using System.Collections.Generic;
using pellaNo.Serialization;
using pellaNo.Objects;
using pellaNo.Maths;
using pellaNo.Manager;

namespace pellaNo.Rendering
{
	/// <summary>
	/// Holds the main data for a single FlashScene.  This should
	/// be used as a container to interface with the pellaNo.Rendering.FlashScene
	/// component, since all the settings stored here can be accessed via that component.
	/// </summary>
	[Serializable]
	public class FlashSceneData
	{
		/// <summary>
		/// Both the four-character code and the current version are passed to
		/// gtFileManager.LoadFile, so any change to the field order read below must go together
		/// with a change to kBl2DSceneFileVersion.
		/// </summary>
		static public readonly int kBl2DSceneFileDataCode = gtHelpers.FourCC("BL2D");
		static public readonly int kBl2DSceneFileVersionV1 = 19;
		static public readonly int kBl2DSceneFileVersion = 21;
		
		[NonSerialized]
		public Vector2		cropBottomLeftPercent;		//!< If the flash file contains a crop transform, this holds the adjustment vector, expressed as a percnetage of the total with/height.
		public int			width;					//!< The width of the source FLA file.
		public int			height;					//!< The height of the source FLA file.
		public int			bitState;				
		[NonSerialized]
		public int			numFrames;				//!< The total maximum number of frames contained within this scene.
		public int			numTotalFrames;			//!< The total number of frames contained within this scene.
		public int			numSprites;				//!< The total number of sprite references contained within this scene.
		public float		fps;					//!< The frame rate that the scene was exported at.
		public int			numAnimations;			//!< The total number of BL animations contained within this scene.
		public int			numCustomizations;
		public List<SCustomizationSlot> slots = new List<SCustomizationSlot>();
		public Color		backColour;				//!< The background colour that the scene was exported with.
		public int			numUniqueSprites;
		public int[] 		startFramesPerSprite;
		public int[] 		numFramesPerSprite;
		public int[]		spriteFirstFrameIndex;	//!< An array containing the start frame index (into framesPool) that each sprite reference begins at.
		public int[]		animFrames;				//!< An array containing a frame index for each sprite reference, this represents the start frame if the actual sprite reference is of type AnimatedSprite.
		public SSceneFrame[]framesPool;				//!< An array containing every frame of data for every sprite reference of this FlashScene. Use the spriteFirstFrameIndex to retrieve the data for the start frame belonging to a specific sprite reference.
		public SSceneAnimation[] animations;		//!< A copy of every animation exported with this scene.
		public SSpriteInfo[]		spriteList;				//!< An array of the sprite info instances created with this scene.
		public SSpriteHeader[] 		spriteHeaders;
		public SSpriteHeader[] 		defaultSprites;
		public SCustomization[]	customizationList;
		public int			atlasWidth;					//!< The width of the atlas that the sprites for this scene were exported into.
		public int			atlasHeight;					//!< The height of the atlas that the sprites for this scene were exported into.
		public int			atlasHash;					//!< A unique hash for the atlas data. Useful to verify that a loaded atlas corresponds to this scene.
		public AtlasManager.blPixelFormat	pixelFormat;		//!< The PVR format that was applied to the atlas containing this scenes sprite data.
		[SerializeField]
		private SSceneFrame[] currTransforms;					//!< The currently used frame data for each sprite instance in this scene.
		
		/// <summary>
		/// Only valid after Init has filled spriteFirstFrameIndex; listIndex must be in the range 0
		/// to numSprites - 1.
		/// </summary>
		public int GetSpriteFirstFrameIndex(int listIndex)
		{
			return spriteFirstFrameIndex[listIndex];
		}
		
		/// <summary>
		/// Builds the frame-offset table and the runtime sprite list. It must run after one of the
		/// constructors, because it relies on numSprites, numFramesPerSprite and defaultSprites
		/// read from the file.
		/// </summary>
		public void Init( FlashScene flashScene )
		{
			// calculate first frame indices
			spriteFirstFrameIndex	= new int[numSprites];
			currTransforms			= new SSceneFrame[numSprites];
			
			// Running prefix sum over the per-sprite frame counts. For example, counts {3, 5, 2}
			// give first-frame indices {0, 3, 8}.
			int currStart = 0;
			for(int i=0; i< numSprites; ++i)
			{
				spriteFirstFrameIndex[i]= currStart;
				currStart += numFramesPerSprite[i];
			}
			
			// Retrieve the texture atlas that all the spirte data will be stored in (if we are running in play mode)
			TextureAtlas atlas = null;
			// Outside play mode the atlas stays null, and the atlas store step further down is
			// skipped to match.
			if(Application.isPlaying)
				atlas = AtlasManager.GetAtlasByName( flashScene.textureAtlas );
			
			// create the instances.
			spriteList 		= new SSpriteInfo[ defaultSprites.Length ];
			// Sprite headers that were LinearGradient entries were left null while loading, so
			// defaultSprites[i] may be null here.
			for(int i = 0; i < defaultSprites.Length; ++i)
			{
				byte[] bytes = null;
				spriteList[i] = null;
				// A LinearGradient entry gets an empty sprite, which draws nothing.
				if( defaultSprites[i] == null )
				{
					spriteList[i] = new SSpriteInfo();
					spriteList[i].name = string.Empty;
					continue;
				}
				
				if(spriteList[i] == null)
				{
					// If running in as application build, we need to construct/add the sprite to the texture atlas.
					spriteList[i] = SSpriteInfo.CreateFromExternalSpriteData( SSpriteInfo.GetBLSPName( defaultSprites[i].spriteWidth, defaultSprites[i].spriteHeight, (uint)defaultSprites[i].hashValue ), out bytes, false );
					// Returning early leaves every later entry of spriteList null, and leaves
					// their stored-sprite refs unset on the FlashScene.
					if( spriteList[i] == null )
					{
						gtLogger.LogError( "managers", "No Sprite found to add to atlas" );
						return;
					}
				}
					
					
				spriteList[i].name = defaultSprites[i].spriteName;
				// StoreNewSprite takes one byte array per sprite, and this StoredSprite holds
				// exactly one sprite.
				byte[][] texBytes = new byte[1][];
				texBytes[ 0 ]	  = bytes;

				if(Application.isPlaying)
				{
					StoredSprite storedSprite = atlas.StoreNewSprite( new StoredSprite( spriteList[i], null ), texBytes );
					
					// The sprite returned by the atlas replaces the loaded one, so later users see
					// the atlas-placed instance.
					spriteList[i] = storedSprite.sprites[ 0 ];
					
					// Store refs
					flashScene.SetStoredSpriteRef( storedSprite, i );
				}
			}
		}
		
		//! Constructs a new instance of FlashSceneData, loading data from a byte array.
		public FlashSceneData( Byte[] bytes, string fileName = "" )
		{
			// Load the file
			gtBuffer buffer = gtBufferManager.GetBufferFromPool();
			// The reads below are strictly sequential. Their order and count must match the file
			// layout exactly, or every later field is misread.
			gtFileManager.LoadFile( bytes, kBl2DSceneFileDataCode, kBl2DSceneFileVersion, buffer, fileName );

			// Read the data.
			buffer.BeginRead();
			
			// bitState is read first because HasUnscaledSprites tests bit 4 of it, and that result
			// decides how many fields are read further down.
			bitState 				= buffer.ReadInt32();
			cropBottomLeftPercent	= buffer.ReadVector2();
			width					= buffer.ReadInt32();
			height					= buffer.ReadInt32();
			// When the file holds unscaled art and the device is 2x, the scene size is doubled to
			// match.
			if( HasUnscaledSprites() && gtHelpers.GetIs2xDevice() )
			{
				width 				*= 2;
				height				*= 2;
			}
			numFrames				= buffer.ReadInt32();
			numTotalFrames			= buffer.ReadInt32();
			numSprites				= buffer.ReadInt32();
			fps						= buffer.ReadFloat();
			numAnimations			= buffer.ReadInt32();
			numCustomizations 		= buffer.ReadInt32();
			pixelFormat				= (AtlasManager.blPixelFormat)buffer.ReadInt32();
			backColour				= buffer.ReadColour();
			
			// Count of sprite headers in each header block below. This is distinct from
			// numSprites, which counts sprite references.
			numUniqueSprites		= buffer.ReadInt32();
			// sprite indices
			startFramesPerSprite	= new int[numSprites];
			for( int i=0; i < numSprites; ++i )
				startFramesPerSprite[i] = buffer.ReadInt32();
				
			numFramesPerSprite 		= new int[numSprites];
			for( int i=0; i < numSprites; ++i )
				numFramesPerSprite[i] = buffer.ReadInt32();

			// The length of animFrames is the sum of all per-sprite frame counts, so that sum is
			// computed before allocating.
			int totalNumFrames		= 0;
			
			for( int i=0; i < numSprites; ++i )
				totalNumFrames 		+= numFramesPerSprite[i];
			
			animFrames = new int[ totalNumFrames ];
			
			totalNumFrames = 0;
			for( int i=0; i < numSprites; ++i )
			{
				for( int j=0; j < numFramesPerSprite[i]; ++j )
				{
					animFrames[ totalNumFrames ] = buffer.ReadInt32();
					totalNumFrames++;
				}
			}
					
			
			// frames
			framesPool				= new SSceneFrame[ numTotalFrames ];
			for(int i=0; i < numTotalFrames; ++i)
			{
				framesPool[i] 					= new SSceneFrame();
				framesPool[i].visible 			= buffer.ReadBlBool();
				framesPool[i].depth   			= buffer.ReadFloat();
				framesPool[i].transform			= buffer.ReadMatrix2x3();
				framesPool[i].colour 			= buffer.ReadColour();
				framesPool[i].spriteId			= buffer.ReadInt32();
				framesPool[i].parallax			= buffer.ReadFloat();
				// -1 marks the frame as not yet tied to a submesh.
				framesPool[i].submeshIndex		= -1;
			}
			
			// This block is present in the file only when bit 4 is set. When the bit is clear,
			// every entry stays null.
			SSpriteHeader[] unscaledSprites = new SSpriteHeader[ numUniqueSprites ];
			if( HasUnscaledSprites() )
			{
				for( int i=0; i < numUniqueSprites; i++ )
				{
					SSpriteInfo.SpriteType spriteType	= (SSpriteInfo.SpriteType)buffer.ReadInt32();
					int spriteWidth						= buffer.ReadInt32();
					int spriteHeight					= buffer.ReadInt32();
					uint hashValue						= buffer.ReadUInt32();
					
					// read the sprite name
					int spriteNameLength				= buffer.ReadInt32();
					string spriteName					= buffer.ReadString( spriteNameLength );
					
					// Every header field is always read, whatever the type, so the stream position
					// stays aligned. Only Texture and RadialGradient produce a header;
					// LinearGradient leaves a null entry at that index.
					switch( spriteType )
					{
						case SSpriteInfo.SpriteType.Texture:
						case SSpriteInfo.SpriteType.RadialGradient:
							{
								unscaledSprites[i] = new SSpriteHeader();
								unscaledSprites[i].spriteName = spriteName;
								unscaledSprites[i].spriteType = spriteType;
								unscaledSprites[i].spriteWidth = spriteWidth;
								unscaledSprites[i].spriteHeight = spriteHeight;
								unscaledSprites[i].hashValue = (int)hashValue;
							}
							break;
							
						case SSpriteInfo.SpriteType.LinearGradient:
							break;
					}
				}
			}
			
			// The main header block always follows, whether or not the unscaled block came before
			// it.
			SSpriteHeader[] sprites = new SSpriteHeader[ numUniqueSprites ];
			for(int i=0; i < numUniqueSprites; ++i)
			{
				SSpriteInfo.SpriteType spriteType	= (SSpriteInfo.SpriteType)buffer.ReadInt32();
				int spriteWidth						= buffer.ReadInt32();
				int spriteHeight					= buffer.ReadInt32();
				uint hashValue						= buffer.ReadUInt32();

				// read the sprite name
				int spriteNameLength				= buffer.ReadInt32();
				string spriteName					= buffer.ReadString( spriteNameLength );
				
				switch( spriteType )
				{
					case SSpriteInfo.SpriteType.Texture:
					case SSpriteInfo.SpriteType.RadialGradient:
						{
							sprites[i] = new SSpriteHeader();
							sprites[i].spriteName = spriteName;
							sprites[i].spriteType = spriteType;
							sprites[i].spriteWidth = spriteWidth;
							sprites[i].spriteHeight = spriteHeight;
							sprites[i].hashValue = (int)hashValue;
						}
						break;
						
					case SSpriteInfo.SpriteType.LinearGradient:
						break;
				}
			}
			// A non-2x device uses the unscaled headers when they exist; a 2x device, or a file
			// without them, uses the main block.
			if( HasUnscaledSprites() && !gtHelpers.GetIs2xDevice() )
			{
				defaultSprites 		= unscaledSprites;
			}
			else
			{
				defaultSprites 		= sprites;
			}
			
			// animations.
			animations				= new SSceneAnimation[numAnimations];
			for(int i=0; i < numAnimations; ++i)
			{
				animations[i] = new SSceneAnimation();
				int animNameLength		= buffer.ReadInt32();
				animations[i].name 		= buffer.ReadString( animNameLength );
				animations[i].startFrame= buffer.ReadInt32();
				animations[i].endFrame 	= buffer.ReadInt32();
			}
				
			// Bit 2 of bitState marks whether a customization section follows. When it is clear,
			// customizationList stays null and slots stays empty.
			bool hasCustomizations = gtHelpers.GetBitState( bitState, 2 );
			
			if( hasCustomizations )
			{
				// Customizations
				// store them in order.
				customizationList 		= new SCustomization[ numCustomizations ];
				for( int i=0; i < numCustomizations; ++i )
				{
					customizationList[i] 		= new SCustomization();
					customizationList[i].excludeSlots = new List<string>();
					
					// Read the name
					int nameLength				= buffer.ReadInt32();
					customizationList[i].name	= buffer.ReadString( nameLength );
					// Read the group name
					int slotLength				= buffer.ReadInt32();
					customizationList[i].slot	= buffer.ReadString( slotLength );
					// Read the number of sprites
					customizationList[i].numSprites 	= buffer.ReadInt32();
					customizationList[i].sprites		= new List<SSpriteHeader>();
					
					int customizationHash 				= buffer.ReadInt32();
					customizationList[i].uuid			= customizationHash;
					
					bool slotExists						= false;
					string cSlotName					= customizationList[i].slot;
					// Slots are created the first time a slot name appears, so several
					// customizations can share one slot.
					foreach( SCustomizationSlot find_slot in slots )
					{
						if( find_slot.name == cSlotName )
						{
							slotExists					= true;
							break;
						}
					}
					
					if( !slotExists )
					{
						slots.Add( new SCustomizationSlot( cSlotName ) );
					}
					
					// Read the sprite data
					for( int j=0; j < customizationList[i].numSprites; ++j )
					{
						SSpriteHeader sprite	= new SSpriteHeader();
						int spriteNameLength	= buffer.ReadInt32();
						
						sprite.spriteName = buffer.ReadString( spriteNameLength );
						
						// split the name and category apart if it has one defined
						// NOTE: This will fail if there are multiple categories, however we only want the subtype anyway, so only pick the first name$category
						string[] name_cat = sprite.spriteName.Split('$');
						
						// Only a name of the form name$category is used to register a sprite name.
						// A name with no '$' or with several '$' is skipped here.
						if( name_cat.Length == 2 )
						{
							bool slotfound = false;
							
							foreach( SCustomizationSlot find_slot in slots )
							{
								if( find_slot.name == name_cat[1] )
								{
									find_slot.AddSpriteName( name_cat[0] );
									slotfound = true;
									break;
								}
							}
							
							if( !slotfound )
							{
								// Bit 2 is cleared before throwing, so HasCustomizations-style
								// checks on this instance then report no customizations.
								gtHelpers.SetBitState( ref bitState, 2, false );
								throw new gtException( "Missing catagory which should already exist! This is a CSV error. Ensure your catagories and sprite_name$catgory match one anorther!" );
							}
						}
						
						// An entry named "exclude" carries only a slot name. It reads no size,
						// hash or colour, and adds no sprite.
						if( sprite.spriteName == "exclude" )
						{
							int excludeSlotNameLength = buffer.ReadInt32();
							string slotName 		= buffer.ReadString( excludeSlotNameLength );
							
							customizationList[i].excludeSlots.Add( slotName );
						}
						else
						{
							
						
							sprite.spriteWidth		= buffer.ReadInt32();
							sprite.spriteHeight		= buffer.ReadInt32();
							
							sprite.hashValue		= buffer.ReadInt32();
							int unscaledWidth 		= 0;
							int unscaledHeight 		= 0;
							int unscaledHash 		= 0;
							// The three extra fields are in the file only when bit 4 is set, and
							// they must be consumed to stay aligned.
							if( HasUnscaledSprites() )
							{
								unscaledWidth 		= buffer.ReadInt32();
								unscaledHeight		= buffer.ReadInt32();
								unscaledHash		= buffer.ReadInt32();
							}
							sprite.spriteColor		= buffer.ReadColour();
							
							// On a 2x device with unscaled data, the size and hash from the second
							// set are used instead of the first.
							if( HasUnscaledSprites() && gtHelpers.GetIs2xDevice() )
							{
								sprite.spriteWidth = unscaledWidth;
								sprite.spriteHeight = unscaledHeight;
								sprite.hashValue	= unscaledHash;
							}
							
							customizationList[i].sprites.Add( sprite );
						}
					}
					
					// go and find the customization slot for this customization
					foreach( SCustomizationSlot slot in slots )
					{
						if( slot.name == customizationList[i].slot )
						{
							slot.customizations.Add( customizationList[i] );
							break;
						}
					}
				}
				// Slots are initialised only after every customization has been read and attached
				// to them.
				foreach( SCustomizationSlot slot in slots )
				{
					slot.Init( defaultSprites.Length > 0 );
				}
			}
			
			buffer.EndRead();
			gtBufferManager.FreeBuffer( buffer );
		}

		//! Constructs a new instance of FlashSceneData, loading data from a TextAsset.
		public FlashSceneData( TextAsset textFile )
		{
			// Load the file
			gtBuffer buffer = gtBufferManager.GetBufferFromPool();
			// Same layout as the byte-array constructor. Any format change must be made in both.
			gtFileManager.LoadFile( textFile, kBl2DSceneFileDataCode, kBl2DSceneFileVersion, buffer );

			// Read the data.
			buffer.BeginRead();
			
			bitState 				= buffer.ReadInt32();
			cropBottomLeftPercent	= buffer.ReadVector2();
			width					= buffer.ReadInt32();
			height					= buffer.ReadInt32();
			// When the file holds unscaled art and the device is 2x, the scene size is doubled to
			// match.
			if( HasUnscaledSprites() && gtHelpers.GetIs2xDevice() )
			{
				width 				*= 2;
				height				*= 2;
			}
			numFrames				= buffer.ReadInt32();
			numTotalFrames			= buffer.ReadInt32();
			numSprites				= buffer.ReadInt32();
			fps						= buffer.ReadFloat();
			numAnimations			= buffer.ReadInt32();
			numCustomizations 		= buffer.ReadInt32();
			pixelFormat				= (AtlasManager.blPixelFormat)buffer.ReadInt32();
			backColour				= buffer.ReadColour();
			
			numUniqueSprites		= buffer.ReadInt32();
			
			// sprite indices
			startFramesPerSprite	= new int[numSprites];
			for( int i=0; i < numSprites; ++i )
				startFramesPerSprite[i] = buffer.ReadInt32();
				
			numFramesPerSprite = new int[numSprites];
			for( int i=0; i < numSprites; ++i )
				numFramesPerSprite[i] = buffer.ReadInt32();

			// animFrames ends up with one entry per frame of each sprite, in sprite order.
			List<int> arrFrames = new List< int >();
			
			for( int i=0; i < numSprites; ++i )
			{
				for( int j=0; j < numFramesPerSprite[i]; ++j )
				{
					arrFrames.Add( buffer.ReadInt32() );
				}
			}
			
			animFrames = arrFrames.ToArray();
			
			// frames
			framesPool				= new SSceneFrame[ numTotalFrames ];
			for(int i=0; i < numTotalFrames; ++i)
			{
				framesPool[i] 					= new SSceneFrame();
				framesPool[i].visible 			= buffer.ReadBlBool();
				framesPool[i].depth   			= buffer.ReadFloat();
				framesPool[i].transform			= buffer.ReadMatrix2x3();
				framesPool[i].colour 			= buffer.ReadColour();
				framesPool[i].spriteId			= buffer.ReadInt32();
				framesPool[i].parallax			= buffer.ReadFloat();
				framesPool[i].submeshIndex		= -1;
			}
			
			
			// This block is present only when bit 4 is set. Each entry stays null when it is
			// absent or is a LinearGradient.
			SSpriteHeader[] unscaledSprites = new SSpriteHeader[ numUniqueSprites ];
			if( HasUnscaledSprites() )
			{
				for( int i=0; i < numUniqueSprites; i++ )
				{
					SSpriteInfo.SpriteType spriteType	= (SSpriteInfo.SpriteType)buffer.ReadInt32();
					int spriteWidth						= buffer.ReadInt32();
					int spriteHeight					= buffer.ReadInt32();
					uint hashValue						= buffer.ReadUInt32();
					
					// read the sprite name
					int spriteNameLength				= buffer.ReadInt32();
					string spriteName					= buffer.ReadString( spriteNameLength );
					
					switch( spriteType )
					{
						case SSpriteInfo.SpriteType.Texture:
						case SSpriteInfo.SpriteType.RadialGradient:
							{
								unscaledSprites[i] = new SSpriteHeader();
								unscaledSprites[i].spriteName = spriteName;
								unscaledSprites[i].spriteType = spriteType;
								unscaledSprites[i].spriteWidth = spriteWidth;
								unscaledSprites[i].spriteHeight = spriteHeight;
								unscaledSprites[i].hashValue = (int)hashValue;
							}
							break;
							
						case SSpriteInfo.SpriteType.LinearGradient:
							break;
					}
				}
			}
			
			
			SSpriteHeader[] sprites = new SSpriteHeader[ numUniqueSprites ];
			for(int i=0; i < numUniqueSprites; ++i)
			{
				SSpriteInfo.SpriteType spriteType	= (SSpriteInfo.SpriteType)buffer.ReadInt32();
				int spriteWidth						= buffer.ReadInt32();
				int spriteHeight					= buffer.ReadInt32();
				uint hashValue						= buffer.ReadUInt32();

				// read the sprite name
				int spriteNameLength				= buffer.ReadInt32();
				string spriteName					= buffer.ReadString( spriteNameLength );
				
				switch( spriteType )
				{
					case SSpriteInfo.SpriteType.Texture:
					case SSpriteInfo.SpriteType.RadialGradient:
						{
							sprites[i] = new SSpriteHeader();
							sprites[i].spriteName = spriteName;
							sprites[i].spriteType = spriteType;
							sprites[i].spriteWidth = spriteWidth;
							sprites[i].spriteHeight = spriteHeight;
							sprites[i].hashValue = (int)hashValue;
						}
						break;
						
					case SSpriteInfo.SpriteType.LinearGradient:
						break;
				}
			}
			// A non-2x device uses the unscaled headers when they exist; otherwise the main block
			// is used.
			if( HasUnscaledSprites() && !gtHelpers.GetIs2xDevice() )
			{
				defaultSprites 		= unscaledSprites;
			}
			else
			{
				defaultSprites 		= sprites;
			}
			
			// animations.
			animations				= new SSceneAnimation[numAnimations];
			for(int i=0; i < numAnimations; ++i)
			{
				animations[i] = new SSceneAnimation();
				int animNameLength		= buffer.ReadInt32();
				animations[i].name 		= buffer.ReadString( animNameLength );
				animations[i].startFrame= buffer.ReadInt32();
				animations[i].endFrame 	= buffer.ReadInt32();
			}
				
			// Bit 2 gates the customization section, as in the byte-array constructor.
			bool hasCustomizations = gtHelpers.GetBitState( bitState, 2 );
			
			if( hasCustomizations )
			{
				// Customizations
				// store them in order.
				customizationList 		= new SCustomization[ numCustomizations ];
				for( int i=0; i < numCustomizations; ++i )
				{
					customizationList[i] 		= new SCustomization();
					customizationList[i].excludeSlots = new List<string>();
					
					// Read the name
					int nameLength				= buffer.ReadInt32();
					customizationList[i].name	= buffer.ReadString( nameLength );
					// Read the group name
					int slotLength				= buffer.ReadInt32();
					customizationList[i].slot	= buffer.ReadString( slotLength );
					// Read the number of sprites
					customizationList[i].numSprites 	= buffer.ReadInt32();
					customizationList[i].sprites		= new List<SSpriteHeader>();
					
					int customizationHash 				= buffer.ReadInt32();
					customizationList[i].uuid			= customizationHash;
					
					bool slotExists						= false;
					string cSlotName					= customizationList[i].slot;
					foreach( SCustomizationSlot find_slot in slots )
					{
						if( find_slot.name == cSlotName )
						{
							slotExists					= true;
							break;
						}
					}
					
					if( !slotExists )
					{
						slots.Add( new SCustomizationSlot( cSlotName ) );
					}
					
					// Read the sprite data
					for( int j=0; j < customizationList[i].numSprites; ++j )
					{
						SSpriteHeader sprite	= new SSpriteHeader();
						int spriteNameLength	= buffer.ReadInt32();
						
						sprite.spriteName = buffer.ReadString( spriteNameLength );
						
						// split the name and category apart if it has one defined
						// NOTE: This will fail if there are multiple categories, however we only want the subtype anyway, so only pick the first name$category
						string[] name_cat = sprite.spriteName.Split('$');
						
						// Only an exact name$category pair registers a sprite name with its slot.
						if( name_cat.Length == 2 )
						{
							bool slotfound = false;
							
							foreach( SCustomizationSlot find_slot in slots )
							{
								if( find_slot.name == name_cat[1] )
								{
									find_slot.AddSpriteName( name_cat[0] );
									slotfound = true;
									break;
								}
							}
							
							if( !slotfound )
							{
								gtHelpers.SetBitState( ref bitState, 2, false );
								throw new gtException( "Missing catagory which should already exist! This is a CSV error. Ensure your catagories and sprite_name$catgory match one anorther!" );
							}
						}
						
						// An "exclude" entry holds just a slot name, and no sprite data follows
						// it.
						if( sprite.spriteName == "exclude" )
						{
							int excludeSlotNameLength = buffer.ReadInt32();
							string slotName 		= buffer.ReadString( excludeSlotNameLength );
							
							customizationList[i].excludeSlots.Add( slotName );
						}
						else
						{
							sprite.spriteWidth		= buffer.ReadInt32();
							sprite.spriteHeight		= buffer.ReadInt32();
							
							sprite.hashValue		= buffer.ReadInt32();
							int unscaledWidth 		= 0;
							int unscaledHeight 		= 0;
							int unscaledHash 		= 0;
							// These fields are in the file only when bit 4 is set, and they must
							// be read to keep the stream aligned.
							if( HasUnscaledSprites() )
							{
								unscaledWidth 		= buffer.ReadInt32();
								unscaledHeight		= buffer.ReadInt32();
								unscaledHash		= buffer.ReadInt32();
							}
							
							sprite.spriteColor		= buffer.ReadColour();
							
							// On a 2x device with unscaled data, the unscaled size and hash
							// replace the first set.
							if( HasUnscaledSprites() && gtHelpers.GetIs2xDevice() )
							{
								sprite.spriteWidth = unscaledWidth;
								sprite.spriteHeight = unscaledHeight;
								sprite.hashValue	= unscaledHash;
							}
							
							customizationList[i].sprites.Add( sprite );
						}
					}
					
					// go and find the customization slot for this customization
					foreach( SCustomizationSlot slot in slots )
					{
						if( slot.name == customizationList[i].slot )
						{
							slot.customizations.Add( customizationList[i] );
							break;
						}
					}	
				}
				
				foreach( SCustomizationSlot slot in slots )
				{
					slot.Init( defaultSprites.Length > 0 );
				}
			}
			
			buffer.EndRead();
			gtBufferManager.FreeBuffer( buffer );
		}
		
		/// <summary>
		/// index is a sprite-instance index below numSprites. currTransforms is allocated only in
		/// Init.
		/// </summary>
		public void SetCurrentTransform( int index, SSceneFrame frameData )
		{
			currTransforms[index] = frameData;
		}
		
		//! Retrieves all the current transforms for this flash scene
		public SSceneFrame[] GetCurrentTransforms()
		{
			return currTransforms;
		}
		
		/// <summary>
		/// Bit 4 of bitState marks a file that also carries unscaled sprite headers and sizes.
		/// </summary>
		public bool HasUnscaledSprites()
		{
			return gtHelpers.GetBitState( bitState, 4 );
		}
	}
}
