/*
 * Adds nothing of its own to the shared sliding HUD behaviour.
 */
using pellaNo.UI;
using pellaNo;
using pellaNo.Manager;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class InteriorSelectHudController : HudControllerBase
{
}
