using UnityEngine;
using pellaNo.UI;

/// <summary>
/// Base of the avatar debug tool's button lists: the button prefab the lists copy, the parent the
/// copies go under, and clearing them.
/// </summary>
public class DeubgTool_AvatarContentBase : MonoBehaviour
{
	public gtButton buttonPrefab;

	public Transform contentParent;

	/// <summary>
	/// Destroys every button made under contentParent.
	/// </summary>
	public void ClearContents()
	{
		for (int i = contentParent.childCount - 1; i >= 0; i--)
		{
			Destroy(contentParent.GetChild(i).gameObject);
		}
	}
}
