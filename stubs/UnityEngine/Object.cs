// Stands in for the Unity engine (UnityEngine.Object): a plain stand-in that lets the game's code run.
namespace UnityEngine
{
	public class Object
	{
	}
}
