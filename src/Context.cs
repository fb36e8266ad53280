/*
 * Places a context panel on screen, either at a given point or over a scene object's screen
 * position. Open makes the panel its view's current context, shows it and posts "context.open"
 * with the duration from OnOpen. Close posts "context.close" and hides the object after that
 * duration plus 0.1 s, unless it was opened again in the meantime. Subclasses override OnOpen and
 * OnClose to return their animation lengths.
 */
using UnityEngine;
using thelab.mvc;
using UnityEngine.UI;
public class Context : View<MagiTech>
{
	public ContextType type;
	public ContextView view;
	public MonoBehaviour target;
	/// <summary>
	/// Falls back to the mouse position when there is no target or no main camera; otherwise it
	/// projects the target to screen space and drops the depth.
	/// </summary>
	public Vector2 targetPosition
	{
		get
		{
			if(!target)
				return Input.mousePosition;
			Camera cam = Camera.main;
			if(!cam)
				return Input.mousePosition;
			Vector3 pos = target.transform.position;
			pos = cam.WorldToScreenPoint(pos);
			return new Vector2(pos.x, pos.y);
		}
	}
	public Vector2 offset;
	private RectTransform m_rect;
	/// <summary>
	/// The delayed hide in Close reads this, so reopening within the delay keeps the panel visible.
	/// </summary>
	private bool m_active;
	void Awake()
	{
		m_rect = GetComponent<RectTransform>();
		m_active = false;
		offset = Vector2.zero;
		view = transform.GetComponentInParent<ContextView>();
	}
	public void Open(Vector2 p_position, Vector2 p_offset)
	{
		m_active = true;
		view.OnOpen(this);
		// For example, a position of (300,200) with an offset of (0,40) gives (300,240).
		m_rect.anchoredPosition = p_position + p_offset;
        gameObject.SetActive(true);
		float d = OnOpen();
		Notify(d, "context.open");
	}
	public void Open(Vector2 p_position)
	{
		Open(p_position, Vector2.zero);
	}
	public void Open(MonoBehaviour p_target)
	{
		target = p_target;
		Open(targetPosition, Vector2.zero);
	}
	public void Open()
	{
		Open(targetPosition, Vector2.zero);
	}
	
    public void Close()
	{
		m_active = false;
		target = null;
		float d = OnClose();
		Notify(d, "context.close");
		// If OnClose returns 0.3, the object deactivates after 0.4 s.
		GameSingletonView.SimpleCoroutine(()=>
		{
			if(m_active)
				return;
			gameObject.SetActive(false);
			offset = Vector2.zero;
		}, d + 0.1f);
	}
	protected virtual float OnOpen(){return 0;}
	protected virtual float OnClose(){return 0;}
	
	public virtual void OnButtonClick(UnityEngine.UI.Button p_button){}
	void Update()
	{
	}
}
