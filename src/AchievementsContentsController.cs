/*
 * Empty MonoBehaviour with no fields or methods; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsContentsController : MonoBehaviour 
{
}
