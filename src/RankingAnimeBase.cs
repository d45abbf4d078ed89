using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own, since both Unity callbacks are empty.
/// </summary>
public class RankingAnimeBase : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
    }

	// Update is called once per frame
	void Update()
	{

	}


}
