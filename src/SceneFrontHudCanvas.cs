/*
 * Keeps this canvas's GameObject alive across scene loads.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFrontHudCanvas : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
