/*
 * Shows a rank number and plays rank-up or rank-down Animator states around it. InitRank resets
 * the borders and text and writes the rank at once. ChangeRankAnime resets, stores the rank and
 * finish callback, and starts the matching state. The public text, color and finish methods are
 * not called inside this class; RankUpDownFinish is where the stored callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankAnimationController : MonoBehaviour
{
    [SerializeField]
    private Image _borderImage2, _borderImage3, _borderImage4, _borderImage5;
    [SerializeField]
    private Image _borderImage;
    [SerializeField]
    private Text _txtRank;

    private int _iRank;
    private System.Action onFinishStarUpDownAnime;

    [SerializeField]
    private Animator _animator;

    /// <summary>
    /// Returns the five borders to zero position, no rotation and unit scale. It shows the main and
    /// fourth borders, hides the second and third, and resets the text color.
    /// </summary>
    private void ResetData()
    {
        ResetPosition(_borderImage.gameObject);
        ResetPosition(_borderImage2.gameObject);
        ResetPosition(_borderImage3.gameObject);
        ResetPosition(_borderImage4.gameObject);
        ResetPosition(_borderImage5.gameObject);

        ResetImage(_borderImage4, true);
        ResetImage(_borderImage3, false);
        ResetImage(_borderImage2, false);
        ResetImage(_borderImage, true);

        _txtRank.color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 1);
    }

    private void ResetImage(Image img, bool isActive)
    {
        // The image ends active only when isActive is true; its color is reset to white either
        // way.
        img.gameObject.SetActive(false);
        img.color = Color.white;
        img.gameObject.SetActive(isActive);
    }

    private void ResetPosition(GameObject obj)
    {
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        obj.transform.localScale = Vector3.one;
    }

    public void InitRank(int rank)
    {
        ResetData();
        _iRank = rank;
        // Writes the rank immediately, with no animation.
        RankChangeText();
    }

    public void ChangeRankAnime(int rank, bool isUpRank, System.Action onFinish = null)
    {
        ResetData();
        // The text isn't updated here; the new rank appears only when RankChangeText is called.
        _iRank = rank;
        onFinishStarUpDownAnime = onFinish;
        if (isUpRank)
            RankUpAnime();
        else
            RankDownAnime();
    }

    private void RankUpAnime()
    {
        _animator.Play("RankUpAnime", 0, -1);
    }

    private void RankDownAnime()
    {
        _animator.Play("RankDownAnime", 0, -1);
    }

    public void RankChangeText()
    {
        // Example: rank 12 gives "# 12".
        _txtRank.text = "# " + _iRank;
    }

    public void RankUpChangeColor()
    {
        _borderImage2.color = Color.green;
        _borderImage3.color = Color.green;
        _borderImage4.color = Color.green;
        _borderImage5.color = Color.green;
    }

    public void RankDownChangeColor()
    {
        _borderImage2.color = new Color(255 / 255f, 000 / 255f, 248 / 255f, 1);
        _borderImage3.color = new Color(255 / 255f, 000 / 255f, 248 / 255f, 1);
        _borderImage4.color = new Color(255 / 255f, 000 / 255f, 248 / 255f, 1);
        _borderImage5.color = new Color(255 / 255f, 000 / 255f, 248 / 255f, 1);
    }

    //Call Back
    public void RankUpDownFinish()
    {
        // The callback runs first; afterwards the borders and text color are reset.
        if (onFinishStarUpDownAnime != null)
        {
            onFinishStarUpDownAnime();
        }

        ResetData();
    }
}
