// Stands in for the HOTween v1 plug-in (Holoville.HOTween.EaseType): the eases the game's tweens name.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseOutQuint,
		EaseInStrong,
		EaseInBack,
		EaseOutBack
	}
}
