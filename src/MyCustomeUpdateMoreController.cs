/*
 * Draws each pull-to-refresh state with an arrow sprite and prompt text, flipping the arrow
 * vertically depending on bar direction and state. While Loading, it swaps in a loading sprite and
 * spins it. RotateIcon starts itself again each frame while isNeedScroll is true. Entering Begin
 * or Middle clears that flag, so the spin stops and the rotation goes back to zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MyCustomeUpdateMoreController : ListUpdateMoreController {

    [SerializeField]
    Image _imgIcon;

    //Text to show state
    [SerializeField]
    Text _txtUpdate;

    //Icon image update
    [SerializeField]
    Sprite _imgIconLoading;

    //Icon image update
    [SerializeField]
    Sprite _imgIconArrow;

    bool isNeedScroll = false;

    float t = 0;

    //Update status of header 
    public override void UpdateUI(LoadMoreState loadState, bool isLoadLastest)
    {
        // The base call keeps currentState in step, so the drag handling and UpdateData see the
        // state drawn here.
        base.UpdateUI(loadState, isLoadLastest);

        if (isLoadLastest)
        {
            if (loadState == LoadMoreState.Begin)
            {
                isNeedScroll = false;
                _imgIcon.sprite = _imgIconArrow;
                _txtUpdate.text = "画面を引き上げて更新";

                _imgIcon.transform.localScale = Vector3.one;
                _imgIcon.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else if (loadState == LoadMoreState.Middle)
            {
                isNeedScroll = false;
                _imgIcon.sprite = _imgIconArrow;
                _txtUpdate.text = "指を離して更新";

                // A y scale of -1 flips the arrow vertically. The bottom bar uses the flip in its
                // Begin and Loading states instead.
                _imgIcon.transform.localScale = new Vector3(1, -1, 1);
                _imgIcon.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else if (loadState == LoadMoreState.Loading)
            {
                _imgIcon.sprite = _imgIconLoading;
                _txtUpdate.text = "Loading...";

                _imgIcon.transform.localScale = Vector3.one;

                isNeedScroll = true;
                // Each entry into Loading starts another RotateIcon chain, and t keeps growing
                // across them.
                StartCoroutine(RotateIcon());
            }
        }
        else
        {
            if (loadState == LoadMoreState.Begin)
            {
                isNeedScroll = false;
                _imgIcon.sprite = _imgIconArrow;
                _txtUpdate.text = "画面を引き下げてもっと見る";

                _imgIcon.transform.localScale = new Vector3(1, -1, 1);
                _imgIcon.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else if (loadState == LoadMoreState.Middle)
            {
                isNeedScroll = false;
                _imgIcon.sprite = _imgIconArrow;
                _txtUpdate.text = "指を離してもっと見る";

                _imgIcon.transform.localScale = Vector3.one;
                _imgIcon.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
            else if (loadState == LoadMoreState.Loading)
            {
                _imgIcon.sprite = _imgIconLoading;
                _txtUpdate.text = "Loading...";

                _imgIcon.transform.localScale = new Vector3(1, -1, 1);

                isNeedScroll = true;
                StartCoroutine(RotateIcon());
            }
        }
    }

    //Only to show loading animation
    IEnumerator RotateIcon()
    {
        yield return null;

        if (isNeedScroll)
        {
            // Turns 100 degrees per second of game time, which is about 1.67 degrees per frame at
            // 60 frames per second.
            t += Time.deltaTime * 100;
            _imgIcon.transform.rotation = Quaternion.Euler(0, 0, t);
            StartCoroutine(RotateIcon());
        }
        else
        {
            // t is reset so that the next spin starts from 0 degrees.
            t = 0;
            _imgIcon.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
