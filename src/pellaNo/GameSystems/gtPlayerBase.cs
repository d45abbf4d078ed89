/*
 * Serializable player data holding a level that starts at 1.
 */
namespace pellaNo.GameSystems
{
	[System.Serializable]
	public class gtPlayerBase
	{
		public int Level = 1;
	}
}
