/*
 * Ties the HintUIManager singleton's lifetime to this component. Awake creates it and passes along
 * the optional quest UI object, and DestroyComponent destroys it.
 */
using UnityEngine;

using pellaNo.UI;
using pellaNo.Objects;
using pellaNo.Manager;

public class ExampleHintUIPrefabHolder : gtComponent
{
    public GameObject objectForQuestUI;

    public override void DestroyComponent()
    {
        gtSingleton<HintUIManager>.Destroy();

        base.DestroyComponent();
    }

    protected override void OnAwake()
    {
        gtSingleton<HintUIManager>.Create();

        if (objectForQuestUI != null)
        {
            gtSingleton<HintUIManager>.Instance.SetQuestUiObject(objectForQuestUI);
        }

        base.OnAwake();
    }
}
