using UnityEngine;

/// <summary>
/// List controller subclass with no behaviour of its own.
/// </summary>
public class InteriorListController : ListController
{
	public InteriorListController ()
	{
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{		
	}

}
