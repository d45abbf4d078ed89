/*
 * A tappable chat option with a label, a cost-icon container and a background colour taken from
 * AppUtility.chatOptionColours by ChatOptionType. Clicks are throttled. A click event is raised,
 * with a selection sound, only if at least three seconds have passed since the last accepted
 * click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using pellaNo;
using pellaNo.UI;
using pellaNo.Objects.Interfaces;
using pellaNo.Objects;
using pellaNo.Manager;

public class KwChatOptionUIObject : gtUIObject
{
  /// <summary>
  /// Each value is used as an index into chatOptionColours.
  /// </summary>
  public enum ChatOptionType
  {
    Default = 0,
    Orange,
    Green,
    Blue,
    Red,
    Purple,
    Yellow,
    ChatBlue,
    DateRed,
    Locked,
    Champagne,

    Count
  };

  public float MinimumWidth = 350;
  public float MaximumWidth = 350;

  public gtImage mainBackground;
  public gtImage overlay;
  public gtImage textBarBack;
  public gtImage textBarFront;
  public gtUIText optionText;
  public GameObject costIconContainer;
  public DateTime lastClickDatetime;

  protected Animator m_animator;

  void Awake()
  {
    // Starting at MinValue lets the very first click pass the three-second check.
    lastClickDatetime = DateTime.MinValue;
  }

  protected override void Init()
  {
    transform.localScale = Vector3.one;

    base.Init();
    mainBackground.Start();
    overlay.Start();
    textBarBack.Start();
    textBarFront.Start();
    optionText.Start();
    m_animator = GetComponent<Animator>();

    StyleOption(ChatOptionType.Default);

    transform.localScale = Vector3.one;
  }

  public void OnClick()
  {
    // A click 1.5 seconds after the last accepted one is dropped and leaves lastClickDatetime
    // unchanged, so rejected clicks do not restart the wait.
    TimeSpan tspan = DateTime.Now - lastClickDatetime;
    if (tspan.TotalSeconds >= 3.0)
    {
      KwAudioManager.GetInstance().PlayAudioByName("selection");
      gtTouchEvent e = new gtTouchEvent(ETouchEvent_Type.Click, Vector3.zero, gameObject);
      Raise(e);
      lastClickDatetime = DateTime.Now;
    }
  }


  public virtual void SetOptionText(string text)
  {
    optionText.text.text = text;
  }

  /// <summary>
  /// Turns the option Green if any cost is named "cash" with a positive value. Otherwise the
  /// current colour stays.
  /// </summary>
  public virtual void StyleOption(ChatOptionData option)
  {
    for (int i = 0; i < option.costs.Count; ++i)
    {
      if (option.costs[i].costName == "cash" && option.costs[i].costValue > 0)
      {
        StyleOption(ChatOptionType.Green);
        break;
      }
    }
  }

  public virtual void StyleOption(ChatOptionType optionType)
  {
    mainBackground.image.color = AppUtility.chatOptionColours[(int)optionType];
  }

  /// <summary>
  /// Reparents the icon under the cost container and shifts its local x by xOffset, keeping y.
  /// </summary>
  public virtual void AddCostIcon(GameObject obj, int xOffset)
  {
    obj.transform.parent = costIconContainer.transform;
    obj.transform.localPosition = new Vector2(obj.transform.localPosition.x + xOffset, obj.transform.localPosition.y);

  }
}
