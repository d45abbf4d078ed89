using UnityEngine;

/// <summary>
/// Holds the generated list items for one category.
/// </summary>
public class PhotoBoothContentListConController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void InitalizeContent(string category)
	{
		 // GetComponentsInChildren includes this object's own transform, which must be skipped so
		 // the container survives. Deeper descendants are also returned and destroyed.
		 foreach (Transform t in GetComponentsInChildren<Transform>())
		{
			if(transform == t) {
				continue;
			}
			
			Destroy(t.gameObject);
		}
	}
}
