// Stand-in for Unity's engine API (headless): UnityEngine.UI (Graphic, Image, Text, Button, Toggle,
// InputField, layout, ScrollRect) and UnityEngine.Events (UnityEvent, UnityAction). Nothing is drawn; values are kept.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> m_listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke() { foreach (UnityAction a in m_listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_color = Color.white;
		[SerializeField] bool m_raycastTarget = true;
		public virtual Color color { get { return m_color; } set { m_color = value; } }
		public virtual bool raycastTarget { get { return m_raycastTarget; } set { m_raycastTarget = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>A click calls the listeners while the button is interactable.</summary>
	public class Button : Selectable, EventSystems.IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }

		public void OnPointerClick(EventSystems.PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled)
				m_onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		public bool isOn;
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
	}

	public class GraphicRaycaster : MonoBehaviour { }

	/// <summary>A drag moves the content by the pointer's movement along the scrolling axes.</summary>
	public class ScrollRect : MonoBehaviour, EventSystems.IDragHandler
	{
		public RectTransform content;
		public bool vertical = true;

		public void OnDrag(EventSystems.PointerEventData eventData)
		{
			// The content moves by the raw delta with no bounds, inertia or elasticity, and always
			// along x, since there is no horizontal flag; Unity clamps the content or springs it
			// back.
			content.anchoredPosition += new Vector2(eventData.delta.x, vertical ? eventData.delta.y : 0);
		}
	}
}
