// Stands in for the HOTween v1 plug-in (Holoville.HOTween.Core.TweenDelegate): the callback type of OnComplete/OnUpdate.
// The game also imports Holoville.HOTween.Plugins without using a type from it, so that namespace is declared here.
namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Plugins
{
}
