/*
 * Renders one leaderboard row and forwards its three button clicks to callbacks, passing itself so
 * the owner can read indexRow. SetData fills the name, fan count, rank star and follow buttons.
 * The selected look uses LeaderboardController's sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItemController : ListItemController
{
    [SerializeField] private Image _imgLayout;
    [SerializeField] private Image _imgStarType, _imgStarText;

    [SerializeField] private Text _txtName, _txtTotalFan;
    [SerializeField] private Image _imgRankUpDown;

    [SerializeField] private Button _btnUnfollow, _btnFollow;
    [SerializeField] private Button _btnPlayer;

    /// <summary>
    /// Replaced on every SetData call.
    /// </summary>
    private System.Action<LeaderboardItemController> _onSelectFollow, _onSelectUnFollow, _onSelectPlayer;

    void Awake()
    {
        _btnFollow.onClick.AddListener(OnClickFollow);
        _btnUnfollow.onClick.AddListener(OnClickUnFollow);

        _btnPlayer.onClick.AddListener(OnSelectPlayer);

        // Both follow buttons start hidden; SetData decides which one to show, if any.
        _btnUnfollow.gameObject.SetActive(false);
        _btnFollow.gameObject.SetActive(false);
    }

    public void SetData(int idx, KwLeaderboardData leaderboardData,
                        System.Action<LeaderboardItemController> onClickFollow,
                        System.Action<LeaderboardItemController> onClickUnFollow,
                        System.Action<LeaderboardItemController> onSelectPlayer)
    {
        indexRow = idx;
        _onSelectFollow = onClickFollow;
        _onSelectUnFollow = onClickUnFollow;
        _onSelectPlayer = onSelectPlayer;

        _txtName.text = leaderboardData.PlayerData.Name;
        _txtTotalFan.text = "fans " + leaderboardData.PlayerData.TotalFan;


        //Button follow & unfollow
        _btnUnfollow.gameObject.SetActive(false);
        // Hidden again on each call, so a row showing the current player doesn't keep buttons left
        // over from earlier data.
        _btnFollow.gameObject.SetActive(false);

        RankingController.Instance.SetStarText(_imgStarType, _imgStarText, (RankingLevelType)leaderboardData.PlayerData.Rank);

        // The player's own entry shows neither button. This reads
        // LeaderboardController.Instance.playerData, so that must already be set or the access
        // throws.
        if (leaderboardData.PlayerData.UId != LeaderboardController.Instance.playerData.UId)
        {
            UpdateButtonFollow(leaderboardData.IsFollowed);
        }
    }

    private void UpdateButtonFollow(bool isFollwed)
    {
        // Exactly one button shows: Unfollow when followed, Follow otherwise.
        _btnUnfollow.gameObject.SetActive(isFollwed);
        _btnFollow.gameObject.SetActive(!isFollwed);
    }

    public void UpdateSelectedState(bool isSelected)
    {
        if (isSelected)
        {
            _imgLayout.sprite = LeaderboardController.Instance.selectedLayoutSprite;
        }
        else
        {
            _imgLayout.sprite = LeaderboardController.Instance.normalLayoutSprite;
        }
    }

    #region Events

    /// <summary>
    /// Public so LeaderboardListController can auto-select the first row by calling it directly.
    /// </summary>
    public void OnSelectPlayer()
    {

        if (_onSelectPlayer != null)
            _onSelectPlayer(this);
    }

    private void OnClickFollow()
    {
        if (_onSelectFollow != null)
            _onSelectFollow(this);
    }

    private void OnClickUnFollow()
    {
        if (_onSelectUnFollow != null)
            _onSelectUnFollow(this);
    }

    private void OnDestroy()
    {
        // Detaches the listeners added in Awake.
        _btnFollow.onClick.RemoveListener(OnClickFollow);
        _btnUnfollow.onClick.RemoveListener(OnClickUnFollow);
        _btnPlayer.onClick.RemoveListener(OnSelectPlayer);
    }

    #endregion
}
