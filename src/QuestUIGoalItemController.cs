/*
 * Shows one goal line with a completion check and records the description's rendered height 0.1 s
 * later, which QuestUIItemController reads when stacking goals.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestUIGoalItemController : MonoBehaviour
{
    [SerializeField]
    private GameObject _checkObject;
    [SerializeField]
    private Text _txtGoalDescription;
    public float heighOfItem;
    public void SetData(KwQuestGoalData data)
    {
        _checkObject.gameObject.SetActive(data.IsClear);
        _txtGoalDescription.text = data.Description;
        StartCoroutine(QuestUIController.Instance.WaitForSomeSeconds(0.1f, () =>
        {
            heighOfItem = _txtGoalDescription.rectTransform.rect.height;
        }));
    }

    public float GetHeighGoalItem()
    {
        return heighOfItem;
    }
}
