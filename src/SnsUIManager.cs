/*
 * Singleton that shows the SNS selection panel. SetQuestUiObject and Initialize must run before
 * Show, which instantiates the stored prefab once under the persistent "snsUI" canvas, reuses it
 * afterwards and starts its show animation. Cleanup destroys that canvas.
 */
using UnityEngine;
using pellaNo.Objects;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class SnsUIManager : gtSingleton<SnsUIManager>
{
	GameObject m_snsUIObject;
	SnsUIController snsUIController;

	
	GameObject baseObject;

	pellaNo.UI.gtCanvas m_snsUICanvas;
	bool m_initialized;
	bool m_uiObjSet;
	
	public Texture2D ScreenShot { get; set; }

	public void SetQuestUiObject(GameObject objectForUi)
	{
		// Only the first non-null object is kept; later calls are ignored.
		if (objectForUi == null || m_uiObjSet) return;

		m_snsUIObject = objectForUi;
		m_uiObjSet = true;
	}

	public void Initialize()
	{
		if ( m_initialized ) 
		{
			return ;
		}
		
		m_snsUICanvas = GameObject.Find( "snsUI" ).GetComponent<pellaNo.UI.gtCanvas>(); 
		m_snsUICanvas.keepOnSceneChange = true;
		m_snsUICanvas.canvas.sortingOrder = -1;
		m_snsUICanvas.Start() ;
		
		m_initialized = true;

	}

	public void Show(
		Texture2D screenShot = null)
	{
		if (screenShot != null) {
			ScreenShot = screenShot;
		}
		// The panel is instantiated only once and reused afterwards.
		if (baseObject == null) {
			baseObject = GameObject.Instantiate (m_snsUIObject) as GameObject;
			baseObject.transform.SetParent (m_snsUICanvas.transform, false);
		}
		snsUIController = baseObject.GetComponent<SnsUIController> ();
		snsUIController.StartShowAnimation (
			() => {
			},
			() => {
			}
		);
	}

	protected override void Cleanup()
	{
		GameObject.Destroy( m_snsUICanvas.gameObject ) ;
		base.Cleanup();
	}

}
