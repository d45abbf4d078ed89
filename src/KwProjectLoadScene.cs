/*
 * Drives the title and loading screen. On each frame it polls the AppInitializer and shows the
 * loading box until initialization completes, then takes one exit path. Unregistered users get the
 * tap-to-start prompt, and OnTapScreen moves them to TopScene. Otherwise the last saved location
 * is loaded, or, when a debug scene name is cached, that scene is entered. isChangingScenes stops
 * the choice from being made again, and isTapToStart blocks a second tap transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using pellaNo;
using pellaNo.AssetBundles;
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.Recognize;
using pellaNo.Rendering;
using pellaNo.UI;
using pellaNo.Utility;
using materialCollection.Materials.MaterialFrames;
using materialCollection.Utility;
using Http;

public class KwProjectLoadScene : gtLoadScene 
{
	public TitleLoadingBarController tileBarCtrl;
	public EKwAssetUpdaterState m_assetUpdaterState;
	private enum EKwLoadStage
	{
		SetDeviceID = 0,
		Network,
		CheckForUpdates,
		WaitForServerResponse,
		LoadBundles,
		Disabled = 99
	};
	
	public enum EKwAssetUpdaterState
	{
		kAssetUpdaterState_None,
		kAssetUpdaterState_CheckNeeded,
		kAssetUpdaterState_Checking,
		kAssetUpdaterState_CheckFailed,
		kAssetUpdaterState_CheckSucceeded,
		kAssetUpdaterState_Downloading,
		kAssetUpdaterState_Complete,
		kAssetUpdaterState_Count
	};

	[SerializeField]
	private GameObject hindTapStart;

	[SerializeField]
	private GameObject hindBox;

	[SerializeField]
	private GameObject handGuideParent;

	[SerializeField]
	private GameObject ringPrefab;

	[SerializeField]
	private GameObject ringParent;

	[SerializeField]
	private Text versionText;

	/// <summary>
	/// True once a transition has started from this screen; OnTapScreen ignores taps while it is
	/// set.
	/// </summary>
	private bool isTapToStart;

	[HideInInspector]
	public string[] hints;

	public override void Start()
	{
		base.Start();
		if( hintText != null )
		{
			StartCoroutine( HintRortateRoutine() );
		}
		isTapToStart = false;
		m_assetUpdaterState = EKwAssetUpdaterState.kAssetUpdaterState_CheckNeeded;
		versionText.text = "ver：" + gtApplication.GetAppVersion ();
	}

	/// <summary>
	/// Picks a random hint every 10 seconds for as long as the coroutine runs; an empty hints array
	/// leaves the text unchanged.
	/// </summary>
	private IEnumerator HintRortateRoutine()
	{
		while( true )
		{
			if( hints.Length > 0 )
			{
				hintText.text.text = hints[ Random.Range( 0, hints.Length ) ];
			}
			yield return new WaitForSeconds( 10.0f );
		}
	}

	private void updateCheckCb( bool success, int numAssets, string updateTitle, string updateMsg, object pAppJSONNode )
	{
		if( success )
		{
			m_assetUpdaterState = EKwAssetUpdaterState.kAssetUpdaterState_CheckSucceeded;
		}
		else
		{
			m_assetUpdaterState = EKwAssetUpdaterState.kAssetUpdaterState_CheckSucceeded;
		}
	}

	public override void Update ()
	{
		// Looked up by its root path on every frame rather than cached.
		AppInitializer appInitializerComponent = GameObject.Find("/AppInitializer").GetComponent<AppInitializer>();
		if (appInitializerComponent.IsComplete == false) 
		{
			hindTapStart.SetActive (false);
			if(hindBox.activeInHierarchy == false) hindBox.SetActive (true);
		}
		else if (!isChangingScenes) 
		{
			// Unregistered users stay on this scene and see the tap prompt and hand guide.
			// isChangingScenes is set here only to stop this branch from repeating; the scene
			// change itself waits for OnTapScreen.
			if(appInitializerComponent.IsNotRegister == true){	//未登録
				hindBox.SetActive (false);
				hindTapStart.SetActive (true);
				isChangingScenes = true;
				tileBarCtrl.text.text = "Loading completed";
				handGuideParent.SetActive (true);
			}
			else if( string.IsNullOrEmpty( KwGameManager.GetInstance().debugSceneNameCache ) )
			{
				// Stays in this branch on later frames until LoadLastSaveLocation returns true. Once
				// it has started the transition, a title tap starts none.
				isTapToStart = isChangingScenes = gtGameManager.instance.LoadLastSaveLocation();
			}
			else
			{
				// Debug path: sets debug_1 in the variable table, then jumps straight to the
				// cached scene name.
				isChangingScenes = true;
				gtVariableTable.SetValue( "debug_1", 1 );
				gtGameManager.StartSceneTransition( KwGameManager.GetInstance().debugSceneNameCache );
			}
		}
	}

	public void OnClickShowLiscene()
	{
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		var agreement = Sollevik.Service.GetService<Sollevik.IAgreementService>();
		agreement.ShowUsePolicy ((model) => {return;}, (error) => { return;});
	}

	public void OnTapScreen()
	{
		if( isTapToStart )
		{
			return;
		}
		isTapToStart = true;
		KwAudioManager.GetInstance().PlayAudioByName("button_positive");
		gtGameManager.StartSceneTransition( "TopScene" );
	}

	public void HandAnimeTapScreen()
	{
		// Spawns a ring effect under ringParent for the hand-guide tap and destroys it 0.5 seconds
		// later.
		GameObject ring = HudController.GetInstance().CreateObject(ringPrefab, ringParent, Vector3.zero);
		Destroy(ring, 0.5f);
	}
}
