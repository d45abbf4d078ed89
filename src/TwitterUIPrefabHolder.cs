/*
 * Ties the TwitterUIManager singleton's lifetime to this component: it is created on awake, given
 * the inspector object if one is set, and destroyed along with the component.
 */
using UnityEngine;
using pellaNo.Objects;

public class TwitterUIPrefabHolder : gtComponent
{
	public GameObject objectForSnsUI;

	public override void DestroyComponent()
	{
		gtSingleton<TwitterUIManager>.Destroy();
		base.DestroyComponent();
	}

	protected override void OnAwake()
	{
		gtSingleton<TwitterUIManager>.Create();
		if (objectForSnsUI != null)
		{
			gtSingleton<TwitterUIManager>.Instance.SetQuestUiObject(objectForSnsUI);
		}
		base.OnAwake();
	}
}
