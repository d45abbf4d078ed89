using System;
using System.Reflection;
using UnityEngine;

namespace pellaNo.Objects
{
	/// <summary>
	/// The base of everything the framework draws in a scene (FlashScene, RenderableText,
	/// RenderableSprite): a MonoBehaviour with a sorting layer and order that it hands to its
	/// renderer, bounds (a rect around its origin, in its own units) and the touch area they make
	/// in the world, and a place in the scene: on a marker, whose sorting it may follow, or under
	/// a parent. Update sets the object up once (Init) and then calls UpdateScene every frame;
	/// when it is destroyed it calls SceneObjectDestroyed. The sprite functions belong to the
	/// objects made of sprites and do nothing here. Touches and other events are raised through
	/// the object's own gtEventHandler.
	/// </summary>
	public class gtSceneObject : MonoBehaviour, IGtEventHandler
	{
		public static readonly Color kBoundsColour = new Color(0f, 1f, 1f, 1f);
		public static readonly Color kTextColour = new Color(1f, 0.92f, 0.016f, 1f);
		public static readonly Color kButtonColour = new Color(1f, 0f, 1f, 1f);

		/// <summary>
		/// The renderer the object draws with, when it has one of its own (set by the object).
		/// </summary>
		protected MeshRenderer meshRenderer;

		/// <summary>
		/// The marker the object is on, or null.
		/// </summary>
		protected Marker onMarker = null;

		[SerializeField]
		private string sortingLayerName = "Default";

		[SerializeField]
		private int layerSortingOrder = 0;

		private gtEventHandler eventHandler;
		private Rect bounds = new Rect(0, 0, 0, 0);
		private bool sceneObjectInitialized = false;

		private bool followMarkerSorting = false;
		private int markerSortOrderOffset = 0;

		#region Properties

		public string SortingLayerName
		{
			get { return sortingLayerName; }
		}

		/// <summary>
		/// The sorting order the object is meant to have; SetSortingOrder also hands it to the
		/// renderer.
		/// </summary>
		public int LayerSortingOrder
		{
			get { return layerSortingOrder; }
			set { layerSortingOrder = value; }
		}

		/// <summary>
		/// The id of the sorting layer, as the object's renderer has it (0, Default, without one).
		/// </summary>
		public int SortingLayer
		{
			get
			{
				Renderer objectRenderer = ObjectRenderer;
				return objectRenderer != null ? objectRenderer.sortingLayerID : 0;
			}
		}

		public Rect Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		/// <summary>
		/// The bounds placed in the world by the object's position and its own scale.
		/// </summary>
		public Rect TouchArea
		{
			get
			{
				Vector3 position = transform.position;
				Vector3 scale = transform.localScale;
				float width = bounds.width * Mathf.Abs(scale.x);
				float height = bounds.height * Mathf.Abs(scale.y);
				float x = position.x + (scale.x < 0 ? -bounds.xMax : bounds.xMin) * Mathf.Abs(scale.x);
				float y = position.y + (scale.y < 0 ? -bounds.yMax : bounds.yMin) * Mathf.Abs(scale.y);
				return new Rect(x, y, width, height);
			}
		}

		/// <summary>
		/// Whether the object is shown: enabled on an active game object.
		/// </summary>
		public bool IsVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		public virtual bool SceneFlipX
		{
			get { return transform.localScale.x < 0; }
			set
			{
				Vector3 scale = transform.localScale;
				scale.x = value ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
				transform.localScale = scale;
			}
		}

		public virtual bool SceneFlipY
		{
			get { return transform.localScale.y < 0; }
			set
			{
				Vector3 scale = transform.localScale;
				scale.y = value ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
				transform.localScale = scale;
			}
		}

		/// <summary>
		/// A HUD element is drawn by the HUD camera, on the UI layer (5).
		/// </summary>
		public virtual bool IsHudElement
		{
			get { return gameObject.layer == 5; }
			set { SetLayerRecursive(gameObject, value ? 5 : 0); }
		}

		/// <summary>
		/// The size of the bounds.
		/// </summary>
		public virtual Vector2 Dimensions
		{
			get { return new Vector2(bounds.width, bounds.height); }
			set { bounds = new Rect(bounds.x, bounds.y, value.x, value.y); }
		}

		public virtual Color Colour
		{
			get { return Color.white; }
			set { }
		}

		private Renderer ObjectRenderer
		{
			get { return meshRenderer != null ? meshRenderer : GetComponent<Renderer>(); }
		}

		#endregion

		#region IGtEventHandler

		public gtEventHandler EventHandler
		{
			get
			{
				if (eventHandler == null)
				{
					eventHandler = new gtEventHandler();
				}

				return eventHandler;
			}
		}

		public void AddCallback(Enum type, gtEventHandler.CallbackFunction func, object userData)
		{
			EventHandler.AddCallback(type, func, userData, true);
		}

		public void AddCallback(Enum type, MethodInfo method, object userData)
		{
			EventHandler.AddCallback(type, method, userData);
		}

		public void RemoveCallbacks(Enum type)
		{
			EventHandler.RemoveCallbacks(type);
		}

		public void RemoveCallbacks(Enum type, gtEventHandler.CallbackFunction func)
		{
			EventHandler.RemoveCallbacks(type, func);
		}

