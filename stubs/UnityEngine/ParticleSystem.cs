// Stands in for the Unity engine (UnityEngine.ParticleSystem): no particles are made here, so there are none to clear.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public void Clear()
		{
		}
	}
}
