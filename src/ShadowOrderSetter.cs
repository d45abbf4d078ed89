/*
 * Moves the shadow sprite onto the FlashScene's sorting layer at order -1.
 */
using UnityEngine;
using pellaNo.Rendering;

public class ShadowOrderSetter : MonoBehaviour {

	public SpriteRenderer shadow;

	void RepositionShadow () {
		shadow.sortingLayerID = GetComponent<FlashScene>().SortingLayer;
		shadow.sortingOrder = -1;
	}
}
