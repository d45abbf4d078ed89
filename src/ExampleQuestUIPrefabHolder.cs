/*
 * Creates the QuestUIManager singleton on awake and hands it the prefab assigned in the inspector,
 * if any. Destroys that singleton when this component is destroyed.
 */
using UnityEngine;
using pellaNo.Objects;

public class ExampleQuestUIPrefabHolder : gtComponent
{
  public GameObject objectForQuestUI;

  public override void DestroyComponent()
  {
    gtSingleton<QuestUIManager>.Destroy();
    base.DestroyComponent();
  }

  protected override void OnAwake()
  {
    gtSingleton<QuestUIManager>.Create();

    if (objectForQuestUI != null)
    {
      gtSingleton<QuestUIManager>.Instance.SetQuestUiObject(objectForQuestUI);
    }

    base.OnAwake();
  }
}
