/*
 * Renders one quest card: name, progress bar and count, reward badges, an optional live countdown
 * and a stacked goal list. SetData fills the fixed fields and spawns one goal row per goal, and
 * after a 0.1 s delay FixPosition stacks the rows by their measured heights and sizes the card.
 * QuestUIListController reads heightOfCell through GetHeighOfItem to stack the cards, so that
 * height is valid only once FixPosition has run.
 */
using System.Collections.Generic;
using pellaNo.Manager;
using pellaNo.Objects;
using UnityEngine;
using UnityEngine.UI;

public class QuestUIItemController : MonoBehaviour
{
    [SerializeField]
    private Image _imgLayout;
    [SerializeField]
    private Text _txtQuestName;
    [SerializeField]
    private SlideBarController _questProgress;
    [SerializeField]
    private Text _txtProgess;
    [SerializeField]
    private Text _txtQuestRemainTime;
    [SerializeField]
    private Text _txtXpReward;
    [SerializeField]
    private Text _txtEnergyReward;
    [SerializeField]
    private Text _txtCoinReward;
    [SerializeField]
    private Text _txtDiamondReward;

    [SerializeField]
    private GameObject _xpRewardObject;
    [SerializeField]
    private GameObject _energyRewardObject;
    [SerializeField]
    private GameObject _coinRewardObject;
    [SerializeField]
    private GameObject _diamondRewardObject;
    [SerializeField]
    private GameObject _parent;
    [SerializeField]
    private GameObject _prefab;

    private List<QuestUIGoalItemController> lstQuestGoalItem;

    [SerializeField]
    private Image _imgGoalListLayout;

    const float distanceReward = 118f;
    float fX = -59f;
    const float plusTimeRemainDistance = 30f;

    float sizeOfGoalList;

    bool isTimeOver;

    KwQuestUIData
        _questData;

    public float heightOfCell;
    public float topInfoHeight;
    public float botInfoHeight;
    int indexList;

    public void SetData(int index, KwQuestUIData questData)
    {
        indexList = index;

        _questData = questData;
        _txtQuestName.text = questData.Name;

        _questProgress.SetValue(questData.CurrentProgess, questData.TotalProgess);
        _txtProgess.text = questData.CurrentProgess + "/" + questData.TotalProgess;

        _xpRewardObject.SetActive(questData.XpReward > 0);
        _energyRewardObject.SetActive(questData.EnergyReward > 0);
        _coinRewardObject.SetActive(questData.CoinReward > 0);
        _diamondRewardObject.SetActive(questData.DiamondReward > 0);

        // Badges are placed in the order diamond, coin, energy, xp, each at fX before fX moves 118
        // left; with only coin and xp, coin lands at -59 and xp at -177, and hidden rewards take
        // no slot.
        if (questData.DiamondReward > 0)
        {
            _diamondRewardObject.transform.localPosition = new Vector3(fX, 0, 0);
            fX -= distanceReward;
        }
        if (questData.CoinReward > 0)
        {
            _coinRewardObject.transform.localPosition = new Vector3(fX, 0, 0);
            fX -= distanceReward;
        }
        if (questData.EnergyReward > 0)
        {
            _energyRewardObject.transform.localPosition = new Vector3(fX, 0, 0);
            fX -= distanceReward;
        }
        if (questData.XpReward > 0)
        {
            _xpRewardObject.transform.localPosition = new Vector3(fX, 0, 0);
            fX -= distanceReward;
        }

        // Amount texts are written even for hidden badges.
        _txtXpReward.text = "+" + questData.XpReward;
        _txtEnergyReward.text = "+" + questData.EnergyReward;
        _txtCoinReward.text = "+" + questData.CoinReward;
        _txtDiamondReward.text = "+" + questData.DiamondReward;

        // failTime 0 means no countdown; the empty text is what FixPosition later checks to skip
        // the time-row offset.
        if (questData.activeQuest.linkedQuest.failTime == 0)
        {
            _txtQuestRemainTime.text = string.Empty;
        }
        else
        {
            isTimeOver = false;
            _txtQuestRemainTime.text = GetTimeLeftString(questData.activeQuest);
            StartCoroutine(UpdateTimeDisplay());
        }
        InitGoal(questData.lstGoal);
    }

