using System;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// An amount of a currency ("cash", "energy", …) that something costs, such as entering a
	/// location.
	/// </summary>
	[Serializable]
	public class Cost
	{
		public string costType;
		public int amount;
	}
}
