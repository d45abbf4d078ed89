/*
 * Declares an empty subclass of RuntimeAnimatorController that adds no members.
 */
using UnityEngine;

public class AnimEvent : RuntimeAnimatorController
{

}
