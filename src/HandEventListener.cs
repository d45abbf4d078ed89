/*
 * Passes the hand-animation tap on to the assigned scene loader, which must be set.
 */
using UnityEngine;

public class HandEventListener : MonoBehaviour
{
	public KwProjectLoadScene loadSceneCtrl;
	
	public void HandAnimeTapScreen()
	{
		this.loadSceneCtrl.HandAnimeTapScreen();
	}
}
