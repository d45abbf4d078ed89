using System;

namespace pellaNo
{
	/// <summary>
	/// What gtVariableTable.Create sets up besides the values: the JSON lists file its list
	/// manager reads, from the resources (folder and file name), and how many list categories it
	/// keeps an anchor for. With no file name no lists are loaded.
	/// </summary>
	[Serializable]
	public class VariableTableInfo
	{
		public string listDirectory = "GameContent/Lists";
		public string listFileName = string.Empty;
		public int maxListCategories = 32;
	}
}