    /// <summary>
    /// Passes this card's list index to QuestUIManager.OpenBox.
    /// </summary>
    public void OnClickQuestItem()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        gtSingleton<QuestUIManager>.Instance.OpenBox(indexList);
    }

    /// <summary>
    /// Refreshes the countdown once per frame by restarting itself after yielding one frame, and
    /// stops once GetTimeLeftString has set isTimeOver.
    /// </summary>
    System.Collections.IEnumerator UpdateTimeDisplay()
    {
        if (!isTimeOver)
        {
            _txtQuestRemainTime.text = GetTimeLeftString(_questData.activeQuest);
            yield return null;
            StartCoroutine(UpdateTimeDisplay());
        }
    }

    /// <summary>
    /// Rows are all spawned at the origin; their real positions wait for FixPosition, because goal
    /// heights are recorded only 0.1 s after SetData.
    /// </summary>
    void InitGoal(List<KwQuestGoalData> lstGoal)
    {
        if (lstQuestGoalItem == null)
        {
            lstQuestGoalItem = new List<QuestUIGoalItemController>();
        }
        sizeOfGoalList = 0f;
        float x = 0;
        float y = 0f;
        float z = 0f;

        for (int i = 0; i < lstGoal.Count; i++)
        {
            var goal = lstGoal[i];
            GameObject obj = CreateObject(_prefab, _parent, Vector3.zero);
            obj.transform.localPosition = new Vector3(x, y, z);
            QuestUIGoalItemController goalCtrl = obj.GetComponent<QuestUIGoalItemController>();
            goalCtrl.SetData(goal);
            lstQuestGoalItem.Add(goalCtrl);
        }
        StartCoroutine(QuestUIController.Instance.WaitForSomeSeconds(0.1f, FixPosition));
    }
    /// <summary>
    /// Builds the HH:MM:SS label and sets isTimeOver when nothing remains, which ends
    /// UpdateTimeDisplay; uint.MaxValue from the manager is shown as zero. For 3725 s: m=62, s=5,
    /// then h=1, m=2, giving 01:02:05.
    /// </summary>
    string GetTimeLeftString(ActiveQuest quest)
    {
        var remain = gtSingleton<QuestDataManager>.Instance.GetQuestTimeRemaining(quest);
        if (remain == uint.MaxValue)
        {
            remain = 0;
        }

        uint h = 0;
        uint m = remain / 60;
        uint s = remain % 60;;

        if (m >= 60)
        {
            h = m / 60;
            m %= 60;
        }

        if (h <= 0 && m <= 0 && s <= 0)
        {
            h = 0;
            m = 0;
            s = 0;
            isTimeOver = true;
        }
        else
        {
            isTimeOver = false;
        }
        return string.Format("残り時間：{0:D2}:{1:D2}:{2:D2}", h, m, s);
    }

    /// <summary>
    /// Stacks the goal rows downward with 20 units after each, so heights 40 and 60 put rows at 0
    /// and -60 and give sizeOfGoalList 140. The card height adds the top and bottom info heights,
    /// plus 30 when a countdown is shown, in which case the goal panel, goal parent and progress
    /// bar also move down 30.
    /// </summary>
    void FixPosition()
    {
        heightOfCell = 0;
        sizeOfGoalList = 0;

        float x = 0;
        float y = 0f;
        float z = 0f;

        for (int i = 0; i < lstQuestGoalItem.Count; i++)
        {
            var goalItem = lstQuestGoalItem[i];
            var child = goalItem.gameObject;
            child.transform.localPosition = new Vector3(x, y, z);
            var heightGoalItem = goalItem.GetHeighGoalItem();
            y -= heightGoalItem + 20;


            sizeOfGoalList += heightGoalItem + 20;
        }

        if (_txtQuestRemainTime.text.Length == 0)
        {
            heightOfCell = sizeOfGoalList + topInfoHeight + botInfoHeight;
        }
        else
        {
            heightOfCell = sizeOfGoalList + topInfoHeight + botInfoHeight + plusTimeRemainDistance;
            _imgGoalListLayout.transform.localPosition = new Vector3(_imgGoalListLayout.transform.localPosition.x,
                _imgGoalListLayout.transform.localPosition.y - plusTimeRemainDistance,
                _imgGoalListLayout.transform.localPosition.z);
            _parent.transform.localPosition = new Vector3(_parent.transform.localPosition.x,
                _parent.transform.localPosition.y - plusTimeRemainDistance,
                _parent.transform.localPosition.z);
            _questProgress.transform.localPosition = new Vector3(_questProgress.transform.localPosition.x,
                _questProgress.transform.localPosition.y - plusTimeRemainDistance,
                _questProgress.transform.localPosition.z);
        }

        // The goal panel is 460 wide and 15 taller than its rows; the card is 500 wide.
        _imgGoalListLayout.rectTransform.sizeDelta = new Vector2(460,
            sizeOfGoalList + 15);
        _imgLayout.rectTransform.sizeDelta = new Vector2(500, heightOfCell);
    }

    public float GetHeighOfItem()
    {
        return heightOfCell;
    }

    /// <summary>
    /// Instantiates under parent and forces scale 1, since SetParent keeps world scale by default.
    /// Setting offsetMin and offsetMax both to (pos.x, 0) makes the rect span its anchors, shifted
    /// by pos.x.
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