		public void Raise(gtEvent pEvent)
		{
			EventHandler.Raise(pEvent);
		}

		#endregion

		#region Sorting and layers

		public virtual void SetSortingLayer(string layerName)
		{
			sortingLayerName = layerName;

			Renderer objectRenderer = ObjectRenderer;
			if (objectRenderer != null)
			{
				objectRenderer.sortingLayerName = layerName;
			}
		}

		public virtual void SetSortingOrder(int order)
		{
			layerSortingOrder = order;

			Renderer objectRenderer = ObjectRenderer;
			if (objectRenderer != null)
			{
				objectRenderer.sortingOrder = order;
			}
		}

		/// <summary>
		/// Puts the object and everything under it on the layer.
		/// </summary>
		public static void SetLayerRecursive(GameObject target, int layer)
		{
			if (target == null)
			{
				return;
			}

			target.layer = layer;
			for (int i = 0; i < target.transform.childCount; ++i)
			{
				SetLayerRecursive(target.transform.GetChild(i).gameObject, layer);
			}
		}

		#endregion

		#region Placing

		/// <summary>
		/// Puts the object on the marker (as its child, at its spot). With useMarkerSortLayer the
		/// object takes the marker's sorting layer and order (plus the offset), and keeps following
		/// its order; with useMarkerObjectLayer it takes the marker's object layer.
		/// </summary>
		public virtual void AttachToMarker(Marker marker, bool useMarkerSortLayer, int sortOrderOffset, bool useMarkerObjectLayer)
		{
			if (marker == null)
			{
				return;
			}

			transform.parent = marker.transform;
			transform.localPosition = Vector3.zero;

			onMarker = marker;
			followMarkerSorting = useMarkerSortLayer;
			markerSortOrderOffset = sortOrderOffset;

			if (useMarkerSortLayer)
			{
				SetSortingLayer(marker.sortingLayer);
				SetSortingOrder(marker.sortOrder + sortOrderOffset);
			}

			if (useMarkerObjectLayer)
			{
				SetLayerRecursive(gameObject, marker.gameObject.layer);
			}
		}

		/// <summary>
		/// Puts the object under the parent. With useParentSortLayer it takes the sorting of the
		/// parent's scene object (or renderer) plus the offset; with useParentObjectLayer its
		/// object layer.
		/// </summary>
		public virtual void AttachToParent(Transform parent, bool useParentSortLayer, int sortOrderOffset, bool useParentObjectLayer)
		{
			DetachFromMarker();
			transform.parent = parent;
			if (parent == null)
			{
				return;
			}

			if (useParentSortLayer)
			{
				gtSceneObject parentObject = parent.GetComponent<gtSceneObject>();
				Renderer parentRenderer = parent.GetComponent<Renderer>();
				if (parentObject != null)
				{
					SetSortingLayer(parentObject.SortingLayerName);
					SetSortingOrder(parentObject.LayerSortingOrder + sortOrderOffset);
				}
				else if (parentRenderer != null)
				{
					SetSortingLayer(parentRenderer.sortingLayerName);
					SetSortingOrder(parentRenderer.sortingOrder + sortOrderOffset);
				}
			}

			if (useParentObjectLayer)
			{
				SetLayerRecursive(gameObject, parent.gameObject.layer);
			}
		}

		/// <summary>
		/// Takes the object off its marker, out into the scene root.
		/// </summary>
		public virtual void DetachFromMarker()
		{
			if (onMarker == null)
			{
				return;
			}

			onMarker = null;
			followMarkerSorting = false;
			transform.parent = null;
		}

		#endregion

		#region Sprites

		public virtual void ShowSprite(int spriteName)
		{
		}

		public virtual void HideSprite(int spriteName)
		{
		}

		public virtual pellaNo.Rendering.LocalSprite GetSprite(int spriteName)
		{
			return null;
		}

		public virtual pellaNo.Rendering.LocalSprite[] GetSprites(int spriteName, int count)
		{
			return new pellaNo.Rendering.LocalSprite[0];
		}

		public virtual pellaNo.Rendering.LocalSprite[] GetAllSprites()
		{
			return new pellaNo.Rendering.LocalSprite[0];
		}

		public virtual string GetSpriteName(int index)
		{
			return null;
		}

		public virtual int GetNumSpriteNames()
		{
			return 0;
		}

		#endregion

		#region Life cycle

		public void Update()
		{
			if (!sceneObjectInitialized)
			{
				sceneObjectInitialized = true;
				Init();
			}

			// The marker's sorting changes with the frames of its scene.
			if (followMarkerSorting && onMarker != null && onMarker.sortOrder + markerSortOrderOffset != layerSortingOrder)
			{
				SetSortingOrder(onMarker.sortOrder + markerSortOrderOffset);
			}

			UpdateScene();
		}

		protected virtual void Init()
		{
		}

		protected virtual void UpdateScene()
		{
		}

		/// <summary>
		/// Draws the touch area.
		/// </summary>
		protected virtual void DrawDebug()
		{
			Gizmos.color = kBoundsColour;
			gtHelpers.DrawDebugRectangle(TouchArea);
		}

		public virtual void SceneObjectDestroyed()
		{
			onMarker = null;
			followMarkerSorting = false;
		}

		protected void OnDestroy()
		{
			SceneObjectDestroyed();
		}

		#endregion
	}
}
