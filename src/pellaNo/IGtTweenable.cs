/*
 * Surface that a tween drives: alpha, colour, local position, scale and 2D dimensions. It adds
 * fade and child-alpha hooks and paired add and remove calls for destroy listeners, keyed by
 * listener object and callback.
 */
using System;
using UnityEngine;
using pellaNo.Objects;

namespace pellaNo
{
	public interface IGtTweenable
	{
		GameObject gameObject{ get; }
		
		float Alpha{ get; set; }
		
		Color Colour{ get; set; }
		
		Vector3 LocalPosition{ get; set; }
		
		Vector3 LocalScale{ get; set; }
		
		Vector2 Dimensions{ get; set; }
		
		void OnFadeTween( float fadeAmount );
		
		void OnChildAlphaTween( float alpha, float progress );
		
		void RemoveDestroyListener( System.Object listener, gtEventHandler.CallbackFunction callback );
		
		void AddDestroyListener( System.Object listener, gtEventHandler.CallbackFunction callback );
	}
}
