using UnityEngine;

public class TapAnimationController : MonoBehaviour {

	[SerializeField] GameObject tapPrefab;
	[SerializeField] GameObject tapParent;
	[SerializeField] Camera cam;

	// Use this for initialization
	void Start () {
		// Survives scene loads only when this object is a root object.
		DontDestroyOnLoad (gameObject);
	}

	
	// Update is called once per frame
	void Update () {
		// Left click; touchscreen taps also register here through default mouse simulation.
		if (Input.GetMouseButtonDown (0)) {
			CreateTapEffect ();
		}
	}

	void CreateTapEffect()
	{
	}
}
