/*
 * Lays out the quest cards. InitData destroys the previous cards and spawns one
 * QuestUIItemController per quest with its list index, and after 0.1 s FixPosition stacks them by
 * each card's reported height and sizes the list background.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestUIListController : MonoBehaviour
{
    //quest item prefab
    [SerializeField]
    private GameObject _parent;
    [SerializeField]
    private GameObject _prefab;

    [SerializeField]
    private Image _imgListLenLayout;

    private List<QuestUIItemController> lstQuestItem;

    public float heightOfList;

    public void InitData(List<KwQuestUIData> lstData)
    {
        ResetData();
        float x = 0;
        float y = 0f;
        float z = 0f;

        for (int i = 0; i < lstData.Count; i++)
        {
            var questData = lstData[i];
            GameObject obj = CreateObject(_prefab, _parent, Vector3.zero);
            obj.transform.localPosition = new Vector3(x, y, z);
            QuestUIItemController questCtrl = obj.GetComponent<QuestUIItemController>();
            questCtrl.SetData(i, questData);
            lstQuestItem.Add(questCtrl);
        }
        StartCoroutine(QuestUIController.Instance.WaitForSomeSeconds(0.1f, FixPosition));
    }

    /// <summary>
    /// Cards go downward with 10 units after each, so heights 200 and 150 put them at 0 and -210
    /// and make heightOfList 370, which becomes the 562-wide background's height.
    /// </summary>
    void FixPosition()
    {
        heightOfList = 0;

        float x = 0;
        float y = 0f;
        float z = 0f;

        for (int i = 0; i < lstQuestItem.Count; i++)
        {
            var questItem = lstQuestItem[i];
            var child = questItem.gameObject;
            child.transform.localPosition = new Vector3(x, y, z);
            var height = questItem.GetHeighOfItem();
            y -= height + 10;
            heightOfList += height + 10;
        }

        _imgListLenLayout.rectTransform.sizeDelta = new Vector2(562, heightOfList);
    }

    /// <summary>
    /// Also creates the list on first use, so InitData can call it before anything is built;
    /// Destroy removes the objects at frame end, after the references are cleared.
    /// </summary>
    public void ResetData()
    {
        if (lstQuestItem == null)
        {
            lstQuestItem = new List<QuestUIItemController>();
        }
        for (int i = 0; i < lstQuestItem.Count; i++)
        {
            GameObject obj = lstQuestItem[i].gameObject;
            Destroy(obj);
        }
        lstQuestItem.Clear();
    }

    /// <summary>
    /// Same helper as in QuestUIItemController: it parents the object, sets scale 1 and makes the
    /// rect fill its anchors offset by pos.x.
    /// </summary>
    GameObject CreateObject(GameObject prefab, GameObject parent, Vector3 pos)
    {
        var obj = (GameObject)Object.Instantiate(prefab);
        obj.transform.SetParent(parent.transform);
        obj.transform.localScale = Vector3.one;
        var rTransform = obj.GetComponent<RectTransform>();
        rTransform.offsetMin = new Vector2(pos.x, 0);
        rTransform.offsetMax = new Vector2(pos.x, 0);
        return obj;
    }
}
