using UnityEngine;
using thelab.mvc;

public class ScreenView : View<MagiTech>
{
	private Vector2 m_start_pos;
	private int m_cull;
	private void Start()
	{
		// Remembered so that Cull(false) can put the screen back where it was laid out.
		m_start_pos = GetComponent<RectTransform>().anchoredPosition;
	}
	/// <summary>
	/// Hides by moving the screen 10000 units right instead of deactivating it. A positive delay
	/// reruns this after d seconds, unless another Cull came in the meantime.
	/// </summary>
	public void Cull(bool p_flag, float d = 0)
	{
		int t_cull = ++m_cull;
		if(d <= 0)
		{
			GetComponent<RectTransform>().anchoredPosition = p_flag ? new Vector2(10000, 0) : m_start_pos;
		}
		else
		{
			GameSingletonView.SimpleCoroutine(()=>{if(t_cull == m_cull) Cull(p_flag);}, d);
		}
	}
	public virtual void Hide()
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		Utility.UIUtility.Fade(group, 0);
		group.blocksRaycasts = group.interactable = false;
		// Culled 0.1 s later so the fade-out has time to show first.
		Cull(true, 0.1f);
	}
	public virtual void Show()
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		Utility.UIUtility.Fade(group, 1);
		group.blocksRaycasts = group.interactable = true;
		Cull(false);
	}
}
