/*
 * Ties the SnsUIManager singleton's lifetime to this component: it is created on awake, given the
 * inspector object if one is set, and destroyed along with the component.
 */
using UnityEngine;
using pellaNo.Objects;

public class SnsUIPrefabHolder : gtComponent
{
	public GameObject objectForSnsUI;

	public override void DestroyComponent()
	{
		gtSingleton<SnsUIManager>.Destroy();
		base.DestroyComponent();
	}

	protected override void OnAwake()
	{
		gtSingleton<SnsUIManager>.Create();
		if (objectForSnsUI != null)
		{
			gtSingleton<SnsUIManager>.Instance.SetQuestUiObject(objectForSnsUI);
		}
		base.OnAwake();
	}
}
