/*
 * Fills a rank-up reward popup from a KwRankingData and handles its receive button. SetData sets
 * the star images from RankId and picks the reward icon by the RewardType string. OnClickRecieve
 * plays a sound and, when a callback was given, spawns the reward and then runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using pellaNo.Objects;
using pellaNo.Manager;

public class RankUpItemPopupController : MonoBehaviour
{
    [SerializeField]
    private Image _imgStar, _imgStarText;
    [SerializeField]
    private Image _imgRewardIcon;
    [SerializeField]
    private Text _txtRewardValue;

    private KwRankingData _rankUpData;
    private System.Action _onClickButton;

    public void SetData(KwRankingData rankUpData, System.Action onClickButton = null)
    {
        _onClickButton = onClickButton;
        _rankUpData = rankUpData;

        RankingLevelType level = (RankingLevelType)rankUpData.RankId;

        RankingController.Instance.SetStarText(_imgStar, _imgStarText, level);
        
        //RewardType

        if (rankUpData.RewardType == "diamond")
        {
            // RewardType comparisons are case-sensitive. Any other value keeps the icon from the
            // previous SetData.
            _imgRewardIcon.sprite = RankingSpriteManager.Instance.GetSpriteByName("item_icon_diamond");
        }
        else if (rankUpData.RewardType == "xp")
        {
            _imgRewardIcon.sprite = RankingSpriteManager.Instance.GetSpriteByName("item_icon_money");
        }
        else if (rankUpData.RewardType == "energy")
        {
            _imgRewardIcon.sprite = RankingSpriteManager.Instance.GetSpriteByName("item_icon_stamina");
        }
        else if (rankUpData.RewardType == "cash")
        {
            _imgRewardIcon.sprite = RankingSpriteManager.Instance.GetSpriteByName("item_icon_user");
        }

        // Example: RewardAmount 50 shows "+50".
        _txtRewardValue.text = "+" + rankUpData.RewardAmount;
    }

    public void OnClickRecieve()
    {
        KwAudioManager.GetInstance().PlayAudioByName("button_positive");
        // With no callback, the click only plays the sound and no reward is generated.
        if (_onClickButton != null)
        {
            // The reward spawns at the mouse position, converted to world space by the main
            // camera, keyed by a hash of RewardType.
            gtStaticComponent<gtRewardManager>.Instance.GenerateReward(Camera.main.ScreenToWorldPoint(Input.mousePosition), gtHelpers.Hash(_rankUpData.RewardType), _rankUpData.RewardAmount);
            _onClickButton();
        }
    }
}
