/*
 * Shows a dimming spotlight overlay around a target point, found either from a position or from a
 * slash-separated object path, and keeps it following that object each frame. Initialize disables
 * scene camera movement and fades the overlay in with iTween. A click on the spot's BoxCollider
 * calls StartClosing, which re-enables the camera, fades out and finally deactivates the object
 * through CompleteClose.
 */
using System;
using UnityEngine;
using pellaNo.Objects;
using UnityEngine.UI;

public class SpotLightController : MonoBehaviour
{
	private const float maxScale = 0.8f;
	
	public Text label;
	public Camera hudCamera;
    public Transform markerParent;
    public RawImage spot;
	
	private Image buttonImg;
	
	private UnityEngine.Vector2 targetPosition;
	private float targetScale = 100.0f;

	private float MaxAlpha = 0.65f;
	
	private UnityEngine.GameObject go;

    Image[] images;
	
	bool closing = false;
	
	bool initialized = false;
	
	/// <summary>
	/// Images are cached before the object is deactivated, so the overlay stays hidden until
	/// Initialize activates it.
	/// </summary>
	void Awake()
	{
        images = GetComponentsInChildren<Image>();
		this.gameObject.SetActive(false);
	}
	
	public void InitializeWithName(string goName, float scale, string text = "", int isSquare = 0)
	{
		// The first segment is searched scene-wide and each later one as a direct child, e.g.
		// "Root/Panel/Button"; any missing segment leaves go null and nothing is shown.
		string[] path = goName.Split(new char[]{'/'});
        go = GameObject.Find(path[0]);
		
		if(go != null)
		{
			for(int i = 1 ; i < path.Length ; i++)
			{
				Transform child = go.transform.FindChild(path[i]);
				go = child != null ? child.gameObject : null;
				if(go == null)
				{
					break;
				}
			}

			if(go != null)
			{
				Vector3 pos = go.transform.position;
			
				if(go.layer != markerParent.gameObject.layer)
					Camera.main.GetComponent<SceneCamera>().PanCameraTo(go.transform.position, 0.3f);
			
				Initialize(new UnityEngine.Vector2(pos.x, pos.y), scale, text, isSquare);
			}
		}
	}
	
	void Start()
	{
		// Fallback when no caller initialized the overlay before its first frame: position (300,
		// 300), scale 30, no text.
		if(!initialized)
			Initialize(new UnityEngine.Vector2(300, 300), 30, string.Empty);
	}
	
	public void Initialize(UnityEngine.Vector2 position, float scale, string text = "", int isSquare = 0)
	{
		initialized = true;
		this.gameObject.SetActive(true);
		this.label.text = text;
	
		targetPosition = position;
		targetScale = scale;
		
		markerParent.position = targetPosition;
		markerParent.localScale = Vector3.one * targetScale;
        // The inverse scale keeps the label at unit size; with scale 30 the label gets 1/30.
        label.transform.localScale = Vector3.one / targetScale;
        spot.enabled = isSquare == 0;
		
		KwGameManager.GetInstance().DisableMoveSceneCamera();
		
		UpdateAlpha(0.0f);
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "UpdateAlpha", "time", 0.3f));
	}
	
	void Update()
	{
		if(closing)
			return;
		
		if(go != null)
		{
			markerParent.position = go.transform.position;
		
			// A target on another layer is offset by the main camera's x position.
			if(go.layer != markerParent.gameObject.layer)
				markerParent.position -= new Vector3(Camera.main.transform.position.x, 0, 0);
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			bool hitSpot = false;
			Ray ray = hudCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

		    hitSpot = spot.GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity);
			
			if(hitSpot)
			{
				StartClosing();
			}
		}
	}
	
	public void StartClosing()
	{
		// This guard stops a second close from re-enabling the camera or starting another fade.
		if(closing || !gameObject.activeSelf)
			return;
		
		closing = true;

		KwGameManager.GetInstance().EnableMoveSceneCamera();
		
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "onupdate", "UpdateAlpha", "oncomplete", "CompleteClose", "time", 0.3f));
	}

	private void UpdateAlpha(float Value)
	{		
		// Value runs from 0 to 1, so the images reach at most 0.65 alpha, e.g. 0.325 at 0.5, while
		// the label reaches full opacity.
		float AlphaValue = MaxAlpha * Value;
		
		Color color = new Color(0, 0, 0, AlphaValue);
		foreach(Image img in images)
		{
			img.color = color;
		}

        spot.color = color;
		
		label.color = new Color(1, 1, 1, Value);
	}

	private void CompleteClose()
	{
		gameObject.SetActive(false);
		// Clearing closing lets Update run again after a later Initialize.
		closing = false;
	}
}
