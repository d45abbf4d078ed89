/*
 * Loads a sprite scene from a bl2d asset or raw bytes into a FlashSceneData and draws it as one
 * quad per sprite. The quads go into a Unity mesh, or into a UIRenderer's vertex list when a
 * Canvas sits above the object. InitFlashScene is the entry point: it loads or reuses scene data,
 * wires renderers, atlas material and per-sprite state, then runs the same frame lookup, vertex
 * and UV passes that UpdateScene repeats each update. In edit mode GenerateMeshesFromFlashImport
 * rebuilds the mesh, marker children and optional sub-mesh children and saves a mesh asset, which
 * play mode later reuses. Sprites can be split into depth bands between marker depths, each drawn
 * by a child object that DrawCurrentFrames refills between BeginSubMeshUpdate and
 * EndSubMeshUpdate. Flip flags, customization slots and stored atlas sprite references are state
 * shared by these paths, and RemoveStoredSprites and SceneObjectDestroyed release what init
 * acquired.
 */
using System.Collections.Generic;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.Rendering
{
	/// <summary>
	/// ExecuteInEditMode makes Awake and the update path run in the editor as well, which is why so
	/// many methods branch on Application.isPlaying and touch sharedMesh there but the per-object
	/// mesh instance in play.
	/// </summary>
	[ExecuteInEditMode]
	public class FlashScene : gtSceneObject
	{
		/// <summary>
		/// Nine anchor positions read by SetAlignment when the object is made a HUD element;
		/// hudAlignment defaults to MIDDLE_CENTER.
		/// </summary>
		public enum HudAlignments
		{
			UPPER_LEFT,
			MIDDLE_LEFT,
			LOWER_LEFT,
			UPPER_CENTER,
			MIDDLE_CENTER,
			LOWER_CENTER,
			UPPER_RIGHT,
			MIDDLE_RIGHT,
			LOWER_RIGHT
		}

		/// <summary>
		/// Scene name used in log messages. InitFlashScene strips a .bl2d suffix from it, or takes
		/// the mesh asset's name when it is empty, and GenerateMeshesFromFlashImport overwrites it
		/// with the bl2d asset's name.
		/// </summary>
		public string name;
		/// <summary>
		/// Imported scene asset. When dataBytes is non-empty, InitFlashScene builds the scene from
		/// the bytes instead and then sets this to null.
		/// </summary>
		public TextAsset bl2dFile;
		[System.NonSerialized]
		public string loadDataFilePath;

		/// <summary>
		/// Parsed scene holding sprite list, frame pool, per-sprite frame ranges, animations and
		/// customization slots; for an object named after the loaded level it is the instance
		/// shared through flashSceneDataDictionary.
		/// </summary>
		private FlashSceneData sceneData;

		private MeshFilter m_meshFilter;

		/// <summary>
		/// flipX and flipY are the requested flip state; prevFlipX and prevFlipY hold the state
		/// Flip last applied, so UpdateScene can detect a change and offsets are negated only once
		/// per change.
		/// </summary>
		public bool flipY;
		private bool prevFlipY;
		public bool flipX;
		private bool prevFlipX;

		/// <summary>
		/// Half the scene size, subtracted from x and added to y of every computed point so the
		/// scene is centred on the object; Flip negates the component of an axis that flips.
		/// Example: a 200 by 100 scene gives (100, 50), so a point at (100, -50) lands at (0, 0).
		/// </summary>
		private Vector3 gameObjectOffset;

		/// <summary>
		/// Set by DisableRenderUntilNextFrame; while it is true both ForceUpdate passes return at
		/// once, and the next UpdateScene that reaches its end clears it and re-enables the mesh
		/// renderer.
		/// </summary>
		private bool delayRender;

		/// <summary>
		/// Per-slot state indexed like sceneData.slots: the chosen option, its colour and whether
		/// the slot is mandatory. GenerateMeshesFromFlashImport resizes each array to the slot
		/// count, and new colours start white.
		/// </summary>
		public int[] selectedCustomizations;
		public Color[] selectedCustomizationColours;
		public bool[] selectedCustomizationIsRequired;

		#region UI properties
		/// <summary>
		/// Canvas found on this object or its nearest ancestor; when it and uiRenderer are both
		/// set, output goes to UIRenderer vertices instead of the mesh. prevUICanvas is the last
		/// canvas SetUIMode acted on, so components are swapped only when it changes.
		/// </summary>
		private Canvas uiCanvas;
		private Canvas prevUICanvas;
		private UIRenderer uiRenderer;

		/// <summary>
		/// True while localScale is halved for a 2x device; originalScale keeps the scale to
		/// restore when that stops applying.
		/// </summary>
		[SerializeField]
		private bool scaledFor2x;

		/// <summary>
		/// While true in edit mode, InitFlashScene rebuilds through GenerateMeshesFromFlashImport
		/// and UpdateScene re-runs init; the import clears it and SetUIMode sets it again after a
		/// canvas change.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public bool generateMeshesFlag = true;
		#endregion UI properties

		#region internal data
		/// <summary>
		/// defaultTransform is applied to every frame transform first; flipTransform is applied
		/// after it and Flip keeps it matched to flipX and flipY.
		/// </summary>
		private Matrix2x3 defaultTransform = Matrix2x3.inverseY;
		private Matrix2x3 flipTransform = Matrix2x3.identity;

		/// <summary>
		/// Per-sprite runtime state (visibility, tint, button and text-field geometry),
		/// index-aligned with sceneData.spriteList and looked up by each frame's spriteId.
		/// </summary>
		private LocalSprite[] localSprites;
		#endregion internal data

		// Cache of stored sprite references
		private StoredSprite[] storedSpriteRefs;

		/// <summary>
		/// Optional batched texture data; at play time it is loaded against the chosen atlas and
		/// loaded into it.
		/// </summary>
		public TextAsset blb2File;
		private Batch2DLoader batchedTextureData;

		/// <summary>
		/// Mesh saved by the editor import; at play time InitFlashScene assigns it to the filter
		/// and, in UI mode, copies its quads into the UIRenderer.
		/// </summary>
		public Mesh meshAsset;

		[SerializeField]
		private bool m_isHudElement;

		/// <summary>
		/// Turns on splitting of sprites into depth bands between marker depths, each drawn by its
		/// own child object built by GenerateSubMeshes.
		/// </summary>
		public bool generateSubMeshes;
		/// <summary>
		/// Multiplied into every vertex colour, after the frame colour and, in the draw pass, the
		/// sprite colour.
		/// </summary>
		public Color tintColor = Color.white;
		/// <summary>
		/// Marker this scene hangs from, with the placement and layer options stored by
		/// AttachToMarker; init and import re-attach with these saved values.
		/// </summary>
		public Marker parentMarker;
		public Marker placementOffsetMarker;
		public bool useMarkerLayer;
		public int sortOrderOffset;
		public bool useMarkerObjectLayer;

		/// <summary>
		/// Depth bands built by GenerateSubMeshes; frames placed in a band carry a submeshIndex
		/// into this list, and their slots in the main mesh are zeroed by the draw pass.
		/// </summary>
		private List<SubMesh> subMeshes = new List<SubMesh>();

		[SerializeField]
		private Vector3 originalScale = Vector3.one;	// workaround because Unity moves scale to be less than 1 when re-parenting UI objects

		/// <summary>
		/// Atlas name; at play time an empty or unknown name is replaced with the game manager's
		/// first atlas.
		/// </summary>
		public string textureAtlas = string.Empty;

		/// <summary>
		/// Offset added to the anchor positions in SetAlignment; its z is added to a base depth of
		/// 1.
		/// </summary>
		public Vector3 hudOffsetPosition = Vector2.zero;
		public HudAlignments hudAlignment = HudAlignments.MIDDLE_CENTER;

		private Animator animator;

		/// <summary>
		/// Whole frame derived each pass by rounding currentFrameFloat, so writes through
		/// CurrentFrame are overwritten; drive currentFrameFloat instead. Mathf.RoundToInt sends
		/// halves to the even neighbour, so 3.5 gives 4 and 2.5 gives 2.
		/// </summary>
		private int m_currentFrame;
		public float currentFrameFloat;

		/// <summary>
		/// Marker children gathered at init or made at import. Their order matches markerVals,
		/// which each pass fills and then uses to activate or deactivate every marker object.
		/// </summary>
		[SerializeField]
		public Marker[] markers;

		/// <summary>
		/// Full path hash of the Animator state whose speed was last set, so UpdateAnimatorSpeed
		/// recomputes only when the state changes.
		/// </summary>
		private int currentAnimationNameHash;

		/// <summary>
		/// Sprite names captured at import, index-aligned with sceneData.spriteList; every lookup
		/// by name hash goes through this array.
		/// </summary>
		public string[] _spriteNames;

		/// <summary>
		/// In edit mode UpdateScene skips animation and drawing unless this is set, and it is
		/// cleared at the end of every update that gets that far.
		/// </summary>
		public bool isDirty;

		/// <summary>
		/// Keeps SceneObjectDestroyed from destroying the shared mesh; InitFlashScene clears it.
		/// </summary>
		public bool isTemplate;

		/// <summary>
		/// Guards InitFlashScene, but it is only set in play, so edit-mode inits can repeat.
		/// </summary>
		public bool initialized;
		/// <summary>
		/// Raw scene bytes that take precedence over bl2dFile when non-empty.
		/// </summary>
		public byte[] dataBytes;

		/// <summary>
		/// When true, UpdateScene redraws only while the scene camera is moving or when no
		/// SceneCamera is found.
		/// </summary>
		[SerializeField]
		public bool isReleaseMap = true;

		[SerializeField]
		public bool isPlayer;

		/// <summary>
		/// SetUIMode does nothing unless this is set, so canvas detection and renderer swapping
		/// happen only for scenes marked as UI.
		/// </summary>
		[SerializeField]
		public bool isUIScene;


		/// <summary>
		/// Static cache keyed by the loaded level name. Only a scene whose GameObject name equals
		/// that level name stores or reuses an entry, so such objects share one FlashSceneData for
		/// as long as the process runs.
		/// </summary>
		static Dictionary<string, FlashSceneData> flashSceneDataDictionary = new Dictionary<string, FlashSceneData>();

		#region public properties
		public override bool SceneFlipY
		{
			get { return flipY; }
			set { flipY = value; }
		}

		public override bool SceneFlipX
		{
			get { return flipX; }
			set { flipX = value; }
		}

		public Canvas UICanvas
		{
			get { return uiCanvas; }
		}

		public UIRenderer UIRenderer
		{
			get { return uiRenderer; }
		}

		/// <summary>
		/// Turning it on reparents under the HUD camera, applies hudAlignment and sets layer 5 on
		/// the whole hierarchy; turning it off sets layer 0 and unparents. Assigning the current
		/// value returns early, so alignment is not reapplied.
		/// </summary>
		public override bool IsHudElement
		{
			get { return m_isHudElement; }
			set
			{
				if (m_isHudElement == value)
				{
					return;
				}

				m_isHudElement = value;

				if (m_isHudElement)
				{
					transform.parent = gtCameraManager.Hud.transform;
					SetAlignment(hudAlignment);
					SetLayerRecursive(gameObject, 5);
				}
				else
				{
					SetLayerRecursive(gameObject, 0);
					transform.parent = null;
				}
			}
		}

		/// <summary>
		/// Setting this has no lasting effect on drawing, because UpdateCurrentFrames recomputes it
		/// from currentFrameFloat on every pass.
		/// </summary>
		public int CurrentFrame
		{
			get { return m_currentFrame; }
			set { m_currentFrame = value; }
		}

		public byte[] DataBytes
		{
			get { return dataBytes; }
			set { dataBytes = value; }
		}
		#endregion public properties

		/// <summary>
		/// Runs the full init as soon as the object loads, in the editor as well as in play.
		/// </summary>
		private void Awake()
		{
			if(Application.loadedLevelName.Contains("Debug"))
			{
			}

			InitFlashScene();
		}

		/// <summary>
		/// Builds runtime state once. In edit mode with generateMeshesFlag set, it hands loading
		/// and mesh building to GenerateMeshesFromFlashImport; otherwise it loads scene data,
		/// fetches renderers, loads batch texture data into the atlas and lets sceneData.Init
		/// register sprites. Shared steps then run in a fixed order: sub-meshes, mesh copy, rect
		/// size, frame lookup, material or customizations, sorting, marker gathering, vertex and UV
		/// passes, flip, marker attach.
		/// </summary>
		public void InitFlashScene()
		{
			// With neither an asset nor bytes nothing is built; the error is logged only in play,
			// so editing an empty object stays quiet.
			if(bl2dFile == null && dataBytes.Length == 0)
			{
				if (Application.isPlaying)
				{
					gtLogger.LogError("rendering", "FlashScene " + name + " has no bl2d attached!");
				}
				return;
			}

			if(initialized == false)
			{
				// Marked done only in play, which lets UpdateScene call this again in the editor
				// whenever state is missing.
				if(Application.isPlaying == true)
				{
					initialized = true;
				}

				// A name such as "Intro.bl2d" becomes "Intro"; an empty name takes meshAsset's
				// name instead.
				if(!string.IsNullOrEmpty(name))
				{
					name = name.Replace(".bl2d", string.Empty);
				}
				else
				{
					name = meshAsset.name;
				}

				if(Application.isPlaying == false && generateMeshesFlag == true)
				{
					GenerateMeshesFromFlashImport();
				}
				else
				{
					// Only the object named after the loaded level goes through the static cache;
					// the first such load parses and stores the data, later loads reuse it.
					if(gameObject.name == Application.loadedLevelName)
					{
						if(flashSceneDataDictionary.ContainsKey(Application.loadedLevelName) == true)
						{
							sceneData = flashSceneDataDictionary[Application.loadedLevelName];
						}
						else
						{
							if(dataBytes != null && dataBytes.Length > 0)
							{
								// Objects whose GameObject name contains "Player" pass that name
								// to FlashSceneData; all others pass an empty string.
								if(gameObject.name.Contains("Player"))
								{
									sceneData = new FlashSceneData(dataBytes, gameObject.name);
								}
								else
								{
									sceneData = new FlashSceneData(dataBytes, string.Empty);
								}
								bl2dFile = null;
							}
							else
							{
								sceneData = new FlashSceneData(bl2dFile);
							}

							flashSceneDataDictionary.Add(Application.loadedLevelName, sceneData);
						}
					}
					else
					{
						if(dataBytes != null && dataBytes.Length > 0)
						{
							if(gameObject.name.Contains("Player"))
							{
								sceneData = new FlashSceneData(dataBytes, gameObject.name);
							}
							else
							{
								sceneData = new FlashSceneData(dataBytes, string.Empty);
							}
							bl2dFile = null;
						}
						else
						{
							sceneData = new FlashSceneData(bl2dFile);
						}
					}

					// Called with false so a canvas change only swaps components here and does not
					// run init again from inside init.
					SetUIMode(false);

					m_meshFilter = gameObject.GetComponent<MeshFilter>();
					meshRenderer = gameObject.GetComponent<MeshRenderer>();
					uiRenderer = gameObject.GetComponent<UIRenderer>();

					if(Application.isPlaying == true)
					{
						// Falls back to the first atlas when the name is empty or no atlas has
						// that name.
						if(string.IsNullOrEmpty(textureAtlas) || AtlasManager.GetAtlasByName(textureAtlas) == null)
						{
							textureAtlas = gtGameManager.instance.textureAtlases[0].atlasName;
						}

						// Batch texture data is loaded only when scene data exists, and is loaded
						// into the same atlas the material later comes from.
						if(blb2File != null && sceneData != null)
						{
							batchedTextureData = Batch2DLoader.BlResourceMgr_LoadBatch2DLoaderInt(blb2File, AtlasManager.GetAtlasByName(textureAtlas));

							if(batchedTextureData != null && Application.isPlaying == true)
							{
								AtlasManager.LoadBLB2IntoAtlas(batchedTextureData);
							}
						}
					}

					// Sized to the scene's default sprite count before sceneData.Init receives
					// this object, so entries can be filled by index through SetStoredSpriteRef.
					storedSpriteRefs = new StoredSprite[sceneData.defaultSprites.Length];

					sceneData.Init(this);

					CalculateGameObjectOffset();
				}


				if(generateSubMeshes == true)
				{
					GenerateSubMeshes();
				}

				// Assigning meshAsset to mesh and then reading mesh gives this object its own mesh
				// instance, which the later vertex, UV and colour writes modify.
				if(Application.isPlaying == true && m_meshFilter != null && meshAsset != null)
				{
					m_meshFilter.mesh = meshAsset;

					Vector3[] verts = m_meshFilter.mesh.vertices;
					Vector2[] uvs = m_meshFilter.mesh.uv;
					Color[] cols = m_meshFilter.mesh.colors;

					if(UICanvas != null && uiRenderer != null)
					{
						// Each UI quad takes mesh vertices in the order 2, 0, 1, 3, the same remap
						// used by every UI copy in this class; the loop steps by 4, so the vertex
						// count is expected to be a multiple of 4.
						UIVertex[] uiVertices = new UIVertex[verts.Length];
						for(int i=0; i<uiVertices.Length; i+=4)
						{
							uiVertices[i].position = verts[i+2];
							uiVertices[i].uv0 = uvs[i+2];
							uiVertices[i].color = cols[i+2];
							uiVertices[i+1].position = verts[i];
							uiVertices[i+1].uv0 = uvs[i];
							uiVertices[i+1].color = cols[i];
							uiVertices[i+2].position = verts[i+1];
							uiVertices[i+2].uv0 = uvs[i+1];
							uiVertices[i+2].color = cols[i+1];
							uiVertices[i+3].position = verts[i+3];
							uiVertices[i+3].uv0 = uvs[i+3];
							uiVertices[i+3].color = cols[i+3];
						}

						uiRenderer.Vertices = uiVertices;
						uiRenderer.SetVerticesDirty();
					}
				}

				// Adds a RectTransform when absent and sizes it to the scene's width and height.
				RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
				if(rectTransform == null)
				{
					rectTransform = gameObject.AddComponent<RectTransform>();
				}
				if(rectTransform != null)
				{
					rectTransform.sizeDelta = new Vector2(GetSceneData().width, GetSceneData().height);
				}

				// Frame lookup must come before the vertex and UV passes, which read the current
				// transforms it sets.
				UpdateCurrentFrames();

				// Scenes with customization slots take their material and local sprites through
				// InitCustomizations, which ends with the same two calls.
				if(sceneData.numCustomizations == 0)
				{
					UpdateMaterial();
					UpdateLocalSprites();
				}
				else
				{
					InitCustomizations();
				}

				SetSortingLayer(SortingLayerName);
				SetSortingOrder(LayerSortingOrder);

				// Markers are re-gathered from direct children carrying a Marker component, in
				// child order, replacing any array saved with the object.
				List<Marker> markerList = new List<Marker>();
				for (int i = 0; i < transform.childCount; i++)
				{
					if (transform.GetChild(i).gameObject.GetComponent<Marker>() != null)
					{
						markerList.Add(transform.GetChild(i).gameObject.GetComponent<Marker>());
					}
				}
				markers = markerList.ToArray();

				animator = gameObject.GetComponent<Animator>();

				// Places markers and writes every sprite's vertices at the single point its frame
				// maps the origin to; UVs are then refreshed from the current frames, and
				// DrawCurrentFrames later fills the real quad shapes.
				ForceUpdateVerts();
				ForceUpdateUVs();

				// gameObjectOffset was just recomputed unflipped, so the previous flags are reset
				// to false and Flip negates the offset and marker positions again for any axis
				// currently flipped.
				prevFlipX = false;
				prevFlipY = false;
				Flip();

				if(parentMarker != null && UICanvas == null)
				{
					AttachToMarker(parentMarker, placementOffsetMarker, useMarkerLayer, sortOrderOffset, useMarkerObjectLayer);
				}

				// Marks the scene dirty so the first edit-mode update draws, and clears
				// isTemplate.
				isDirty = true;
				isTemplate = false;
			}
		}

		/// <summary>
		/// Takes the Canvas on this object or the nearest ancestor holding one, and sets null when
		/// none is found.
		/// </summary>
		private void CheckIsUIFlashScene()
		{
			if(this.gameObject.GetComponent<Canvas>())
			{
				uiCanvas = this.gameObject.GetComponent<Canvas>();
				return;
			}
			else
			{
				Transform parent = transform.parent;
				while(parent)
				{
					if(parent.gameObject.GetComponent<Canvas>())
					{
						uiCanvas = parent.gameObject.GetComponent<Canvas>();
						return;
					}
					parent = parent.parent;
				}
			}
			uiCanvas = null;
		}

		/// <summary>
		/// Keeps renderer components matched to whether a Canvas is above. Entering a canvas adds a
		/// UIRenderer, removes the MeshRenderer (in edit mode destroying its material and texture
		/// first) and applies or undoes 2x halving; leaving one restores scale 1, removes
		/// UIRenderer and CanvasRenderer and adds a MeshRenderer.
		/// </summary>
		private void SetUIMode(bool allowInit = false)
		{
			// assume behaviour as before by default
			if(!isUIScene)
			{
				return;
			}

			CheckIsUIFlashScene();

			if(UICanvas != prevUICanvas)
			{
				if(UICanvas)
				{
					// Component swapping and 2x scaling happen only when arriving from no canvas,
					// not when moving from one canvas to another.
					if(prevUICanvas == null)
					{
						if(!gameObject.GetComponent<UIRenderer>())
						{
							uiRenderer = gameObject.AddComponent<UIRenderer>();
						}

						if(gameObject.GetComponent<MeshRenderer>())
						{
							MeshRenderer _meshRenderer = gameObject.GetComponent<MeshRenderer>();
							if(!Application.isPlaying)
							{
								DestroyImmediate (_meshRenderer.sharedMaterial.mainTexture);
								DestroyImmediate (_meshRenderer.sharedMaterial);
							}
							DestroyImmediate (_meshRenderer);
						}

						// Example: localScale (2, 2, 1) on a 2x device with unscaled sprites is
						// saved to originalScale and becomes (1, 1, 0.5), since the divide applies
						// to z too; the next branch restores (2, 2, 1) once either condition stops
						// holding.
						if(scaledFor2x == false && gtHelpers.GetIs2xDevice() == true && GetSceneData().HasUnscaledSprites() == true)
						{
							originalScale = transform.localScale;
							transform.localScale /= 2;
							scaledFor2x = true;
						}
						else if(scaledFor2x == true && (gtHelpers.GetIs2xDevice() == false || GetSceneData().HasUnscaledSprites() == false))
						{
							transform.localScale = originalScale;
							scaledFor2x = false;
						}
					}
				}
				else
				{
					transform.localScale = Vector3.one;	// restore normal scale if we're converting to hud scene
					scaledFor2x = false;
					if(gameObject.GetComponent<UIRenderer>())
					{
						UIRenderer _uiRenderer = gameObject.GetComponent<UIRenderer>();
						if(!Application.isPlaying)
						{
							DestroyImmediate (_uiRenderer.Texture);
						}
						DestroyImmediate (_uiRenderer);
					}

					if(gameObject.GetComponent<CanvasRenderer>())
					{
						DestroyImmediate (gameObject.GetComponent<CanvasRenderer>());
					}

					if(!gameObject.GetComponent<MeshRenderer>())
					{
						meshRenderer = gameObject.AddComponent<MeshRenderer>();
					}
				}

				prevUICanvas = UICanvas;

				// With allowInit, a canvas change forces a full re-init; in edit mode that also
				// rebuilds the mesh because generateMeshesFlag is set first.
				if(allowInit)
				{
					generateMeshesFlag = true;
					initialized = false;
					InitFlashScene();
				}		
			}
		}

		/// <summary>
		/// Overwrites the slot without releasing what it held, so ReplaceSprite releases the old
		/// reference before calling this; throws if the array is null or i is out of range.
		/// </summary>
		public void SetStoredSpriteRef(StoredSprite _storedSprite, int i)
		{
			storedSpriteRefs[i] = _storedSprite;
			storedSpriteRefs[i].AddReference();
		}

		/// <summary>
		/// Brings localSprites in line with sceneData.spriteList: created on first call, grown with
		/// old entries refreshed, or refreshed in place. Only indices below both spriteList and
		/// _spriteNames lengths are filled; 10 sprites and 8 names leave entries 8 and 9 null,
		/// which the draw passes skip or stop at.
		/// </summary>
		public void UpdateLocalSprites()
		{
			if(localSprites == null)
			{
				localSprites = new LocalSprite[sceneData.spriteList.Length];

				for (int i = 0; i < sceneData.spriteList.Length && i < _spriteNames.Length; i++)
				{
					// Force current scene object sprite to use stored final srSprite from atlas
					localSprites[i] = new LocalSprite(sceneData.spriteList[i], _spriteNames[i]);
				}
			}
			else
			{
				// Growth only: a localSprites array longer than spriteList is kept at its length
				// and just refreshed. Array.Copy moves the same LocalSprite objects, so their
				// visibility and colour survive.
				if(localSprites.Length < sceneData.spriteList.Length)
				{
					LocalSprite[] tempLocalSprites = new LocalSprite[sceneData.spriteList.Length];
					int sizeOld = localSprites.Length;
					System.Array.Copy(localSprites, tempLocalSprites, sizeOld);
					
					for (int i = 0; i < sceneData.spriteList.Length && i < _spriteNames.Length; i++)
					{
						if (i < sizeOld)
						{
							tempLocalSprites[i].SetSpriteVariables(sceneData.spriteList[i]);
						}
						else
						{
							tempLocalSprites[i] = new LocalSprite(sceneData.spriteList[i], _spriteNames[i]);
						}
					}

					localSprites = tempLocalSprites;
				}
				else
				{
					for (int i = 0; i < sceneData.spriteList.Length && i < _spriteNames.Length; i++)
					{
						localSprites[i].SetSpriteVariables(sceneData.spriteList[i]);
					}
				}
			}
		}

		/// <summary>
		/// Play only: takes the named atlas's material; in edit mode the renderer keeps the
		/// material it already has.
		/// </summary>
		public void UpdateMaterial()
		{
			if(Application.isPlaying == true)
			{
				TextureAtlas sortAtlas = AtlasManager.GetAtlasByName(textureAtlas);

				SetMaterial(sortAtlas.atlasMaterial);
			}
		}

		/// <summary>
		/// Swaps one sprite's info. With replaceAt -1 the slot is found by matching
		/// newSprite.hashName against hashed _spriteNames, taking that name; no match returns with
		/// nothing changed. In play the sprite is stored in the atlas first and the atlas copy goes
		/// into spriteList. The local sprite is then refreshed with the given visibility and
		/// colour.
		/// </summary>
		public void ReplaceSprite(SSpriteInfo newSprite, Color newCol, bool visible, int replaceAt = -1)
		{
			if (replaceAt == -1)
			{
				for (int i = 0; i < _spriteNames.Length; i++)
				{
					if (newSprite.hashName == gtHelpers.Hash(_spriteNames[i]))
					{
						newSprite.name = _spriteNames[i];
						replaceAt = i;
						break;
					}
				}

				if (replaceAt == -1)
				{
					return;
				}
			}

			if (Application.isPlaying == true)
			{
				TextureAtlas sortAtlas = AtlasManager.GetAtlasByName(textureAtlas);

				blBatch2DSpriteEntry[] batchedSpriteEntries = null;

				StoredSprite _storedSprite = new StoredSprite(newSprite, batchedSpriteEntries);
				StoredSprite _storedFinalSprite = sortAtlas.StoreNewSprite(_storedSprite, null);

				sceneData.spriteList[replaceAt] = _storedFinalSprite.sprites[0];

				// Drops the old stored sprite's reference before the new one is registered in the
				// same slot.
				if(storedSpriteRefs[replaceAt] != null)
				{
					storedSpriteRefs[replaceAt].RemoveReference();
				}

				SetStoredSpriteRef(_storedFinalSprite, replaceAt);
			}
			else
			{
				sceneData.spriteList[replaceAt] = newSprite;
			}

			if(localSprites == null)
			{
				UpdateLocalSprites();
			}

			localSprites[replaceAt].SetSpriteVariables(sceneData.spriteList[replaceAt]);
			localSprites[replaceAt].isVisible = visible;
			localSprites[replaceAt].spriteColor = newCol;
		}

		/// <summary>
		/// Bounds are centred on the origin: a 400 by 200 scene gives Rect(-200, -100, 400, 200);
		/// without scene data a fixed 2000 by 640 rectangle is used.
		/// </summary>
		protected override void Init()
		{
			base.Init();

			if(sceneData != null)
			{
				Bounds = new Rect(-(sceneData.width/2), -(sceneData.height/2), sceneData.width, sceneData.height);
			}
			else
			{
				Bounds = new Rect(-1000.0f, -320.0f, 2000.0f, 640.0f);
			}
		}

		/// <summary>
		/// Editor-only rebuild from bl2dFile: scene data, UI mode, filter and renderer,
		/// customization arrays, sprite names, marker children, sub-meshes, then one quad per
		/// non-marker sprite that is not in a band. The finished mesh is saved through
		/// FlashExporterHelper.CreateMeshAsset with localPath, and the marker attachment is
		/// re-applied.
		/// </summary>
		public void GenerateMeshesFromFlashImport(string localPath = "")
		{
			if (Application.isPlaying == true)
			{
				gtLogger.LogWarning("rendering", "Don't call this function during runtime. This is an editor-only function!");
				return;
			}

			bool isDynamicMesh = false;

			if(isDynamicMesh == true && generateSubMeshes == true)
			{
				// do nothing
			}
			else
			{
				generateMeshesFlag = false;
			}

			if (bl2dFile != null)
			{
				sceneData = new FlashSceneData(bl2dFile);
			}
			else
			{
				gtLogger.LogWarning("rendering", "No Load Data! (" + gameObject.name + ")");
				return;
			}

			// Set the UI mode correctly
			SetUIMode();

			m_meshFilter = gameObject.GetComponent<MeshFilter>();
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			uiRenderer = gameObject.GetComponent<UIRenderer>();

			if(!m_meshFilter)
			{
				m_meshFilter = gameObject.AddComponent<MeshFilter>();
			}

			if(UICanvas == null && meshRenderer == null)
			{
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}

			if(sceneData != null && sceneData.defaultSprites != null)
			{
				sceneData.Init(this);
			}
			else
			{
				storedSpriteRefs = null;	// Something failed, so clear storedSpriteRefs. Otherwise we'll get a crash in UpdateLocalSprites (local sprite data received will be null).
				return;
			}

			// Each customization array is reallocated only when missing or of the wrong length, so
			// choices stored with the object survive a rebuild with the same slot count.
			if(selectedCustomizations == null || selectedCustomizations.Length != sceneData.slots.Count)
			{
				selectedCustomizations = new int[sceneData.slots.Count];
			}

			if(selectedCustomizationColours == null || selectedCustomizationColours.Length != sceneData.slots.Count)
			{
				selectedCustomizationColours = new Color[sceneData.slots.Count];
				for(int i=0; i<sceneData.slots.Count; i++)
				{
					selectedCustomizationColours[i] = Color.white;
				}
			}

			if(selectedCustomizationIsRequired == null || selectedCustomizationIsRequired.Length != sceneData.slots.Count)
			{
				selectedCustomizationIsRequired = new bool[sceneData.slots.Count];
			}

			// _spriteNames is rebuilt from the freshly parsed sprite list, so index-based lookups
			// match the current data.
			name = bl2dFile.name;
			_spriteNames = new string[sceneData.spriteList.Length];
			for (int i = 0; i < sceneData.spriteList.Length; i++)
			{
				_spriteNames[i] = sceneData.spriteList[i].name;
			}

			CalculateGameObjectOffset();

			UpdateCurrentFrames();

			SetSortingLayer(SortingLayerName);

			if(isDynamicMesh == false)
			{
				// Generate Markers (as children) for all markers that can be found in the FlashSceneData
				int markerCounter = 0;
				List<Marker> markerList = new List<Marker>();
				for (int i = 0; i < sceneData.spriteList.Length; i++)
				{
					if (sceneData.spriteList[i].isMarker == true)
					{
						markerCounter++;

						// A marker sprite's child is named "_" plus its sprite name, or Marker_N
						// when unnamed, with N counting marker sprites from 1; so the third marker
						// sprite, if unnamed, becomes Marker_3.
						string markerName = "Marker_" + markerCounter;
						if(!string.IsNullOrEmpty(sceneData.spriteList[i].name))
						{
							markerName = "_" + sceneData.spriteList[i].name;
						}

						bool isMarkerExisting = false;
						GameObject currentMarkerGameObject = null;

						for (int m = 0; m < transform.childCount; m++)
						{
							// A child tagged Marker with the same name is reused and given a
							// Marker component only if it lacks one; otherwise a new tagged child
							// is created under this object.
							if (transform.GetChild(m).tag == "Marker" && transform.GetChild(m).name == markerName)
							{
								currentMarkerGameObject = transform.GetChild(m).gameObject;
								isMarkerExisting = true;

								if (transform.GetChild(m).gameObject.GetComponent<Marker>() != null)
								{
									break;
								}

								Marker markerComponent = currentMarkerGameObject.AddComponent<Marker>();
								markerComponent.spriteID = i;
								markerComponent.markerName = markerName;
							}
						}

						if (isMarkerExisting == false)
						{
							currentMarkerGameObject = new GameObject(markerName, typeof(Marker));

							currentMarkerGameObject.tag = "Marker";

							currentMarkerGameObject.transform.parent = gameObject.transform;

							Marker markerComponent = currentMarkerGameObject.GetComponent<Marker>();
							markerComponent.spriteID = i;
							markerComponent.markerName = markerName;
						}

						markerList.Add(currentMarkerGameObject.GetComponent<Marker>());
					}
				}
				markers = markerList.ToArray();
			}

			// Every pooled frame's submeshIndex is reset to -1 (once per existing band), so all
			// frames return to the main mesh before GenerateSubMeshes reassigns them; with no
			// bands nothing is reset.
			for(int m=0; m<subMeshes.Count; m++)
			{
				for(int i=0; i<sceneData.numTotalFrames; i++)
				{
					sceneData.framesPool[i].submeshIndex = -1;
				}
			}
			subMeshes.Clear();

			if(generateSubMeshes == true && isDynamicMesh == false)
			{
				GenerateSubMeshes();
			}

			// Set the verts, uv, and tri array sizes up front
			Vector3[] meshVertices = new Vector3[sceneData.numSprites * 4];
			Vector2[] meshUVs = new Vector2[meshVertices.Length];
			Color[] meshColours = new Color[meshVertices.Length];
			// Four vertices and six indices are reserved per sprite; sprites skipped below leave
			// their reserved entries at zero.
			int[] meshTriangles = new int[sceneData.numSprites * 6];

			int v = 0;
			int t = 0;

			for (int i = 0; i < sceneData.numSprites; i++)
			{
				SSceneFrame currentFrame = sceneData.GetCurrentTransforms()[i];

				SSpriteInfo spriteInfo = sceneData.spriteList[currentFrame.spriteId];

				if (spriteInfo.isMarker == false && currentFrame.submeshIndex == -1)
				{
					for (int j = 0; j < spriteInfo.verts.Length; j++)
					{
						// Composition is flip after default after frame: the frame transform is
						// applied to the point first and flipTransform last.
						Matrix2x3 transform = defaultTransform * currentFrame.transform;
						if(flipTransform != Matrix2x3.identity)
						{
							transform = flipTransform * transform;
						}
						Vector2 p = transform * spriteInfo.verts[j];

						if(meshVertices.Length <= v)
						{
							break;
						}

						// Every vertex gets the same centring shift; z is always 0.
						meshVertices[v] = new Vector3(p.x - gameObjectOffset.x, p.y + gameObjectOffset.y, 0.0f);

						meshColours[v] = currentFrame.colour * tintColor;

						meshUVs[v] = spriteInfo.uvs[j];
						v = v + 1;
					}

					// Each quad uses indices (0, 2, 1) and (2, 3, 1) relative to its first vertex;
					// for the second quad written, v is 8 after its vertices, giving 4, 6, 5 and
					// 6, 7, 5.
					meshTriangles[t] = 0 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 2 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 1 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 2 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 3 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 1 + (v - 4);
					t = t + 1;
				}
				else if (spriteInfo.isMarker == true)
				{
					foreach(Marker marker in markers)
					{
						if(marker.spriteID == currentFrame.spriteId)
						{
							Matrix2x3 transform = defaultTransform * currentFrame.transform;
							if(flipTransform != Matrix2x3.identity)
							{
								transform = flipTransform * transform;
							}
							Vector2 p = transform * Vector2.zero;

							marker.gameObject.transform.localPosition = new Vector3(p.x - gameObjectOffset.x, p.y + gameObjectOffset.y, 0.0f);
							marker.OriginalPosition = new Vector3(marker.gameObject.transform.localPosition.x, marker.gameObject.transform.localPosition.y, marker.gameObject.transform.localPosition.z);
							// Sorting order is the negated frame depth truncated to int, so depth
							// 12.7 gives -12.
							marker.SetSortingOrder(-(int)currentFrame.depth);
							marker.SetSortingLayer(SortingLayerName);

							if(currentFrame.visible)
							{
								marker.gameObject.SetActive(true);
							}
							else
							{
								marker.gameObject.SetActive(false);
							}
							break;
						}
					}
				}
			}

			if (m_meshFilter.sharedMesh == null)
			{
				m_meshFilter.sharedMesh = new Mesh();
			}

			m_meshFilter.sharedMesh.Clear();

			// On non-Windows platforms use dynamic meshes.
			if((gtGameManager.instance != null) && (gtGameManager.instance.CurrentRenderer != gtGameManager.GfxDeviceRenderer.kGfxRendererD3D11))
			{
				m_meshFilter.sharedMesh.MarkDynamic();
			}

			m_meshFilter.sharedMesh.vertices = meshVertices;
			m_meshFilter.sharedMesh.uv = meshUVs;
			m_meshFilter.sharedMesh.SetTriangles(meshTriangles, 0);
			m_meshFilter.sharedMesh.colors = meshColours;
			m_meshFilter.sharedMesh.Optimize();
			m_meshFilter.sharedMesh.RecalculateBounds();
			m_meshFilter.sharedMesh.RecalculateNormals();

			// A mesh renderer just gets enabled; only without one, in UI mode, are the quads
			// copied into the UIRenderer.
			if(meshRenderer != null)
			{
				meshRenderer.enabled = true;
			}
			else if(UICanvas != null && uiRenderer != null)
			{
				UIVertex[] uiVertices = new UIVertex[meshVertices.Length];
				for(int i=0; i<uiVertices.Length; i+=4)
				{
					uiVertices[i] = UIVertex.simpleVert;
					uiVertices[i].position = meshVertices[i+2];
					uiVertices[i].uv0 = meshUVs[i+2];
					uiVertices[i].color = meshColours[i+2];
					uiVertices[i+1] = UIVertex.simpleVert;
					uiVertices[i+1].position = meshVertices[i];
					uiVertices[i+1].uv0 = meshUVs[i];
					uiVertices[i+1].color = meshColours[i];
					uiVertices[i+2] = UIVertex.simpleVert;
					uiVertices[i+2].position = meshVertices[i+1];
					uiVertices[i+2].uv0 = meshUVs[i+1];
					uiVertices[i+2].color = meshColours[i+1];
					uiVertices[i+3] = UIVertex.simpleVert;
					uiVertices[i+3].position = meshVertices[i+3];
					uiVertices[i+3].uv0 = meshUVs[i+3];
					uiVertices[i+3].color = meshColours[i+3];
				}

				uiRenderer.Vertices = uiVertices;
				uiRenderer.SetVerticesDirty();
			}
	
			// The mesh asset is saved in UI mode as well as mesh mode.
			FlashExporterHelper.CreateMeshAsset(this, localPath);

			if(isDynamicMesh == true)
			{
				DestroyImmediate(m_meshFilter.sharedMesh);
			}

			// Re-attachment happens only for non-UI scenes, where no UIRenderer was found.
			if(parentMarker != null && uiRenderer == null)
			{
				AttachToMarker(parentMarker, placementOffsetMarker, useMarkerLayer, sortOrderOffset, useMarkerObjectLayer);
			}
		}
	
		/// <summary>
		/// Sets Animator speed so one pass of the current clip spans its scene animation's frame
		/// range at sceneData.fps. Frames 0 to 48 at 24 fps last 2 seconds, giving speed 0.5. It
		/// recomputes only when the layer 0 state hash changes and the state's name or tag equals
		/// the first clip's name, and the animation is matched by that clip name.
		/// </summary>
		public void UpdateAnimatorSpeed()
		{
            if (animator && animator.layerCount > 0) // SET-1441
			{
				AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
				if (state.fullPathHash != currentAnimationNameHash)
				{
					AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
					if (clips.Length > 0)
					{
						if (state.IsName(clips[0].clip.name) || state.IsTag(clips[0].clip.name))
						{
							currentAnimationNameHash = state.fullPathHash;
							foreach (SSceneAnimation anim in sceneData.animations)
							{
								if (anim.name == clips[0].clip.name)
								{
									if (anim.endFrame != anim.startFrame)
									{
										// Equal start and end frames, or a negative result, fall
										// back to speed 1.
										animator.speed = 1.0f / ((anim.endFrame - anim.startFrame) / sceneData.fps);
									}
									else
									{
										animator.speed = 1.0f;
									}
									if (animator.speed < 0.0f)
									{
										animator.speed = 1.0f;
									}
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Hides the mesh renderer until the next UpdateScene that reaches its end; needs a
		/// MeshRenderer to be present.
		/// </summary>
		public void DisableRenderUntilNextFrame()
		{
			delayRender = true;

			meshRenderer.enabled = false;
		}
		
		/// <summary>
		/// Applies stored choices slot by slot in order, stopping once selections run out. A slot
		/// marked isExcludeChange overwrites the stored selection with its own and clears the mark;
		/// the colour the slot ends with is written back into selectedCustomizationColours.
		/// </summary>
		public void InitCustomizations()
		{
			int customCounter = 0;

			foreach(SCustomizationSlot slot in sceneData.slots)
			{
				if(selectedCustomizations == null || selectedCustomizations.Length == 0 || customCounter >= selectedCustomizations.Length)
				{
					break;
				}

				// The slot's own selection wins over the saved one, and the mark is cleared so
				// this happens only once.
				if(slot.isExcludeChange == true)
				{
					selectedCustomizations[customCounter] = slot.selectedCustomization;
					slot.isExcludeChange = false;
				}

				slot.isMandatory = selectedCustomizationIsRequired[customCounter];
				slot.ChangeCustomization(selectedCustomizations[customCounter], this, selectedCustomizationColours[customCounter]);

				selectedCustomizationColours[customCounter] = slot.custColor;

				customCounter++;
			}

			UpdateMaterial();
			UpdateLocalSprites();
		}

		/// <summary>
		/// Rolls a new option and, by default, a new colour for each slot that has options;
		/// material and local sprites are refreshed and the scene marked dirty only if some slot
		/// changed.
		/// </summary>
		public void RandomizeCustomizations(bool randomizeColor = true)
		{
			bool didChangeCustomization = false;

			for(int i=0; i<sceneData.slots.Count; i++)
			{
				SCustomizationSlot slot = sceneData.slots[i];
				if(slot == null || slot.customizations == null)
				{
					continue;
				}

				Color currentCol = slot.custColor;
				// The three random values in 0 to 1 become the colour's r, g and b channels, with
				// alpha 1.
				if(randomizeColor == true)
				{
					// random hue
					var hue = UnityEngine.Random.Range(0f,1f);
					// random saturation
					var sat = UnityEngine.Random.Range(0f, 1f);
					// random value
					var val =  UnityEngine.Random.Range(0f, 1f);
					// assign the random color by using the above hsv values
					currentCol = new Color(hue, sat, val);
				}

				int minValue = slot.isMandatory ? 1 : 0; // 0 is usually none
				// The upper bound is exclusive, so a slot with 3 options picks from 1 to 3 when
				// mandatory and from 0 to 3 otherwise.
				int randomSelection = UnityEngine.Random.Range(minValue, (slot.customizations.Count+1));
				// A slot is changed only when the option or colour differs, so an unchanged roll
				// leaves it alone.
				if(randomSelection != slot.selectedCustomization || currentCol != slot.custColor)
				{
					slot.ChangeCustomization(randomSelection, this, currentCol);
					selectedCustomizations[i] = slot.selectedCustomization;
					didChangeCustomization = true;
				}
			}

			if(didChangeCustomization)
			{
				UpdateLocalSprites();
				UpdateMaterial();
				isDirty = true;
			}
		}

		/// <summary>
		/// Returns the name of the first option in any slot whose uuid equals gtHelpers.Hash of the
		/// given string; empty when nothing matches or no selections exist. The number of slots
		/// searched is capped by selectedCustomizations length.
		/// </summary>
		public string GetCustomizationName(string customizationSelected)
		{
			int customCounter = 0;

			foreach(SCustomizationSlot slot in sceneData.slots)
			{
				if(selectedCustomizations == null || selectedCustomizations.Length == 0 || customCounter >= selectedCustomizations.Length)
				{
					break;
				}

				for(int i=0; i<slot.customizations.Count; i++)
				{
					if(slot.customizations[i].uuid == gtHelpers.Hash(customizationSelected))
					{
						return slot.customizations[i].name;
					}
				}

				customCounter++;
			}

			return string.Empty;
		}

		/// <summary>
		/// Selects the option whose uuid matches the hashed string in every slot that has it,
		/// storing the result back into the selection arrays; returns whether any slot matched, and
		/// only then refreshes local sprites and material.
		/// </summary>
		public bool SelectCustomization(string customizationSelected)
		{
			int customCounter = 0;
			bool folderFound = false;

			foreach(SCustomizationSlot slot in sceneData.slots)
			{
				if(selectedCustomizations == null || selectedCustomizations.Length == 0 || customCounter >= selectedCustomizations.Length)
				{
					break;
				}

				for(int i=0; i<slot.customizations.Count; i++)
				{
					if(slot.customizations[i].uuid == gtHelpers.Hash(customizationSelected))
					{
						int target = i;
						// Option index 0 is passed on as 0, while any other index i is passed as i
						// + 1, so a match at index 2 selects 3.
						if(target > 0) target++;
						slot.ChangeCustomization(target, this, slot.custColor);
						selectedCustomizations[customCounter] = slot.selectedCustomization;
						selectedCustomizationColours[customCounter] = slot.custColor;
						folderFound = true;
					}
				}

				customCounter++;
			}

			if(folderFound == true)
			{
				UpdateLocalSprites();
				UpdateMaterial();
			}

			return folderFound;
		}

		/// <summary>
		/// Per-update driver. In edit mode it re-inits when anything is missing, then re-checks UI
		/// mode and sorting; in play, or in edit mode when dirty, it updates animator speed, flip
		/// and current frames and redraws through DrawCurrentFrames.
		/// </summary>
		protected override void UpdateScene()
		{
			if (Application.isPlaying == false)
			{
				if (generateMeshesFlag == true || 
					m_meshFilter.sharedMesh == null || 
					localSprites == null || 
					sceneData == null || 
					initialized == false)
				{
					initialized = false;
					InitFlashScene();
				}
			}

			if(sceneData == null)
			{
				return;
			}

			// May rebuild the whole scene through InitFlashScene when the object has moved under
			// or out of a canvas.
			SetUIMode(true);

			if(UICanvas == null)
			{
				if(meshRenderer.sortingLayerName != SortingLayerName)
				{
					// An empty renderer layer name is replaced only when the wanted layer is not
					// "Default": empty against "Default" skips the call, and any non-empty
					// mismatch is corrected.
					if ((meshRenderer.sortingLayerName == string.Empty && SortingLayerName != "Default") || meshRenderer.sortingLayerName != string.Empty)
						SetSortingLayer(SortingLayerName);
				}

				if(meshRenderer.sortingOrder != LayerSortingOrder)
				{
					SetSortingOrder(LayerSortingOrder);
				}
			}

			// Edit mode redraws only when something set isDirty.
			if(Application.isPlaying == false && isDirty == false)
			{
				return;
			}

			UpdateAnimatorSpeed();

			if(flipX != prevFlipX || flipY != prevFlipY)
			{
				Flip();
			}

			UpdateCurrentFrames();

			// drawCounter makes drawing happen on every other call: 0 draws and sets 1, the next
			// call counts back to 0 without drawing.
			if(drawCounter == 0)
			{
				drawCounter = 1;

				// A release map redraws only while the scene camera moves; the camera is looked up
				// again on each drawing call while none has been found.
				if(isReleaseMap == true)
				{
					if(currentSceneCamera == null)
					{
						currentSceneCamera = FindObjectOfType<SceneCamera>();
					}

					if(currentSceneCamera == null || currentSceneCamera.isMoving == true)
					{
						DrawCurrentFrames();
					}
				}
				else
				{
					DrawCurrentFrames();
				}
			}
			else
			{
				drawCounter--;
			}

			// A delayed render is lifted here, after this update has run.
			if(delayRender == true)
			{
				delayRender = false;

				meshRenderer.enabled = true;
			}

			isDirty = false;
		}

		/// <summary>
		/// Returns the endFrame of the first animation whose name matches exactly, not its length:
		/// start 10 and end 40 return 40. A null name or no match returns -1, and null entries are
		/// skipped.
		/// </summary>
		public int GetCurrentAnimationTotalFrames(string animationName)
		{
			if(animationName == null)
			{
				return -1;
			}

			{
				string currAnimName;
				for(int i=0; i<sceneData.animations.Length; i++)
				{
					if((sceneData.animations[i] != null))
					{
						currAnimName = sceneData.animations[i].name;
					}
					else
					{
						continue;
					}

					bool isEquals = animationName.Equals(currAnimName);
					if(isEquals)
					{
						return sceneData.animations[i].endFrame;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns currPos unchanged while attached to a marker; otherwise adds parallax times the
		/// base, so 100 + 0.5 * 40 gives 120.
		/// </summary>
		public float CalcParallaxPos(float currPos, float parallax, float parallaxBase)
		{
			if(onMarker != null)
			{
				return currPos;
			}

			return currPos + parallax * parallaxBase;
		}

		/// <summary>
		/// Object x minus main camera x, plus screen width, minus scene width: object at 50, camera
		/// at 0, a 1024-wide screen and a 1000-wide scene give 74.
		/// </summary>
		public float CalcParallaxBase()
		{
			return transform.position.x - gtCameraManager.Main.transform.position.x + Screen.width - sceneData.width;
		}

		/// <summary>
		/// Compares GameObject names, so generated markers are found as "_name" or "Marker_N";
		/// returns null when none matches.
		/// </summary>
		public Marker FindMarkerByName(string name)
		{
			for(int i=0; i<markers.Length; i++)
			{
				if(markers[i].gameObject.name == name)
				{
					return markers[i];
				}
			}

			return null;
		}

		// must hash with gtHelpers.Hash([markerName]) - don't use uuUUIDs like sprite customization uses!
		public Marker FindMarkerById(int id)
		{
			// Returns the first marker whose GameObject name hashes to id, or null.
			foreach(var marker in markers)
			{
				if(id == gtHelpers.Hash(marker.gameObject.name))
				{
					return marker;
				}
			}

			return null;
		}

		/// <summary>
		/// Saves localScale before the base reparent and puts it back when keepOriginalScale is
		/// set.
		/// </summary>
		public void AttachToParent(Transform parent, bool useParentSortLayer = false, int sortOrderOffset = 0, bool useParentObjectLayer = false, bool keepOriginalScale = false)
		{
			var originalScale = base.transform.localScale;
			base.AttachToParent(parent, useParentSortLayer, sortOrderOffset, useParentObjectLayer);

			if(keepOriginalScale == true)
			{
				base.transform.localScale = originalScale;		
			}
		}

		/// <summary>
		/// Delegates to the base attach, optionally restoring scale, then records marker and
		/// options so init and import re-attach with the same settings. A UI scene still attaches
		/// after a warning; a null marker logs an error and leaves the stored settings unchanged.
		/// </summary>
		public void AttachToMarker(Marker marker, bool useMarkerLayer = false, int sortOrderOffset = 0, bool useMarkerObjectLayer = false, bool keepOriginalScale = false)
		{
			if (UICanvas != null)
			{
				gtLogger.LogWarning("rendering", "Attaching UI FlashScene \"" + name + "\" to a marker. This is not recommended, and can have undesirable effects.");
			}

			if(marker != null && marker.transform != null)
			{
				var originalScale = base.transform.localScale;
				base.AttachToMarker(marker, useMarkerLayer, sortOrderOffset, useMarkerObjectLayer);
				if(keepOriginalScale == true)
				{
					base.transform.localScale = originalScale;		
				}
			}
			else
			{
				gtLogger.LogError("FlashScene", "No marker set when trying to AttachToMarker");
				return;
			}

			// These saved values are what InitFlashScene and GenerateMeshesFromFlashImport pass
			// back in when re-attaching.
			parentMarker = marker;
			this.useMarkerLayer = useMarkerLayer;
			this.sortOrderOffset = sortOrderOffset;
			this.useMarkerObjectLayer = useMarkerObjectLayer;
		}

		/// <summary>
		/// Same as the other overload, then shifts this object so the locator marker's recorded
		/// position lands on the parent marker.
		/// </summary>
		public void AttachToMarker(Marker marker, Marker locatorMarker, bool useMarkerLayer = false, int sortOrderOffset = 0, bool useMarkerObjectLayer = false, bool keepOriginalScale = false)
		{
			if (UICanvas != null)
			{
				gtLogger.LogWarning("rendering", "Attaching UI FlashScene \"" + name + "\" to a marker. This is not recommended, and can have undesirable effects.");
			}

			if(marker != null && marker.transform != null)
			{
				var originalScale = base.transform.localScale;
				base.AttachToMarker(marker, useMarkerLayer, sortOrderOffset, useMarkerObjectLayer);
				if(keepOriginalScale == true)
				{
					base.transform.localScale = originalScale;		
				}
			}
			else
			{
				gtLogger.LogError("FlashScene", "No marker set when trying to AttachToMarker");
				return;
			}

			if (locatorMarker != null)
			{
				// The local position is the negated OriginalPosition, so a locator at (30, -10, 0)
				// moves this object to (-30, 10, 0).
				transform.localPosition = locatorMarker.OriginalPosition * -1;
			}

			parentMarker = marker;
			placementOffsetMarker = locatorMarker;
			this.useMarkerLayer = useMarkerLayer;
			this.sortOrderOffset = sortOrderOffset;
			this.useMarkerObjectLayer = useMarkerObjectLayer;
		}

		/// <summary>
		/// Rewrites UVs sprite by sprite from the current frames, in quad order, skipping markers,
		/// and stops at the end of the array. Results go to UI vertices with the 2, 0, 1, 3 remap,
		/// or to sharedMesh in edit mode and the mesh instance in play.
		/// </summary>
		public void ForceUpdateUVs()
		{
			if(m_meshFilter == null || (meshRenderer == null && uiRenderer == null))
			{
				gtLogger.LogWarning("rendering", "FlashScene " + gameObject.name + " has no mesh filter or mesh renderer attached!");
				return;
			}

			if(delayRender == true)
			{
				return;
			}

			Vector2[] meshUVs;
			if(Application.isPlaying == false)
			{
				meshUVs = m_meshFilter.sharedMesh.uv;
			}
			else
			{
				meshUVs = m_meshFilter.mesh.uv;
			}

			int v = 0;
			for (int i = 0; i < sceneData.numSprites; i++)
			{
				SSceneFrame currentFrame = sceneData.GetCurrentTransforms()[i];

				SSpriteInfo spriteInfo = sceneData.spriteList[currentFrame.spriteId];

				if (spriteInfo.isMarker == false)
				{
					for (int j = 0; j < spriteInfo.uvs.Length; j++)
					{
						if(meshUVs.Length <= v)
						{
							break;
						}

						meshUVs[v] = spriteInfo.uvs[j];
						v = v + 1;
					}
				}
			}

			// In UI mode only the UIRenderer's vertices get the new UVs; the mesh itself is not
			// written.
			if(UICanvas != null && uiRenderer != null)
			{
				UIVertex[] uiVertices = uiRenderer.Vertices;
				for(int i=0; i<uiVertices.Length; i+=4)
				{
					uiVertices[i].uv0 = meshUVs[i+2];
					uiVertices[i+1].uv0 = meshUVs[i];
					uiVertices[i+2].uv0 = meshUVs[i+1];
					uiVertices[i+3].uv0 = meshUVs[i+3];
				}
				uiRenderer.SetVerticesDirty();
			}
			else if(Application.isPlaying == false)
			{
				m_meshFilter.sharedMesh.uv = meshUVs;
			}
			else
			{
				m_meshFilter.mesh.uv = meshUVs;
			}
		}

		/// <summary>
		/// Moves every vertex of each non-marker sprite to the one point its frame maps the origin
		/// to, and moves each marker to its frame position. Markers are then activated or
		/// deactivated from markerVals, which stays true for any marker no frame refers to.
		/// </summary>
		public void ForceUpdateVerts()
		{
			if(m_meshFilter == null || (meshRenderer == null && uiRenderer == null))
			{
				gtLogger.LogWarning("rendering", "FlashScene " + gameObject.name + " has no mesh filter or mesh renderer attached!");
				return;
			}

			if(delayRender == true)
			{
				return;
			}

			Vector3[] meshVertices = null;
			if(Application.isPlaying == false)
			{
				if (m_meshFilter != null && m_meshFilter.sharedMesh != null && m_meshFilter.sharedMesh.vertices != null)
				{
					meshVertices = m_meshFilter.sharedMesh.vertices;
				}
			}
			else
			{
				meshVertices = m_meshFilter.mesh.vertices;
			}

			Matrix2x3 transform = Matrix2x3.zero;
			Vector2 tempTransform = Vector2.zero;
			float parallaxBase = CalcParallaxBase();

			// Out vertices
			int v = 0;

			// Allocated on first use with the marker count at that time and reset to all true
			// before each pass.
			if(markerVals == null)
			{
				markerVals = new bool[markers.Length];
			}
			for(int i=0; i<markers.Length; i++)
			{
				markerVals[i] = true;
			}

			SSceneFrame sceneFrame;
			LocalSprite localSprite;

			// calculate origin on this frame for these verts
			Vector2 zeroVert = Vector2.zero;

			Matrix2x3 normTransform = Matrix2x3.zero;
			if(flipTransform != Matrix2x3.identity)
			{
				Matrix2x3.Matrix2x3Multiply (ref normTransform, flipTransform, transform);
			}
			Matrix2x3.Vector2Multiply (ref zeroVert, normTransform, Vector2.zero);

			zeroVert.x -= gameObjectOffset.x;
			zeroVert.y += gameObjectOffset.y;

			Vector2 originOnFrameCenter = new Vector3 (zeroVert.x, zeroVert.y, 0.0f);

			for (int i = 0; i < sceneData.numSprites; i++)
			{
				sceneFrame = sceneData.GetCurrentTransforms()[i];

				Matrix2x3.Matrix2x3Multiply (ref normTransform, defaultTransform, sceneFrame.transform );

				// A null local sprite ends the pass early, leaving later sprites and markers as
				// they were.
				localSprite = localSprites[sceneFrame.spriteId];
				if(localSprite == null)
				{
					break;
				}

				if (localSprite.sprite.isMarker == false)
				{
					Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, sceneFrame.transform);

					if (Application.isPlaying == true)
					{
						Matrix2x3.Matrix2x3Multiply(ref transform, flipTransform, transform);
					}

					if(flipTransform != Matrix2x3.identity)
					{
						transform = flipTransform * transform;
					}

					Matrix2x3.Vector2Multiply(ref tempTransform, transform, Vector2.zero);

					float offsetX = tempTransform.x - gameObjectOffset.x;
					float offsetY = tempTransform.y + gameObjectOffset.y;

					for (int j = 0; j < localSprite.sprite.verts.Length; j++)
					{
						if(meshVertices.Length <= v)
						{
							break;
						}
						meshVertices[v].Set(offsetX, offsetY, 0f);
						v = v + 1;
					}
				}
				else
				{
					Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, sceneFrame.transform);

					if (Application.isPlaying == true)
					{
						transform.Cw.x = CalcParallaxPos(transform.Cw.x, sceneFrame.parallax, parallaxBase);
					}
					if(flipTransform != Matrix2x3.identity)
					{
						Matrix2x3.Matrix2x3Multiply(ref transform, flipTransform, transform);
					}

					Matrix2x3.Vector2Multiply(ref tempTransform, transform, Vector2.zero);
					// We have exactly one marker as we have hashed out the ones that can't both exist in this case
					for (int m = 0; m < markers.Length; m++)
					{
						Marker marker = markers[m];
						if (marker.spriteID == sceneFrame.spriteId)
						{
							if(marker.HasOriginalPosition == false)
							{
								marker.OriginalPosition = originOnFrameCenter;
							}

							marker.gameObject.transform.localPosition = new Vector3(tempTransform.x - gameObjectOffset.x, tempTransform.y + gameObjectOffset.y, 0.0f);
							marker.SetSortingOrder(-(int)sceneFrame.depth);
							marker.SetSortingLayer(SortingLayerName);
							
							// A marker is shown only when both its local sprite and its frame are
							// visible.
							markerVals[m] = localSprite.isVisible && sceneFrame.visible;
							break;
						}
					}
				}
			}

			// Applies the collected visibility to every marker object in one pass.
			for(int i=0; i<markerVals.Length; i++)
			{
				markers[i].gameObject.SetActive(markerVals[i]);
			}

			if(UICanvas != null && uiRenderer != null)
			{
				UIVertex[] uiVertices = uiRenderer.Vertices;
				for(int i=0; i<uiVertices.Length; i+=4)
				{
					uiVertices[i].position = meshVertices[i+2];
					uiVertices[i+1].position = meshVertices[i];
					uiVertices[i+2].position = meshVertices[i+1];
					uiVertices[i+3].position = meshVertices[i+3];
				}
				uiRenderer.SetVerticesDirty();
			}
			else if(Application.isPlaying == false)
			{
				m_meshFilter.sharedMesh.vertices = meshVertices;
			}
			else
			{
				m_meshFilter.mesh.vertices = meshVertices;
			}
		}

		public void FlipX()
		{
			Flip(true);
		}

		public void FlipY()
		{
			Flip(false, true);
		}

		/// <summary>
		/// Optionally toggles the flags, picks flipTransform from four preset matrices, and for
		/// each axis that changed since last applied negates that axis of gameObjectOffset and of
		/// every marker OriginalPosition already set. Offset (100, 50) with flipX turning on
		/// becomes (-100, 50); calling with no change only re-picks flipTransform.
		/// </summary>
		private void Flip(bool forceFlipX=false, bool forceFlipY=false)
		{
			if(forceFlipX)
			{
				flipX = !flipX;
			}

			if(forceFlipY)
			{
				flipY = !flipY;
			}

			if(flipX)
			{
				if(flipY)
				{
					flipTransform = Matrix2x3.inverse;
				}
				else
				{
					flipTransform = Matrix2x3.inverseX;
				}
			}
			else if(flipY)
			{
				flipTransform = Matrix2x3.inverseY;
			}
			else
			{
				flipTransform = Matrix2x3.identity;
			}

			// Compared with the last applied state, so toggling twice between updates leaves
			// offsets and marker positions as they were.
			if(flipX != prevFlipX)
			{
				for(int i=0; i<markers.Length; i++)
				{
					if(markers[i].HasOriginalPosition)
					{
						markers[i].OriginalPosition = new Vector3(markers[i].OriginalPosition.x * -1.0f, markers[i].OriginalPosition.y);
					}
				}
				gameObjectOffset.x *= -1;
			}

			if(flipY != prevFlipY)
			{
				for(int i=0; i<markers.Length; i++)
				{
					if(markers[i].HasOriginalPosition)
					{
						markers[i].OriginalPosition = new Vector3(markers[i].OriginalPosition.x, markers[i].OriginalPosition.y * -1.0f);
					}
				}
				gameObjectOffset.y *= -1;
			}

			prevFlipX = flipX;
			prevFlipY = flipY;
		}

		public FlashSceneData GetSceneData()
		{
			return sceneData;
		}

		public LocalSprite[] GetLocalSprites()
		{
			return localSprites;
		}

		/// <summary>
		/// Matches either the sprite id or the hash of the GameObject name, returning the first
		/// marker in array order for which either holds.
		/// </summary>
		public Marker GetMarker(int name)
		{
			for (int i = 0; i < markers.Length; i++)
			{
				if (markers[i].spriteID == name || gtHelpers.Hash(markers[i].gameObject.name) == name)
				{
					return markers[i];
				}
			}

			return null;
		}

		public Mesh GetSharedMesh()
		{
			if (m_meshFilter != null)
			{
				return m_meshFilter.sharedMesh;
			}

			return null;
		}

		/// <summary>
		/// Assigns the same mesh to the filter and to meshAsset, so init uses it later; throws if
		/// no filter was fetched.
		/// </summary>
		public void SetSharedMesh(Mesh mesh)
		{
			m_meshFilter.sharedMesh = mesh;
			meshAsset = mesh;
		}

		/// <summary>
		/// Builds a new mesh from the source's vertex, colour, UV and triangle arrays; vertices are
		/// set before triangles so the indices always have vertices to refer to.
		/// </summary>
		public static Mesh CloneMesh(Mesh copyFrom)
		{
			Mesh processedMesh = new Mesh();

			// On non-Windows platforms use dynamic meshes.
			if((gtGameManager.instance != null) && (gtGameManager.instance.CurrentRenderer != gtGameManager.GfxDeviceRenderer.kGfxRendererD3D11))
			{
				processedMesh.MarkDynamic();
			}

			processedMesh.vertices = copyFrom.vertices;
			processedMesh.colors = copyFrom.colors;
			processedMesh.uv = copyFrom.uv;
			processedMesh.triangles = copyFrom.triangles;
			processedMesh.Optimize();
			processedMesh.RecalculateBounds();
			processedMesh.RecalculateNormals();

			return processedMesh;
		}

		/// <summary>
		/// Triangles are cleared first and restored last, so at no point do indices point past a
		/// shorter vertex array while the arrays are swapped.
		/// </summary>
		public static void CopyMeshData(Mesh copyFrom, ref Mesh copyTo)
		{
			copyTo.triangles = null;
			copyTo.vertices = null;
			copyTo.colors = null;
			copyTo.uv = null;
			// On non-Windows platforms use dynamic meshes.
			if((gtGameManager.instance != null) && (gtGameManager.instance.CurrentRenderer != gtGameManager.GfxDeviceRenderer.kGfxRendererD3D11))
			{
				copyTo.MarkDynamic();
			}
			copyTo.vertices = copyFrom.vertices;
			copyTo.colors = copyFrom.colors;
			copyTo.uv = copyFrom.uv;
			copyTo.triangles = copyFrom.triangles;
			copyTo.Optimize();
			copyTo.RecalculateBounds();
			copyTo.RecalculateNormals();
		}

		/// <summary>
		/// A mesh renderer takes the material itself; a UIRenderer takes only its mainTexture and,
		/// in edit mode, the passed material is destroyed afterwards. Band children get the same
		/// texture or material.
		/// </summary>
		public void SetMaterial(Material newMaterial)
		{
			// we do not want to create a new material here as this would be a texture 'leak'. materials must be destroyed by texture atlas unload.
			// this also allows us to keep track of atlas changes and hence we can avoid manually tracking the flash scene material here

			if(meshRenderer != null)
			{
				meshRenderer.sharedMaterial = newMaterial;
			}
			else if(uiRenderer != null)
			{
				// UI mode uses the texture alone, so the material object is not kept.
				uiRenderer.Texture = newMaterial.mainTexture;
				if(!Application.isPlaying)
				{
					DestroyImmediate(newMaterial);
				}
				uiRenderer.SetMaterialDirty();
			}

			for(int i=0; i<subMeshes.Count; i++)
			{
				if(subMeshes[i].sortedObject != null)
				{
					if(UICanvas != null)
					{
						subMeshes[i].sortedObject.GetComponent<UIRenderer>().Texture = uiRenderer.Texture;
						subMeshes[i].sortedObject.GetComponent<UIRenderer>().SetMaterialDirty();
					}
					else
					{
						subMeshes[i].sortedObject.GetComponent<Renderer>().sharedMaterial = newMaterial;
					}
				}
			}
		}

		/// <summary>
		/// Box centred on the object's world position; without scene data a fixed 2000 by 640 size
		/// is used.
		/// </summary>
		public Bounds GetBounds()
		{
			if (sceneData == null)
			{
				return new Bounds(transform.position, new Vector3(2000.0f, 640.0f, 1.0f));
			}

			return new Bounds(transform.position, new Vector3(sceneData.width, sceneData.height, 1.0f));
		}

		/// <summary>
		/// Releases one reference per stored sprite and removes from the atlas each one whose count
		/// reaches zero, unless it is set to persist or no game manager exists; the array is then
		/// dropped, so a second call does nothing.
		/// </summary>
		public void RemoveStoredSprites()
		{
			// remove from stored textures for atlas 
			if (storedSpriteRefs != null)
			{
				for (int i = 0; i < storedSpriteRefs.Length; i++)
				{
					StoredSprite reference = storedSpriteRefs[i];
					if (reference == null) continue;
					reference.RemoveReference();
					// Removal uses the atlas named by textureAtlas at the time of the call.
					if (reference.numRefs == 0 && reference.persistThroughClear == false && pellaNo.Manager.gtGameManager.instance != null)
					{
						AtlasManager.GetAtlasByName(textureAtlas).RemoveStoredSpriteFromAtlas(reference);
					}
				}
				storedSpriteRefs = null;
			}
		}

		/// <summary>
		/// Releases stored sprites, band meshes in both modes, and in edit mode the main shared
		/// mesh (unless this is a template) together with the material and textures created for it.
		/// </summary>
		public override void SceneObjectDestroyed()
		{
			base.SceneObjectDestroyed();

			RemoveStoredSprites();

			// The shared mesh is destroyed only in the editor, for non-templates that still have a
			// mesh renderer.
			if(meshRenderer != null && m_meshFilter != null && m_meshFilter.sharedMesh != null && isTemplate == false && !Application.isPlaying)
			{
				DestroyImmediate(m_meshFilter.sharedMesh);
			}

			if(subMeshes != null)
			{
				for(int i=0; i<subMeshes.Count; i++)
				{
					if(subMeshes[i] != null && subMeshes[i].sortedObject != null)
					{
						MeshFilter _subMeshFilter = subMeshes[i].sortedObject.GetComponent<MeshFilter>();

						if(_subMeshFilter.sharedMesh != null)
						{
							DestroyImmediate(_subMeshFilter.sharedMesh);
						}
					}
				}
			}

			// release the main material 
			// (submeshes use same material as main object)
			if(!Application.isPlaying && meshRenderer != null && meshRenderer.sharedMaterial != null 
				&& sceneData != null)
			{
				if(meshRenderer.sharedMaterial.mainTexture != null)
				{
					DestroyImmediate(meshRenderer.sharedMaterial.mainTexture);
				}
				DestroyImmediate(meshRenderer.sharedMaterial);
			}

			if(!Application.isPlaying && uiRenderer != null && uiRenderer.Texture != null 
				&& sceneData != null)
			{
				DestroyImmediate(uiRenderer.Texture);
			}
		}

		/// <summary>
		/// When visible, draws green spheres of radius 10 at markers and outlines for visible
		/// buttons and text fields, stopping at the first null local sprite.
		/// </summary>
		protected override void DrawDebug()
		{
			if (!IsVisible)
			{
				return;
			}

			base.DrawDebug();

			Gizmos.color = Color.green;
			if(markers != null)
			{
				foreach (Marker marker in markers)
				{
					if (marker != null)
					{
						Gizmos.DrawWireSphere(marker.gameObject.transform.position, 10.0f);
					}
				}
			}

			if(localSprites != null)
			{
				for (int index = 0; index < localSprites.Length; index++)
				{
					LocalSprite localSprite = localSprites[index];

					if (localSprite == null)
					{
						break;
					}

					if (localSprite.isVisible && (localSprite.isButton || localSprite.isTextField))
					{
						Gizmos.color = kButtonColour;

						// Rect(float left, float top, float width, float height)
						if (localSprite.isButton)
						{
							// The rect starts at (0, -height) with the button's size and each edge
							// is shifted by local plus object position; width 50, height 20 at
							// local (10, 5) with the object at the origin spans x 10 to 60 and y
							// -15 to 5.
							Rect newRect = new Rect(0, -localSprite.realHeight, localSprite.realWidth, localSprite.realHeight);
							newRect.xMin += localSprite.localPosition.x + this.transform.position.x;
							newRect.yMin += localSprite.localPosition.y + this.transform.position.y;
							newRect.xMax += localSprite.localPosition.x + this.transform.position.x;
							newRect.yMax += localSprite.localPosition.y + this.transform.position.y;
							gtHelpers.DrawDebugRectangle(newRect);
						}
						else
						{
							Gizmos.DrawWireSphere(localSprite.localPosition, 10.0f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Places the object on the HUD camera's visible area: height is twice the orthographic
		/// size, width is height times aspect. Size 5 and aspect 1.6 give 10 by 16, so top is y +
		/// 5, bottom y - 5, right x + 8, and left adds half the scene width to x - 8.
		/// </summary>
		public void SetAlignment(HudAlignments alignment)
		{
			var vertExtent = 2.0f * gtCameraManager.Hud.orthographicSize;
			var horzExtent = vertExtent * gtCameraManager.Hud.aspect;

			var width = 0.0f;
			var height = 0.0f;

			var spriteWidth = GetSceneData().width;

			var z = 1.0f + hudOffsetPosition.z;
			// width and height below stay 0, so the centre and middle anchors sit on
			// hudOffsetPosition itself.
			var left = spriteWidth/2f + hudOffsetPosition.x - horzExtent/2;
			var right = hudOffsetPosition.x + horzExtent/2;
			var top = hudOffsetPosition.y + vertExtent/2;
			var bottom = hudOffsetPosition.y - vertExtent/2;

			switch(alignment)
			{
			case HudAlignments.UPPER_LEFT:
				transform.localPosition = new Vector3(left, top, z);
				break;
			case HudAlignments.MIDDLE_LEFT:
				transform.localPosition = new Vector3(left, hudOffsetPosition.y + height, z);
				break;
			case HudAlignments.LOWER_LEFT:
				transform.localPosition = new Vector3(left, bottom, z);
				break;
			case HudAlignments.UPPER_CENTER:
				// The upper and lower centre anchors set world position; every other anchor sets
				// local position.
				transform.position = new Vector3(hudOffsetPosition.x + width, top, z);
				break;
			case HudAlignments.MIDDLE_CENTER:
				transform.localPosition = new Vector3(hudOffsetPosition.x + width, hudOffsetPosition.y + height, z);
				break;
			case HudAlignments.LOWER_CENTER:
				transform.position = new Vector3(hudOffsetPosition.x + width, bottom, z);
				break;
			case HudAlignments.UPPER_RIGHT:
				transform.localPosition = new Vector3(right, top, z);
				break;
			case HudAlignments.MIDDLE_RIGHT:
				transform.localPosition = new Vector3(right, hudOffsetPosition.y + height, z);
				break;
			case HudAlignments.LOWER_RIGHT:
				transform.localPosition = new Vector3(right, bottom, z);
				break;
			default:
				break;
			}
		}

		public Matrix2x3 GetFlipTransform()
		{
			return flipTransform;
		}

		public Vector2 GetGameObjectOffset()
		{
			return (Vector2)gameObjectOffset;
		}

		/// <summary>
		/// Sends a random integer from 0 to 99 to the Animator's "idlenum" parameter; needs an
		/// Animator on the object.
		/// </summary>
		public void SetRandomIdleNum()
		{
			int idleNum = UnityEngine.Random.Range(0, 100);
			GetComponent<Animator>().SetInteger("idlenum", idleNum);
		}

		/// <summary>
		/// Shows every local sprite whose name hashes to the value, not just the first; the change
		/// appears on the next draw.
		/// </summary>
		public override void ShowSprite(int spriteName)
		{
			for (int i = 0; i < localSprites.Length; i++)
			{
				if (localSprites[i] == null)
				{
					continue;
				}

				if (gtHelpers.Hash(localSprites[i].name) == spriteName)
				{
					localSprites[i].isVisible = true;
				}
			}
		}

		public override void HideSprite(int spriteName)
		{
			for (int i = 0; i < localSprites.Length; i++)
			{
				if (localSprites[i] == null)
				{
					continue;
				}

				if (gtHelpers.Hash(localSprites[i].name) == spriteName)
				{
					localSprites[i].isVisible = false;
				}
			}
		}

		/// <summary>
		/// Returns the first local sprite whose _spriteNames entry hashes to the value, skipping
		/// null entries; null when localSprites is not built or nothing matches.
		/// </summary>
		public override LocalSprite GetSprite(int spriteName)
		{
			if (localSprites == null)
			{
				return null;
			}

			for (int i = 0; i < _spriteNames.Length; i++)
			{
				if (localSprites[i] == null)
				{
					continue;
				}

				if (gtHelpers.Hash(_spriteNames[i]) == spriteName)
				{
					return localSprites[i];
				}
			}

			return null;
		}

		/// <summary>
		/// A count of 0 is treated as 1, and the array always has count entries, with trailing
		/// nulls when fewer sprites match; count 3 with two matches returns [a, b, null].
		/// </summary>
		public override LocalSprite[] GetSprites(int spriteName, int count)
		{
			if (count == 0)
			{
				count = 1;
			}

			LocalSprite[] localSpriteArray = new LocalSprite[count];
			if (localSprites == null)
			{
				return localSpriteArray;
			}

			int currentFoundSpritesCount = 0;
			for (int i = 0; i < localSprites.Length; i++)
			{
				if (currentFoundSpritesCount >= count)
				{
					break;
				}

				if (localSprites[i] == null)
				{
					continue;
				}

				if (gtHelpers.Hash(localSprites[i].name) == spriteName)
				{
					localSpriteArray[currentFoundSpritesCount++] = localSprites[i];
				}

			}

			return localSpriteArray;
		}

		public override LocalSprite[] GetAllSprites()
		{
			return localSprites;
		}

		public override string GetSpriteName(int index)
		{
			return _spriteNames[index];
		}

		public override int GetNumSpriteNames()
		{
			return _spriteNames.Length;
		}

		/// <summary>
		/// Finds the first name whose hash matches; on failure returns false with index equal to
		/// the name count.
		/// </summary>
		public bool GetSpriteIndex(int spriteName, out int index)
		{
			index = 0;
			while (index < _spriteNames.Length)
			{
				if (gtHelpers.Hash(_spriteNames[index]) == spriteName)
				{
					break;
				}

				index++;
			}

			// Reaching the end of the names means no hash matched.
			if (index >= _spriteNames.Length)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Hides the first sprite matching each hash; the sprites stay hidden until something shows
		/// them again.
		/// </summary>
		public void ExcludeSprites(int[] excludeHashNames)
		{
			for (int i = 0; i < excludeHashNames.Length; i++)
			{
				for (int j = 0; j < _spriteNames.Length; j++)
				{
					if (excludeHashNames[i] == gtHelpers.Hash(_spriteNames[j]))
					{
						localSprites[j].isVisible = false;
						break;
					}
				}
			}
		}

		public void ExcludeSprite(int excludeHashName)
		{
			for (int i = 0; i < _spriteNames.Length; i++)
			{
				if (excludeHashName == gtHelpers.Hash(_spriteNames[i]))
				{
					localSprites[i].isVisible = false;
					break;
				}
			}
		}

		/// <summary>
		/// These four helpers only toggle isVisible on marker or non-marker sprites, so the effect
		/// appears on the next draw; they expect localSprites to be built with no null entries.
		/// </summary>
		public void HideAllMarkers()
		{
			for(int i=0; i<localSprites.Length; i++)
			{
				if(localSprites[i].sprite.isMarker)
				{
					localSprites[i].isVisible = false;
				}
			}
		}

		public void ShowAllMarkers()
		{
			for(int i=0; i<localSprites.Length; i++)
			{
				if(localSprites[i].sprite.isMarker)
				{
					localSprites[i].isVisible = true;
				}
			}
		}

		public void HideAllSprites()
		{
			for(int i=0; i<localSprites.Length; i++)
			{
				if(!localSprites[i].sprite.isMarker)
				{
					localSprites[i].isVisible = false;
				}
			}
		}

		public void ShowAllSprites()
		{
			for(int i=0; i<localSprites.Length; i++)
			{
				if(!localSprites[i].sprite.isMarker)
				{
					localSprites[i].isVisible = true;
				}
			}
		}
		#region Sub mesh functions
		/// <summary>
		/// Makes or reuses the child object that draws one depth band, named after the band's
		/// midpoint sort order, then fills its arrays with the band's visible frames padded to a
		/// fixed quad count.
		/// </summary>
		public void CreateSortedGameObject(Transform parent, SubMesh subMesh)
		{
			// The midpoint rounds to the sort order: low 2 and high 10 give 6, while an open band
			// with low 5 and high -1 gives 5 + (-6 / 2) = 2.
			int sortOrder = Mathf.RoundToInt(subMesh.low + ((subMesh.high - subMesh.low)/2));

			// Ensure we have the transform ready for it!
			bool foundTransfrom = false;
			for (int i = 0; i < parent.childCount; i++)
			{
				if (parent.GetChild(i).name == "SubMesh - SortOrder(" + sortOrder + ")")
				{
					subMesh.sortedObject = parent.GetChild(i).gameObject;
					foundTransfrom = true;

					// A reused child is converted to match the current mode, gaining a UIRenderer
					// or a MeshRenderer and losing the other.
					if(UICanvas != null)
					{
						if(!subMesh.sortedObject.GetComponent<UIRenderer>())
						{
							subMesh.sortedObject.AddComponent<UIRenderer>();
						}

						RectTransform _uiRenderer = subMesh.sortedObject.GetComponent<RectTransform>();
						if(_uiRenderer != null)
						{
							_uiRenderer.sizeDelta = new Vector2(0, 0);	// reset size so uiRenderer will set to the correct size later
						}

						if(subMesh.sortedObject.GetComponent<MeshRenderer>())
						{
							DestroyImmediate(subMesh.sortedObject.GetComponent<MeshRenderer>());
						}
					}
					else
					{
						if(subMesh.sortedObject.GetComponent<UIRenderer>())
						{
							UIRenderer _uiRenderer = subMesh.sortedObject.GetComponent<UIRenderer>();
							if(!Application.isPlaying)
							{
								DestroyImmediate(_uiRenderer.Texture);
							}
							DestroyImmediate (_uiRenderer);
						}

						if(subMesh.sortedObject.GetComponent<CanvasRenderer>())
						{
							DestroyImmediate (subMesh.sortedObject.GetComponent<CanvasRenderer>());
						}

						if(!subMesh.sortedObject.GetComponent<MeshRenderer>())
						{
							subMesh.sortedObject.AddComponent<MeshRenderer>();
						}

						// A reused mesh child takes the parent renderer's sorting layer and the
						// band's sort order.
						subMesh.sortedObject.GetComponent<Renderer>().sortingLayerName = parent.GetComponent<Renderer>().sortingLayerName;
						subMesh.sortedObject.GetComponent<Renderer>().sortingOrder = sortOrder;
					}
					
					break;
				}
			}

			if (foundTransfrom == false)
			{
				if(UICanvas != null)
				{
					subMesh.sortedObject = new GameObject("SubMesh - SortOrder(" + sortOrder + ")", typeof(UIRenderer), typeof(MeshFilter));
				}
				else
				{
					subMesh.sortedObject = new GameObject("SubMesh - SortOrder(" + sortOrder + ")", typeof(MeshRenderer), typeof(MeshFilter));
					subMesh.sortedObject.GetComponent<Renderer>().sortingLayerName = parent.GetComponent<FlashScene>().SortingLayerName;
					subMesh.sortedObject.GetComponent<Renderer>().sortingOrder = sortOrder;
					subMesh.sortedObject.GetComponent<Renderer>().sharedMaterial = parent.GetComponent<Renderer>().sharedMaterial;
				}

				subMesh.sortedObject.transform.parent = parent;
				subMesh.sortedObject.transform.localPosition = Vector3.zero;
			}

			// Set the verts, uv, and tri array sizes up front
			Vector3[] meshVertices = new Vector3[subMesh.numFrames * 4];
			// One quad of four vertices and six indices per frame in the band.
			Vector2[] meshUVs = new Vector2[meshVertices.Length];
			Color[] meshColours = new Color[meshVertices.Length];
			int[] meshTriangles = new int[subMesh.numFrames * 6];

			int v = 0;	// out verts index
			int t = 0;	// out tris index

			int toCreate = 0;	// number of sprites to make blank vertex positions for

			for (int i = 0; i < sceneData.numSprites; i++)
			{
				SSceneFrame currentFrame = sceneData.GetCurrentTransforms()[i];

				SSpriteInfo spriteInfo = sceneData.spriteList[currentFrame.spriteId];

				// Only visible, non-marker frames assigned to this band are written here.
				if (spriteInfo.isMarker == false && currentFrame.submeshIndex != -1 && currentFrame.visible && subMeshes[currentFrame.submeshIndex] == subMesh )
				{
					for (int j = 0; j < spriteInfo.verts.Length; j++)
					{
						Matrix2x3 transform = defaultTransform * currentFrame.transform;
						if(flipTransform != Matrix2x3.identity)
						{
							transform = flipTransform * transform;
						}
						Vector2 p = transform * spriteInfo.verts[j];

						meshVertices[v] = new Vector3(p.x - gameObjectOffset.x, p.y + gameObjectOffset.y, 0.0f);
						meshColours[v] = currentFrame.colour * tintColor;

						if(meshUVs.Length <= v)
						{
							break;
						}

						meshUVs[v] = spriteInfo.uvs[j];

						v = v + 1;
					}

					meshTriangles[t] = 0 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 2 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 1 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 2 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 3 + (v - 4);
					t = t + 1;

					meshTriangles[t] = 1 + (v - 4);
					t = t + 1;

					toCreate++;
				}
			}

			// Individual strips need to have a fixed number of triangles
			for (int j = 0; j < subMesh.numFrames - toCreate; j++)
			{
				// Pads with quads at the origin: a band of 5 frames with 3 quads written adds 2
				// more, filling all 20 vertices and 30 indices.
				for(int m=0; m<4; m++)
				{
					meshVertices[v] = Vector3.zero;
					v = v + 1;
				}

				meshTriangles[t] = 0 + (v - 4);
				t = t + 1;

				meshTriangles[t] = 2 + (v - 4);
				t = t + 1;

				meshTriangles[t] = 1 + (v - 4);
				t = t + 1;

				meshTriangles[t] = 2 + (v - 4);
				t = t + 1;

				meshTriangles[t] = 3 + (v - 4);
				t = t + 1;

				meshTriangles[t] = 1 + (v - 4);
				t = t + 1;
			}

			// The mesh is written only for a newly created child; a reused child keeps its mesh
			// until EndSubMeshUpdate rewrites it.
			if (foundTransfrom == false)
			{
				MeshFilter _subMeshFilter = subMesh.sortedObject.GetComponent<MeshFilter>();

				if (_subMeshFilter.sharedMesh == null)
				{
					_subMeshFilter.sharedMesh = new Mesh();
				}

				_subMeshFilter.sharedMesh.Clear();

				// On non-Windows platforms use dynamic meshes.
				if((gtGameManager.instance != null) && (gtGameManager.instance.CurrentRenderer != gtGameManager.GfxDeviceRenderer.kGfxRendererD3D11))
				{
					_subMeshFilter.sharedMesh.MarkDynamic();
				}

				_subMeshFilter.sharedMesh.vertices = meshVertices;
				_subMeshFilter.sharedMesh.uv = meshUVs;
				_subMeshFilter.sharedMesh.SetTriangles(meshTriangles, 0);
				_subMeshFilter.sharedMesh.colors = meshColours;
				_subMeshFilter.sharedMesh.Optimize();
				_subMeshFilter.sharedMesh.RecalculateBounds();
				_subMeshFilter.sharedMesh.RecalculateNormals();

				subMesh.sortedObject.GetComponent<Renderer>().enabled = true;
			}

			// The band keeps these arrays, which the per-frame update refills in place.
			subMesh.verts = meshVertices;
			subMesh.uvs = meshUVs;
			subMesh.tris = meshTriangles;
			subMesh.cols = meshColours;

			if(UICanvas != null)
			{
				UIRenderer subUIRenderer = subMesh.sortedObject.GetComponent<UIRenderer>();
				if(subUIRenderer != null)
				{
					UIVertex[] subUIVertices = new UIVertex[meshVertices.Length];
					if(subUIVertices == null)
					{
						Debug.LogWarning("Verts for submesh uiRenderer not set");
						return;
					}

					for(int i=0; i<subUIVertices.Length; i+=4)
					{
						subUIVertices[i] = UIVertex.simpleVert;
						subUIVertices[i].position = subMesh.verts[i+2];
						subUIVertices[i].uv0 = subMesh.uvs[i+2];
						subUIVertices[i].color = subMesh.cols[i+2];
						subUIVertices[i+1] = UIVertex.simpleVert;
						subUIVertices[i+1].position = subMesh.verts[i];
						subUIVertices[i+1].uv0 = subMesh.uvs[i];
						subUIVertices[i+1].color = subMesh.cols[i];
						subUIVertices[i+2] = UIVertex.simpleVert;
						subUIVertices[i+2].position = subMesh.verts[i+1];
						subUIVertices[i+2].uv0 = subMesh.uvs[i+1];
						subUIVertices[i+2].color = subMesh.cols[i+1];
						subUIVertices[i+3] = UIVertex.simpleVert;
						subUIVertices[i+3].position = subMesh.verts[i+3];
						subUIVertices[i+3].uv0 = subMesh.uvs[i+3];
						subUIVertices[i+3].color = subMesh.cols[i+3];
					}

					subUIRenderer.Vertices = subUIVertices;
					subUIRenderer.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// Resets the band's write cursor and drawn count; must run before the UpdateSubMeshSprites
		/// calls of a pass, and EndSubMeshUpdate closes the pass.
		/// </summary>
		public void BeginSubMeshUpdate(SubMesh subMesh)
		{
			subMesh.vIndex = 0;
			subMesh.numSpritesDrawn = 0;
		}

		/// <summary>
		/// Writes one visible sprite of the band at the band's cursor, advancing by four vertices
		/// and counting it drawn, and updates button geometry the same way the main draw pass does.
		/// </summary>
		public void UpdateSubMeshSprites(SubMesh subMesh, SSceneFrame currentTransform)
		{
			LocalSprite localSprite = localSprites[currentTransform.spriteId];

			Matrix2x3 transform = Matrix2x3.zero;
			Vector2 tempV = Vector2.zero;
			Vector2 tempTransform = Vector2.zero;
			float parallaxBase = CalcParallaxBase();

			if (localSprite.sprite.isMarker == false && currentTransform.submeshIndex != -1)
			{
				if (localSprite.isVisible && currentTransform.visible && subMeshes[currentTransform.submeshIndex] == subMesh && !localSprite.isTextField)
				{
					for (int j = 0; j < localSprite.sprite.verts.Length; j++)
					{
						Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentTransform.transform);

						if (Application.isPlaying == true)
						{
							transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentTransform.parallax, parallaxBase);
						}

						if(flipTransform != Matrix2x3.identity)
						{
							Matrix2x3.Matrix2x3Multiply(ref transform, flipTransform, transform);
						}

						Matrix2x3.Vector2Multiply(ref tempV, transform, localSprite.sprite.verts[j]);

						subMesh.verts[subMesh.vIndex].Set(tempV.x - gameObjectOffset.x, tempV.y + gameObjectOffset.y, 0.0f);
						// Colour is the per-channel product of frame colour, sprite colour and
						// tint.
						subMesh.cols[subMesh.vIndex] = currentTransform.colour * localSprite.spriteColor * tintColor;
						subMesh.uvs[subMesh.vIndex] = localSprite.sprite.uvs[j];

						subMesh.vIndex = subMesh.vIndex + 1;
					}

					subMesh.numSpritesDrawn = subMesh.numSpritesDrawn + 1;
				}

				// Button bounds come from the band's latest quad when visible, otherwise from the
				// mapped first and fourth sprite vertices.
				if (localSprite.isButton)
				{
					if (localSprite.isVisible)
					{
						localSprite.localPosition = subMesh.verts[subMesh.vIndex - 4];
						localSprite.realWidth = Mathf.Abs(subMesh.verts[subMesh.vIndex - 1].x - localSprite.localPosition.x);
						localSprite.realHeight = Mathf.Abs(subMesh.verts[subMesh.vIndex - 1].y - localSprite.localPosition.y);
					}
					else
					{
						Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentTransform.transform);

						if (Application.isPlaying == true)
						{
							transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentTransform.parallax, parallaxBase);
						}

						if(flipTransform != Matrix2x3.identity)
						{
							Matrix2x3.Matrix2x3Multiply(ref transform, flipTransform, transform);
						}

						Matrix2x3.Vector2Multiply(ref tempTransform, transform, localSprite.sprite.verts[0]);
						localSprite.localPosition.Set(tempTransform.x - gameObjectOffset.x, tempTransform.y + gameObjectOffset.y, 0.0f);

						Matrix2x3.Vector2Multiply(ref tempTransform, transform, localSprite.sprite.verts[3]);
						localSprite.realWidth = Mathf.Abs(tempTransform.x - gameObjectOffset.x - localSprite.localPosition.x);
						localSprite.realHeight = Mathf.Abs(tempTransform.y + gameObjectOffset.y - localSprite.localPosition.y);
					}
				}
			}
		}

		/// <summary>
		/// Pads the rest of the band with quads at the origin and uploads the arrays to sharedMesh
		/// in edit mode or the mesh instance in play; the triangles are the ones built at creation.
		/// In UI mode the vertices are copied with the 2, 0, 1, 3 remap.
		/// </summary>
		public void EndSubMeshUpdate(SubMesh subMesh)
		{
			for (int i = 0; i < subMesh.numFrames - subMesh.numSpritesDrawn; i++)
			{
				for(int item = 0; item < 4; item++)
				{
					subMesh.verts[subMesh.vIndex] = Vector3.zero;
					subMesh.vIndex = subMesh.vIndex + 1;
				}
			}

			MeshFilter _subMeshFilter = subMesh.sortedObject.GetComponent<MeshFilter>();

			if (Application.isPlaying == false)
			{
				if (_subMeshFilter.sharedMesh == null)
				{
					_subMeshFilter.sharedMesh = new Mesh();
				}
				else
				{
					// Arrays are cleared before being set, so the old triangle list never outlives
					// the vertices it indexes.
					_subMeshFilter.sharedMesh.triangles = null;
					_subMeshFilter.sharedMesh.vertices = null;
					_subMeshFilter.sharedMesh.colors = null;
					_subMeshFilter.sharedMesh.uv = null;
				}
				_subMeshFilter.sharedMesh.vertices = subMesh.verts;
				_subMeshFilter.sharedMesh.colors = subMesh.cols;
				_subMeshFilter.sharedMesh.uv = subMesh.uvs;
				_subMeshFilter.sharedMesh.triangles = subMesh.tris;
				_subMeshFilter.sharedMesh.RecalculateBounds();
			}
			else
			{
				if (_subMeshFilter.mesh == null)
				{
					_subMeshFilter.mesh = new Mesh();
				}
				else
				{
					_subMeshFilter.mesh.triangles = null;
					_subMeshFilter.mesh.vertices = null;
					_subMeshFilter.mesh.colors = null;
					_subMeshFilter.mesh.uv = null;
				}

				_subMeshFilter.mesh.vertices = subMesh.verts;
				_subMeshFilter.mesh.colors = subMesh.cols;
				_subMeshFilter.mesh.uv = subMesh.uvs;
				_subMeshFilter.mesh.triangles = subMesh.tris;
				_subMeshFilter.mesh.RecalculateBounds();
			}

			if(UICanvas != null)
			{
				UIRenderer subUIRenderer = subMesh.sortedObject.GetComponent<UIRenderer>();
				if(subUIRenderer != null)
				{
					UIVertex[] newUIVertices = subUIRenderer.Vertices; 
					if(newUIVertices == null)
					{
						Debug.LogWarning("Verts for submesh uiRenderer not set");
						return;
					}

					for(int i=0; i<newUIVertices.Length; i+=4)
					{
						newUIVertices[i].position = subMesh.verts[i+2];
						newUIVertices[i].uv0 = subMesh.uvs[i+2];
						newUIVertices[i].color = subMesh.cols[i+2];

						newUIVertices[i+1].position = subMesh.verts[i];
						newUIVertices[i+1].uv0 = subMesh.uvs[i];
						newUIVertices[i+1].color = subMesh.cols[i];

						newUIVertices[i+2].position = subMesh.verts[i+1];
						newUIVertices[i+2].uv0 = subMesh.uvs[i+1];
						newUIVertices[i+2].color = subMesh.cols[i+1];

						newUIVertices[i+3].position = subMesh.verts[i+3];
						newUIVertices[i+3].uv0 = subMesh.uvs[i+3];
						newUIVertices[i+3].color = subMesh.cols[i+3];
					}

					subUIRenderer.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// In mesh mode the new layer also goes to every band child that has a MeshRenderer.
		/// </summary>
		public override void SetSortingLayer(string layerName)
		{
			base.SetSortingLayer(layerName);

			if(UICanvas == null)
			{
				for(int i=0; i<subMeshes.Count; i++)
				{
					if(subMeshes[i].sortedObject.GetComponent<MeshRenderer>())
					{
						subMeshes[i].sortedObject.GetComponent<Renderer>().sortingLayerName = layerName;
					}
				}
			}
		}

		/// <summary>
		/// Builds depth bands from marker frames. Negated marker depths are kept in ascending
		/// order; each non-marker frame strictly between two neighbours joins that band, and one at
		/// or past the last joins an open band with high -1. Marker depths 10 and 20 give [-20,
		/// -10]: a sprite at depth 15 joins (-20, -10), one at 5 joins the open band at -10, one at
		/// 25 joins none.
		/// </summary>
		private void GenerateSubMeshes()
		{
			List<float> zDepths = new List<float>();
			for(int i=0; i<sceneData.numTotalFrames; i++)
			{
				SSceneFrame currentFrame = sceneData.framesPool[i];

				SSpriteInfo spriteInfo = sceneData.spriteList[currentFrame.spriteId];

				if(spriteInfo.isMarker)
				{
					if(zDepths.Contains(currentFrame.depth) == false)
					{
						if(zDepths.Count == 0)
						{
							zDepths.Add(-currentFrame.depth);
						}
						else
						{
							bool sortedPosFound = false;
							for(int j=0; j<zDepths.Count; j++)
							{
								if(-currentFrame.depth < zDepths[j])
								{
									zDepths.Insert(j, -currentFrame.depth);
									sortedPosFound = true;
									break;
								}
							}

							if(sortedPosFound == false)
							{
								zDepths.Add(-currentFrame.depth);
							}
						}
					}
				}	
			}

			// With no marker frames the list is empty and no band is created.
			for(int i=0; i<sceneData.numTotalFrames; i++)
			{
				SSceneFrame currentFrame = sceneData.framesPool[i];

				SSpriteInfo spriteInfo = sceneData.spriteList[currentFrame.spriteId];

				float convertedDepth = -currentFrame.depth;

				if(spriteInfo.isMarker == false)
				{
					for(int m=0; m<zDepths.Count+1; m++)
					{
						float zDepth = 0;

						if(m < zDepths.Count)
						{
							zDepth = zDepths[m];
						}

						// Index 0 has no lower neighbour, so the first band is between positions 0
						// and 1.
						if(m == 0)
						{
							continue;
						}
						else if(m == zDepths.Count)
						{
							zDepth = zDepths[m-1];
							if(convertedDepth >= zDepth)
							{
								if(subMeshes.Count == 0)
								{
									SubMesh tempSubMesh = new SubMesh(zDepth, -1);
									tempSubMesh.AddSceneFrame(currentFrame, subMeshes.Count);
									subMeshes.Add(tempSubMesh);
								}
								else
								{
									bool foundExisting = false;
									for(int j=0; j<subMeshes.Count; j++)
									{
										if(subMeshes[j].low == zDepth && subMeshes[j].high == -1)
										{
											subMeshes[j].AddSceneFrame(currentFrame, j);
											foundExisting = true;
											break;
										}
									}

									if(foundExisting == false)
									{
										SubMesh tempSubMesh = new SubMesh(zDepth, -1);
										tempSubMesh.AddSceneFrame(currentFrame, subMeshes.Count);
										subMeshes.Add(tempSubMesh);
									}
								}
							}
						}
						else
						{
							float prevZDepth = zDepths[m-1];
							if(convertedDepth > prevZDepth && convertedDepth < zDepth)
							{
								if(subMeshes.Count == 0)
								{
									SubMesh tempSubMesh = new SubMesh(prevZDepth, zDepth);
									tempSubMesh.AddSceneFrame(currentFrame, subMeshes.Count);
									subMeshes.Add(tempSubMesh);
								}
								else
								{
									bool foundExisting = false;
									for(int j=0; j<subMeshes.Count; j++)
									{
										if(subMeshes[j].low == prevZDepth && subMeshes[j].high == zDepth)
										{
											subMeshes[j].AddSceneFrame(currentFrame, j);
											foundExisting = true;
											break;
										}
									}

									if(foundExisting == false)
									{
										SubMesh tempSubMesh = new SubMesh(prevZDepth, zDepth);
										tempSubMesh.AddSceneFrame(currentFrame, subMeshes.Count);
										subMeshes.Add(tempSubMesh);
									}
								}
							}
						}
					}
				}
			}
		
			// Frame lookup runs before the children are built because CreateSortedGameObject reads
			// the current transforms.
			UpdateCurrentFrames();

			for(int i=0; i<subMeshes.Count; i++)
			{
				CreateSortedGameObject(gameObject.transform, subMeshes[i]);
			}
		}
		#endregion Sub mesh functions

		/// <summary>
		/// Half the scene's width and height; see gameObjectOffset.
		/// </summary>
		private void CalculateGameObjectOffset()
		{
			gameObjectOffset = new Vector3(sceneData.width / 2, sceneData.height/2, 0.0f);
		}

		/// <summary>
		/// Maps the global frame to a frame per sprite: 0 before its start, held on its last frame
		/// after its run, else offset from its start. With start 10 and 5 frames, global 12 gives
		/// 2, 20 gives 4 and 3 gives 0. The result is mapped through animFrames into framesPool and
		/// stored as that sprite's current transform.
		/// </summary>
		private void UpdateCurrentFrames()
		{
			m_currentFrame = Mathf.RoundToInt(currentFrameFloat);

			// Temp stored originals.
			int originalCurrent = m_currentFrame;

			for (int i = 0; i < sceneData.numSprites; i++)
			{
				// Clamp frame to the sprite's number of frames
				// This may not be the same as the scene data, so the result might not be good if we don't
				int newCurrent = originalCurrent;
				int newCurrentPool = originalCurrent;

				// Don't start this sprite yet..., stay at first frame
				if (originalCurrent < sceneData.startFramesPerSprite[i])
				{
					newCurrent = 0;
				}
				// Past end, hold on last frame
				else if (originalCurrent > (sceneData.startFramesPerSprite[i] + (sceneData.numFramesPerSprite[i] - 1)))
				{
					newCurrent = sceneData.numFramesPerSprite[i] - 1;
				}
				// Else update index by the offset
				else
				{
					newCurrent = originalCurrent - sceneData.startFramesPerSprite[i];
				}

				// The sprite's frames sit together from its first frame index, so local frame 2
				// reads the third entry of its run.
				newCurrentPool = sceneData.GetSpriteFirstFrameIndex(i) + newCurrent;

				// Now read off the frame transform for the selected frame
				int actualPool = sceneData.animFrames[newCurrentPool];
				// An out-of-range pool index logs once and stops the pass, leaving the remaining
				// sprites on their previous transforms.
				if (actualPool >= sceneData.numTotalFrames)
				{
					gtLogger.LogWarning("rendering", "Anim update error - frame pool index too high");
					return;
				}

				// Set the current scene sprite data
				sceneData.SetCurrentTransform(i, sceneData.framesPool[actualPool]);
			}
		}

		/// <summary>
		/// Per-frame draw: writes transformed quads and combined colours for visible sprites,
		/// zeroes hidden ones, hands band members to their bands, places markers and centres text
		/// fields. It then closes every band, sets marker activity and pushes the arrays to the
		/// UIRenderer or the mesh.
		/// </summary>
		private void DrawCurrentFrames()
		{
			if (m_meshFilter == null || (meshRenderer == null && uiRenderer == null))
			{
				gtLogger.LogWarning("rendering", "FlashScene " + gameObject.name + " has no mesh filter or mesh renderer attached!");
				return;
			}

			// Edit mode reads fresh arrays each pass; play fetches them from the mesh instance
			// once and keeps editing those cached arrays.
			if(Application.isPlaying == false)
			{
				currentAllVerts = m_meshFilter.sharedMesh.vertices;
				currentAllColors = m_meshFilter.sharedMesh.colors;
				currentAllUVs = m_meshFilter.sharedMesh.uv;
			}
			else
			{
				if(currentAllVerts == null)
				{
					currentAllVerts = m_meshFilter.mesh.vertices;
				}
				if(currentAllColors == null)
				{
					currentAllColors = m_meshFilter.mesh.colors;
				}
				if(currentAllUVs == null)
				{
					currentAllUVs = m_meshFilter.mesh.uv;
				}
			}

			// An empty cache is rebuilt through the ForceUpdate passes and re-read from the mesh
			// instance.
			if(currentAllVerts.Length == 0)
			{
				ForceUpdateVerts();
				ForceUpdateUVs();
				currentAllVerts = m_meshFilter.mesh.vertices;
				currentAllColors = m_meshFilter.mesh.colors;
				currentAllUVs = m_meshFilter.mesh.uv;
			}

			// Out vertices
			int v = 0;

			if(markerVals == null)
			{
				markerVals = new bool[markers.Length];
			}
			for(int i=0; i<markers.Length; i++)
			{
				markerVals[i] = true;
			}

			// Every band's cursor is reset before any sprite is routed to it.
			for(int i=0; i<subMeshes.Count; i++)
			{
				BeginSubMeshUpdate(subMeshes[i]);
			}

			// Only perform one array free and malloc as opposed to one per sprite
			Matrix2x3 transform = Matrix2x3.zero;
			Vector2 tempTransform = Vector2.zero;
			Vector2 tempV = Vector2.zero;
			float parallaxBase = CalcParallaxBase();

			// Loop all the sprites in the scene object's sprite data
			for (int i = 0; i < sceneData.numSprites; i++)
			{
				SSceneFrame currentFrame = sceneData.GetCurrentTransforms()[i];

				LocalSprite localSprite = localSprites[currentFrame.spriteId];
				bool drawable = true;
				if(localSprite == null)
				{
					continue;
				}

				if (localSprite.sprite.isMarker == false)
				{
					if (currentFrame.submeshIndex == -1)
					{
						// Text fields are never drawn as quads; their slots are zeroed and only
						// their position is updated below.
						if (localSprite.isVisible && currentFrame.visible && drawable && !localSprite.isTextField)
						{
							Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentFrame.transform);

							if (Application.isPlaying == true)
							{
								transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentFrame.parallax, parallaxBase);
							}

							if(flipTransform != Matrix2x3.identity)
							{
								Matrix2x3.Matrix2x3Multiply (ref transform, flipTransform, transform);
							}

							// Spin through the required verts for the sprite
							for (int j = 0; j < localSprite.sprite.verts.Length; j++)
							{
								Matrix2x3.Vector2Multiply(ref tempV, transform, localSprite.sprite.verts[j]);

								if(currentAllVerts.Length <= v)
								{
									break;
								}
								currentAllVerts[v].Set(tempV.x - gameObjectOffset.x, tempV.y + gameObjectOffset.y, 0.0f);

								currentAllColors[v] = currentFrame.colour * localSprite.spriteColor * tintColor;
								currentAllUVs[v] = localSprite.sprite.uvs[j];

								v = v + 1;
							}
						}
						else
						{
							// Not visible, so just set to zero
                            for (int j = 0; j < localSprite.sprite.verts.Length; j++)
							{
								if(currentAllVerts.Length <= v)
								{
									break;
								}
								currentAllVerts[v].Set(0.0f, 0.0f, 0.0f);

								v = v + 1;
							}
						}

						// Button bounds span the quad's first and fourth vertices: (10, 20) and
						// (60, -5) give width 50 and height 25.
						if (localSprite.isButton)
						{
							if (localSprite.isVisible)
							{
								localSprite.localPosition = currentAllVerts[v - 4];
								localSprite.realWidth = Mathf.Abs(currentAllVerts[v - 1].x - localSprite.localPosition.x);
								localSprite.realHeight = Mathf.Abs(currentAllVerts[v - 1].y - localSprite.localPosition.y);
							}
							else
							{
								// Create position data from the transform
								Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentFrame.transform);

								if (Application.isPlaying == true)
								{
									transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentFrame.parallax, parallaxBase);
								}

								if(flipTransform != Matrix2x3.identity)
								{
									Matrix2x3.Matrix2x3Multiply(ref transform, flipTransform, transform);
								}

								Matrix2x3.Vector2Multiply(ref tempTransform, transform, localSprite.sprite.verts[0]);
								localSprite.localPosition.Set(tempTransform.x - gameObjectOffset.x, tempTransform.y + gameObjectOffset.y, 0.0f);

								Matrix2x3.Vector2Multiply(ref tempTransform, transform, localSprite.sprite.verts[3]);
								localSprite.realWidth = Mathf.Abs(tempTransform.x - gameObjectOffset.x - localSprite.localPosition.x);
								localSprite.realHeight = Mathf.Abs(tempTransform.y + gameObjectOffset.y - localSprite.localPosition.y);
							}
						}
					}
					else
					{
						// The sprite's main-mesh slots are zeroed because the band child draws it
						// instead.
						if(drawable)
						{
							UpdateSubMeshSprites(subMeshes[currentFrame.submeshIndex], currentFrame);
						}

						// Sub mesh - so black out verts in main mesh
						for (int j = 0; j < localSprite.sprite.verts.Length; j++)
						{
							currentAllVerts[v].Set(0.0f, 0.0f, 0.0f);

							v = v + 1;
						}
					}
				}
                else if (localSprite.sprite.isMarker)
				{
					// We have exactly one marker as we have hashed out the ones that can't both exist in this case
					for (int m = 0; m < markers.Length; m++)
					{
						Marker marker = markers[m];
						if (marker.spriteID == currentFrame.spriteId)
						{
							if(drawable)
							{ 
								// Set the original position of the marker if not given
								// Since z sorts aren't simple, I'll just do a simple version of this for now

							if(marker.HasOriginalPosition == false)
							{
								// A marker's OriginalPosition is recorded the first time the pass
								// reaches it and then kept, except where Flip negates it.
								Vector2 p = Vector2.zero;
								Matrix2x3 originalTransform = Matrix2x3.zero;

								Matrix2x3.Matrix2x3Multiply(ref originalTransform, defaultTransform, currentFrame.transform);
								
								if(flipTransform != Matrix2x3.identity)
								{
									Matrix2x3.Matrix2x3Multiply (ref originalTransform, flipTransform, transform);
								}
								Matrix2x3.Vector2Multiply(ref p, originalTransform, Vector2.zero);

								p.x -= gameObjectOffset.x;
								p.y += gameObjectOffset.y;

								marker.OriginalPosition = new Vector3(p.x, p.y, 0.0f);
							}

							// Create position data from the transform
							Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentFrame.transform);

							if (Application.isPlaying == true)
							{
								transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentFrame.parallax, parallaxBase);
							}

							if(flipTransform != Matrix2x3.identity)
							{
								Matrix2x3.Matrix2x3Multiply (ref transform, flipTransform, transform);
							}
							Matrix2x3.Vector2Multiply(ref tempTransform, transform, Vector2.zero);

							marker.gameObject.transform.localPosition = new Vector3(tempTransform.x - gameObjectOffset.x, tempTransform.y + gameObjectOffset.y, 0.0f);
							marker.SetSortingOrder(-(int)currentFrame.depth);
							marker.SetSortingLayer(SortingLayerName);
							markerVals[m] = localSprite.isVisible && currentFrame.visible;
							}
							break;
						}
					}
				}

				if (localSprite.isTextField)
				{
					// Create position data from the transform
					Matrix2x3.Matrix2x3Multiply(ref transform, defaultTransform, currentFrame.transform);

					// Parallax is applied here in edit mode as well as in play.
					transform.Cw.x = CalcParallaxPos(transform.Cw.x, currentFrame.parallax, parallaxBase);

					if(flipTransform != Matrix2x3.identity)
					{
						Matrix2x3.Matrix2x3Multiply (ref transform, flipTransform, transform);
					}
					Matrix2x3.Vector2Multiply(ref tempTransform, transform, Vector2.zero);

					// The centre is the midpoint between the mapped origin and the mapped fourth
					// vertex, then shifted by the offset: origin (0, 0), fourth vertex (40, -20)
					// and offset (100, 50) give (-80, 40).
					Vector3 centerPosition = new Vector3(tempTransform.x, tempTransform.y, 0.0f);

					Matrix2x3.Vector2Multiply(ref tempTransform, transform, localSprite.sprite.verts[3]);
					centerPosition.x += (tempTransform.x - centerPosition.x)/2 - gameObjectOffset.x;
					centerPosition.y += (tempTransform.y - centerPosition.y)/2 + gameObjectOffset.y;
					localSprite.localPosition = centerPosition;
				}
			}

			// Go through and set the verts for all the stored sub meshes
			for(int i=0; i<subMeshes.Count; i++)
			{
				// Each band pads its unused quads and uploads its arrays only after all sprites
				// have been routed to it.
				EndSubMeshUpdate(subMeshes[i]);
			}

			// Hide the markers that aren't active
			for(int i=0; i<markerVals.Length; i++)
			{
				// Markers not reached by any frame stay active, because their entries were reset
				// to true.
				markers[i].gameObject.SetActive(markerVals[i]);
			}

			// The UI copy reuses the UIRenderer's existing vertex array, so its length must match
			// the mesh built at init.
			if(UICanvas != null && uiRenderer != null)
			{
				UIVertex[] uiVertices = uiRenderer.Vertices;
				if(uiVertices == null)
				{
					Debug.LogWarning("Verts for uiRenderer not set");
					return;
				}

				for(int i=0; i<uiVertices.Length; i+=4)
				{
					uiVertices[i].position = currentAllVerts[i+2];
					uiVertices[i].uv0 = currentAllUVs[i+2];
					uiVertices[i].color = currentAllColors[i+2];

					uiVertices[i+1].position = currentAllVerts[i];
					uiVertices[i+1].uv0 = currentAllUVs[i];
					uiVertices[i+1].color = currentAllColors[i];

					uiVertices[i+2].position = currentAllVerts[i+1];
					uiVertices[i+2].uv0 = currentAllUVs[i+1];
					uiVertices[i+2].color = currentAllColors[i+1];

					uiVertices[i+3].position = currentAllVerts[i+3];
					uiVertices[i+3].uv0 = currentAllUVs[i+3];
					uiVertices[i+3].color = currentAllColors[i+3];
				}
				uiRenderer.SetVerticesDirty();
			}
			else if(Application.isPlaying == false)
			{
				m_meshFilter.sharedMesh.vertices = currentAllVerts;
				m_meshFilter.sharedMesh.colors = currentAllColors;
				m_meshFilter.sharedMesh.uv = currentAllUVs;
				m_meshFilter.sharedMesh.RecalculateBounds();
			}
			else
			{
				m_meshFilter.mesh.vertices = currentAllVerts;
				m_meshFilter.mesh.colors = currentAllColors;
				m_meshFilter.mesh.uv = currentAllUVs;
				m_meshFilter.mesh.RecalculateBounds();
			}
		}

		/// <summary>
		/// Per-marker visibility for the current pass, index-aligned with markers and allocated
		/// with the marker count of the first pass.
		/// </summary>
		bool[] markerVals;

		/// <summary>
		/// Working copies of the main mesh arrays; in play they persist between passes, which edit
		/// them and write them back.
		/// </summary>
		Color[] currentAllColors;
		Vector2[] currentAllUVs;
		Vector3[] currentAllVerts;

		/// <summary>
		/// Alternates between 0 and 1 so UpdateScene draws on every other call.
		/// </summary>
		int drawCounter;

		/// <summary>
		/// SceneCamera found by search; looked up again on each drawing call while still null.
		/// </summary>
		SceneCamera currentSceneCamera;
	}
}
