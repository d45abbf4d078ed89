using UnityEngine;
using pellaNo.Manager;

namespace pellaNo.Serialization
{
	/// <summary>
	/// Makes the serialization manager that the game manager uses when no prefab of one is set:
	/// a gtSerializationManager on a game object of its own, which keeps the save as a binary file.
	/// </summary>
	public static class gtBinarySerializationManager
	{
		public static gtSerializationManager CreateSerializationManager()
		{
			GameObject managerObject = new GameObject("gtSerializationManager");
			return managerObject.AddComponent<gtSerializationManager>();
		}
	}
}
