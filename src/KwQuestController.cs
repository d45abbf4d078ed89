using UnityEngine;

using pellaNo;
using pellaNo.AssetBundles;
using pellaNo.Manager;
using pellaNo.GameSystems;


/// <summary>
/// Has no behaviour yet; it only exists as a component.
/// </summary>
public class KwQuestController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
