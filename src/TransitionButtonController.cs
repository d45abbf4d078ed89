/*
 * Button handlers: one starts a scene transition, and the other returns to the previous location.
 */
using UnityEngine;
using pellaNo.Manager;

public class TransitionButtonController : MonoBehaviour {

	public void ChangeLocation(string sceneName)
	{
		gtGameManager.StartSceneTransition(sceneName, null, true);
	}
    
	public void LoadPreviousLocation()
	{
		KwGameManager.GetInstance().LoadPreviousLocation();
	}
}
