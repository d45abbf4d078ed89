/*
 * Runs a start screen whose parent object survives scene loads. On start it darkens a mask. Once
 * the animation has reported its end, a released tap or click stops the animation, fades every
 * child image and then destroys the parent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

	public class ProjectStartScreenController : MonoBehaviour {

		public float fadeDuration = 1.0f;
		public float fadePower = 0.9f;

		public bool endAnimation;

	[SerializeField]
	private GameObject parentObject;

	[SerializeField]
	private Image image;

	[SerializeField]
	private Image mask;

	private Image[] imageArray;

	private bool willDeath;

	private void Awake () {
		DontDestroyOnLoad (parentObject);
		imageArray = parentObject.GetComponentsInChildren<Image> (true);
	}

	private IEnumerator Start() {
		
		for (float i = 0.0f; i < 0.5f; i+=Time.deltaTime) {
			// Alpha grows with elapsed time and reaches about 0.53 × 0.5, roughly 0.26, after half
			// a second.
			mask.color = new Color (0.0f,0.0f,0.0f,0.5294118f * i);
			yield return new WaitForEndOfFrame();
		} 
	}


	public void OnEndAnimation(){
		endAnimation = true;
	}

	private void Update () {
		if(endAnimation && Input.GetMouseButtonUp(0) && !willDeath) {
			image.transform.parent.GetComponent<Animation>().Stop();
			willDeath = true;
			KwGameManager.BeginCoroutine (DestroyRoutine ());
		}

		if (!willDeath) {
			image.SetAllDirty ();
		}
				
	}

	private IEnumerator DestroyRoutine () {
		for (float i = fadeDuration; i > 0.0f; i -= Time.deltaTime) {
			foreach(Image img in imageArray) {
				// Alpha is multiplied by fadePower every frame, so with 0.9 over one second at 60
				// fps it falls to about 0.9^60, under 0.2% of its start value.
				img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a * fadePower);
			}
			yield return new WaitForEndOfFrame ();
		}
		Destroy(parentObject);

	}

}
