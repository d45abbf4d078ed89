// Stands in for the Unity engine (UnityEngine.EventSystems): the pointer handler interfaces and their event data.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class BaseEventData
	{
	}

	// What a press or release on the screen carries; the start makes one when it delivers a tap.
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
	}
}
