// Stand-in for Unity's engine API (headless): UnityEngine.EventSystems. The start's input commands
// (Host.PointerDown/Up/Click, BeginDrag/Drag/EndDrag, Drop) call these handlers on an object's components.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		/// <summary>
		/// Each read searches the scene for the first active EventSystem; Unity keeps current in a
		/// static that is set when a system is enabled.
		/// </summary>
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerDrag { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
