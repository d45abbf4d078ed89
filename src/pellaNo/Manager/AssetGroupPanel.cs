using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// Debug panel listing the loaded asset groups. Debug builds create one during loading and keep
	/// it here.
	/// </summary>
	public class AssetGroupPanel : MonoBehaviour
	{
		public static AssetGroupPanel Panel;
	}
}
