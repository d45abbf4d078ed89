// Stands in for the Unity engine (UnityEngine.EventSystems): the pointer handler interfaces and their event data.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
	}

	public class BaseEventData
	{
	}

	// What a press or release on the screen carries.
	public class PointerEventData : BaseEventData
	{
	}
}
