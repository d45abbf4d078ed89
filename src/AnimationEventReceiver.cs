/*
 * Forwards animation events to the ranking screen's star, rank and fan animation controllers, each
 * method calling one method on a sub-controller reached through RankingController.Instance. Unity
 * calls these public no-argument methods by name from animation events, so renaming one breaks the
 * clip event that names it, and RankingController.Instance must be set whenever a clip fires an
 * event.
 */
using UnityEngine;

public class AnimationEventReceiver : MonoBehaviour
{
    // Star Animation
    public void AnimeEventChangeStarText()
    {
        RankingController.Instance.starAnimeCtrl.ChangeStarTextEvent();
    }

    public void AnimeEventStarUpChangeImageScaleLarge()
    {
        RankingController.Instance.starAnimeCtrl.StarUpChangeImageScale();
    }

    public void AnimeEventFinishStarUpDown()
    {
        RankingController.Instance.starAnimeCtrl.FinishStarAnime();
    }

    // Rank Animation
    public void AnimeEventRankChangeText()
    {
        RankingController.Instance.rankAnimeCtrl.RankChangeText();
    }

    public void AnimeEventRankUpChangeColor()
    {
        RankingController.Instance.rankAnimeCtrl.RankUpChangeColor();
    }

    public void AnimeEventRankDownChangeColor()
    {
        RankingController.Instance.rankAnimeCtrl.RankDownChangeColor();
    }

    public void AnimeEventRankUpDownFinish()
    {
        RankingController.Instance.rankAnimeCtrl.RankUpDownFinish();
    }


    //fan
    public void AnimeEventFanChangeText()
    {
        // These four fan events drive FanAnimationController's count text, border colours and
        // finish callback at the clip's keyframes.
        RankingController.Instance.fanAnimeCtrl.FanChangeText();
    }

    public void AnimeEventFanUpChangeColor()
    {
        RankingController.Instance.fanAnimeCtrl.FanUpChangeColor();
    }

    public void AnimeEventFanDownChangeColor()
    {
        RankingController.Instance.fanAnimeCtrl.FanDownChangeColor();
    }

    public void AnimeEventFanUpDownFinish()
    {
        RankingController.Instance.fanAnimeCtrl.FanUpDownFinish();
    }

}
