/*
 * Asks the hint and quest UI singletons, in that order, to refresh positions.
 */
using UnityEngine;
using pellaNo.GameSystems;
using pellaNo.Objects;

public class AllInfoUIManager : MonoBehaviour
{
	public static void RefreshPosition()
	{
		HintUIManager.Instance.RefreshPosition();
		QuestUIManager.Instance.RefreshPosition();
	}

}
