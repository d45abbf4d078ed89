/*
 * Builds a hint bubble from a template text and animates it open and closed through a state cycle.
 * StartUp clones the template text under the background, lays it out and records the content
 * height. It then raises a synthetic touch-down after 0.1 seconds. OpenBox runs only while the
 * state is still the enum's default value: it grows the background to fit the text, then fades the
 * text in and sets Open. CloseBox runs only from Open: it fades the text to 0.4 alpha, hides it
 * and shrinks the background back to its default size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pellaNo.UI;
using pellaNo.Manager;
using pellaNo;

[System.Serializable]
public class ExampleHintUIObject : gtUIObject
{
    public gtUIObject uiObjectRoot;
    public gtUIObject background;
    public gtImage hintArrow;
    public gtUIText hintText;

    /// <summary>
    /// Indexed in parallel with m_hintTexts; StartUp appends one false for each text it adds.
    /// </summary>
    private List<gtUIText> m_hintTexts = new List<gtUIText>();
    private List<bool> m_hintCompleted = new List<bool>();

    /// <summary>
    /// Content height computed in StartUp; it becomes the background height when the box opens.
    /// </summary>
    private float m_height;
    private HintUIState m_currentState;
    private readonly float uiPadding = 24f;
    /// <summary>
    /// Closed background size; its y value is the height GetUiHeight reports while the box is not
    /// open or opening.
    /// </summary>
    private Vector2 defaultDimensions = new Vector2(150.0f, 90.0f);
    /// <summary>
    /// Makes sure only the first fade callback of a close starts the background shrink; CloseBox
    /// resets it to false.
    /// </summary>
    private bool newCloseBg = false;

    public float Height { get { return m_height; } }

    public HintUIState CurrentState { get { return m_currentState; } }

    public void StartUp(pellaNo.Manager.HintData hintData)
    {
        background.Start();
        hintArrow.Start();

        // Cloning leaves the template unchanged; passing false to SetParent keeps the clone's
        // local position, rotation and scale relative to the background.
        GameObject hintObject = Instantiate(hintText.gameObject);
        hintObject.transform.SetParent(background.transform, false);

        gtUIText hint = hintObject.GetComponent<gtUIText>();
        hint.Start();

        hint.text.text = hintData.hintText;

        m_hintTexts.Add(hint);
        m_hintCompleted.Add(false);

        // Each text is placed at the running offset, which then drops by the text's full preferred
        // height plus 15. Example: one text 40 high sits at y -36.2, and currentSum becomes -36.2
        // - 20 - 35 = -91.2.
        float currentSum = -36.2f;

        for (int i = 0; i < m_hintTexts.Count; ++i)
        {
            m_hintTexts[i].transform.localPosition = new Vector2(43.1f, currentSum);

            currentSum -= m_hintTexts[i].text.preferredHeight * 0.5f;
            currentSum -= ((m_hintTexts[i].text.preferredHeight * 0.5f) + 15f);

            // The texts stay hidden until OpenBoxFinished shows them.
            m_hintTexts[i].gameObject.SetActive(false);
        }

        // Turns the negative offset into a positive height and adds the padding. From the example
        // above, 91.2 + 24 gives 115.2.
        m_height = -currentSum + uiPadding;

        // Called by name after 0.1 seconds, so the touch-down event fires from a later frame
        // rather than inside StartUp.
        Invoke("OnTouchDown", 0.1f);
    }

    public void Destroy()
    {
        // Only the cloned text objects are destroyed here; this object and its background remain.
        m_currentState = HintUIState.End;

        for (int i = 0; i < m_hintTexts.Count; ++i)
        {
            Object.Destroy(m_hintTexts[i].gameObject);
        }
    }

    public void OnTouchDown()
    {
        // The Down event carries a zero position and this GameObject as its source, and is raised
        // through this object.
        gtTouchEvent touchEvent = new gtTouchEvent(ETouchEvent_Type.Down, Vector3.zero, this.gameObject);
        this.Raise(touchEvent);
    }

    IEnumerator OpenBoxAnimation()
    {
        // Waits until the end of the frame, so the text widths read below reflect this frame's
        // updates.
        yield return new WaitForEndOfFrame();

        float maxWidth = 0.0f;

        for (int i = 0; i < m_hintTexts.Count; ++i)
        {
            if (maxWidth < m_hintTexts[i].rectTransform.sizeDelta.x)
                maxWidth = m_hintTexts[i].rectTransform.sizeDelta.x;
        }

        // Width is the widest text plus 118 and height is m_height. A 200-wide text with height
        // 115.2 gives 318 by 115.2. OpenBoxFinished runs when the tween ends.
        gtTweener.AddTween(background, 400, gtTweener.EProgressStyle.EaseInOut, true)
            .TweenDimensions(new Vector2(maxWidth + 118, m_height), true)
            .WithCallback(OpenBoxFinished);
    }

    public void OpenBox(bool refresh = true)
    {
        // Any state other than the default, including Opening, Open, Closing and Closed, makes
        // this a no-op.
        if (m_currentState != default(HintUIState))
            return;

        // The arrow is mirrored vertically while open; CloseBox restores the scale to 1.
        hintArrow.transform.localScale = new Vector3(1.0f, -1f, 1.0f);
        m_currentState = HintUIState.Opening;

        // StartCoroutine needs an active GameObject, so the parent is switched on first when this
        // object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
            gameObject.transform.parent.gameObject.SetActive(true);

        StartCoroutine(OpenBoxAnimation());

        // The state is already Opening here, so the refresh sees the full m_height from
        // GetUiHeight.
        if (refresh)
            AllInfoUIManager.RefreshPosition();
    }

    public void OpenBoxFinished(gtTweenEvent pEvent)
    {
        // Each text fades to full alpha with the same duration. The callback sits on the first
        // text only, so the state becomes Open exactly once.
        for (int i = 0; i < m_hintTexts.Count; ++i)
        {
            m_hintTexts[i].gameObject.SetActive(true);

            if (i == 0) // For callback
            {
                gtTweener.AddTween(m_hintTexts[i], 350, gtTweener.EProgressStyle.EaseInOut, true)
                    .TweenAlpha(1f)
                    .WithCallback(OpenBoxFadeFinished);
            }
            else
            {
                gtTweener.AddTween(m_hintTexts[i], 350, gtTweener.EProgressStyle.EaseInOut, true)
                    .TweenAlpha(1f);
            }
        }
    }

    public void OpenBoxFadeFinished(gtTweenEvent pEvent)
    {
        m_currentState = HintUIState.Open;
    }

    public void CloseBox(bool refresh = true)
    {
        // Calls made while the box is opening or closing are ignored.
        if (m_currentState != HintUIState.Open)
            return;

        hintArrow.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_currentState = HintUIState.Closing;

        for(int i = 0; i < m_hintTexts.Count; ++i)
        {
            // Each text's GameObject is passed as user data, so its own callback can hide it once
            // the fade ends.
            gtTweener.AddTween(m_hintTexts[i], 350, gtTweener.EProgressStyle.EaseInOut, true)
                .TweenAlpha(0.4f)
                .WithCallback(CloseBoxFadeFinished, m_hintTexts[i].gameObject);
        }

        if (refresh)
            AllInfoUIManager.RefreshPosition();

        // Reset before any fade callback can arrive, so the first one will start the shrink.
        newCloseBg = false;
    }

    // Looks a bit better when bubble text closes and dissapears before box shrinks
    public void CloseBoxFadeFinished(gtTweenEvent pEvent)
    {
        // This is the text GameObject attached in CloseBox.
        GameObject hintTextObject = (GameObject)pEvent.UserData;
        hintTextObject.SetActive(false);
        // Later callbacks in the same close only hide their own text; the background tween has
        // already started.
        if (!newCloseBg)
        {
            newCloseBg = true;
            gtTweener.AddTween(background, 450, gtTweener.EProgressStyle.EaseInOut, true)
                .TweenDimensions(defaultDimensions, true)
                .WithCallback(CloseBoxFinished);
        }        
    }

    public void CloseBoxFinished(gtTweenEvent pEvent)
    {
        m_currentState = HintUIState.Closed;
    }

    public float GetUiHeight()
    {
        // Opening counts as open so a layout refresh made in OpenBox reserves the full height at
        // once. Closing and Closed report the default height.
        if (m_currentState == HintUIState.Open || m_currentState == HintUIState.Opening)
        {
            return m_height;
        }
        else
        {
            return defaultDimensions.y;
        }
    }
}
