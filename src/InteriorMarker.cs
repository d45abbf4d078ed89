/*
 * Shows an interior graphic at a Marker by instantiating a shared InteriorBase prefab as a child
 * and giving its FlashScene the bl2d bytes. ReplaceInterior is the update path. With bytes, it
 * rebuilds the FlashScene with the Marker's sort order and layer, plus an optional pop-up tween.
 * With null bytes, it removes the child, either after a shrink tween or at once. Awake does
 * nothing more while bl2d is set, and Initialize sets the category and builds the child first.
 */
using pellaNo;
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Rendering;
using System;
using UnityEngine;

public class InteriorMarker : MonoBehaviour
{
	[SerializeField]
	private bool useMainAsset = true;
	public bool UseMainAsset { get { return this.useMainAsset; } }

	/// <summary>
	/// Loaded from Resources on first use and then shared by every InteriorMarker as the prefab for
	/// its child.
	/// </summary>
	private static UnityEngine.Object interiorBase;

	private string category;
	public string Category { get { return this.category; } }

	private KwInteriorData interiorData;
	public KwInteriorData InteriorData {
		get { return interiorData; }
		set { interiorData = value; }
	}
	
	private GameObject interior;
	private FlashScene flashScene;
	private Marker marker;

	public byte[] bl2d;
	public bool flipX;

	// Use this for initialization
	void Awake()
	{
		this.marker = GetComponent<Marker>();

		if (bl2d != null) {
			return;
		}
		ReplaceInterior();
	}

	public void Initialize(string category)
	{
		this.marker = GetComponent<Marker>();
		this.category = category;
		GenerateInterior();
		ReplaceInterior();
	}

	private void GenerateInterior()
	{
		if (interior != null)
		{
			return;
		}

		if (InteriorMarker.interiorBase == null) { InteriorMarker.interiorBase = Resources.Load("Prefabs/Room/InteriorBase"); }

		interior = Instantiate(InteriorMarker.interiorBase) as GameObject;
		interior.transform.SetParent(this.transform);
		interior.transform.localPosition = Vector3.zero;

		flashScene = interior.GetComponent<FlashScene>();
	}

	public void RemoveStoredSprite()
	{
		if (this.flashScene != null)
		{
			this.flashScene.RemoveStoredSprites();
		}
	}

	public void ReplaceInterior(bool animation = false)
	{
		if (bl2d != null) {
			if (interior == null)
			{
				GenerateInterior();
			}
			flashScene.initialized = false;
			flashScene.DataBytes = bl2d;
			flashScene.InitFlashScene();
			flashScene.SetSortingOrder(marker.sortOrder);
			flashScene.SetSortingLayer(marker.sortingLayer);
			flashScene.flipX = this.flipX;
			if (animation)
			{
				PlayPopupAnimation();
			}
		} else {
			if (animation)
			{
				PlayShrinkAnimation();
			}
			else
			{
				DestroyInterior();
			}
		}
	}
	
	private void PlayShrinkAnimation()
	{
		if (this.flashScene == null)
		{
			return;
		}
			
		// When the 0.3 second shrink ends, iTween calls DestroyInterior by name on this
		// GameObject, so that private method must keep its name.
		iTween.ScaleTo(
				flashScene.gameObject,
				iTween.Hash(
					"time", 0.3f,
					"islocal", true,
					"scale", Vector3.zero,
					"easetype", iTween.EaseType.easeOutExpo,
					"oncompletetarget", this.gameObject,
					"oncomplete", "DestroyInterior"
				)
			);
	}

	private void DestroyInterior()
	{
		if(interior != null)
		{
			// DestroyImmediate removes the child in the same frame, so Unity's null check on
			// interior then passes and a later GenerateInterior builds a new one.
			DestroyImmediate(interior);
		}
	}

	private void PlayPopupAnimation()
	{
		// Starting from zero scale makes the easeOutBack tween grow the graphic and slightly
		// overshoot before it settles at full size.
		flashScene.gameObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(
				flashScene.gameObject,
				iTween.Hash(
					"time", 0.3f,
					"islocal", true,
					"scale", Vector3.one,
					"easetype", iTween.EaseType.easeOutBack
				)
			);
	}
}
