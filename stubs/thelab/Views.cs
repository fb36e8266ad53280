// Stand-in for thelab.mvc's input views: NotificationView (a view that sends events under a
// prefix), ButtonView (pointer down/up/click and hold), DragView and DropView. Headless: the engine
// stand-in's EventSystem calls the handlers from the start's input commands.
using UnityEngine;
using UnityEngine.EventSystems;

namespace thelab.mvc
{
	public class NotificationView : View
	{
		/// <summary>Prefix of the events this view sends, e.g. "village.node" gives "village.node@click".</summary>
		public string notification;
	}

	/// <summary>Sends "@down", "@up", "@click", and "@hold" every frame while pressed.</summary>
	public class ButtonView : NotificationView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		/// <summary>When set, MTController plays no click sound for this button.</summary>
		public bool clickSoundOff;
		/// <summary>Seconds the pointer has been held down.</summary>
		public float hold;
		bool m_pressed;

		public void OnPointerDown(PointerEventData p_event)
		{
			m_pressed = true;
			hold = 0;
			Notify(notification + "@down");
		}

		public void OnPointerUp(PointerEventData p_event)
		{
			m_pressed = false;
			Notify(notification + "@up");
		}

		public void OnPointerClick(PointerEventData p_event)
		{
			Notify(notification + "@click");
		}

		protected virtual void Update()
		{
			if (!m_pressed) return;
			hold += Time.deltaTime;
			Notify(notification + "@hold");
		}
	}

	public class DragView : NotificationView, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public void OnBeginDrag(PointerEventData p_event) { Notify(notification + "@drag-starts", p_event); }
		public void OnDrag(PointerEventData p_event) { Notify(notification + "@drag", p_event); }
		public void OnEndDrag(PointerEventData p_event) { Notify(notification + "@drag-end", p_event); }
	}

	/// <summary>Sends "@drop" with the PointerEventData and the dragged GameObject.</summary>
	public class DropView : NotificationView, IDropHandler
	{
		public void OnDrop(PointerEventData p_event)
		{
			Notify(notification + "@drop", p_event, p_event.pointerDrag);
		}
	}
}
