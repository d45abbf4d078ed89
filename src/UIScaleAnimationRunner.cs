/*
 * Loops the x and y scale along two curves, while z stays 1.
 */
using UnityEngine;

public class UIScaleAnimationRunner : MonoBehaviour {

	public AnimationCurve xcurve;
	public AnimationCurve ycurve;

	public float duration = 1.0f;
	
	private float time;
	private float current;

	private Vector3 scale = Vector3.one;

	void Update () {
		time += Time.deltaTime;
		// Subtracting keeps the leftover time: with duration 1, time 1.02 becomes 0.02, so the
		// curves are sampled from 0 to 1.
		if (time > duration) {
			time -= duration;
		}

		current = time / duration;
		scale.x = xcurve.Evaluate (current);
		scale.y = ycurve.Evaluate (current);
		transform.localScale = scale;
	}
}
