/*
 * Base for panels inside the crystal-ball modal: Awake caches the owning modal and this object's
 * CanvasGroup, Show and Hide fade the group, and a close click hides it.
 */
using UnityEngine;
using thelab.mvc;
using UnityEngine.UI;
using Utility;

public class CrystalBallScreen :View<MagiTech>
{
	public CrystalBallModal modal;
	public CanvasGroup group;
	public Type type;

	protected virtual void Awake ()
	{
		// The search starts at the parent, so the modal must sit on the parent or above it.
		modal = transform.parent.GetComponentInParent<CrystalBallModal> ();
		group = GetComponent<CanvasGroup> ();
	}

	public virtual void Show (float p_delay = 0f)
	{
		UIUtility.Fade (group, 1f, 0.5f);
		group.blocksRaycasts = true;
		group.interactable = true;
	}

	public virtual void Hide (float p_delay = 0f)
	{
		// Input switches off at once while the 0.3-second fade is still running.
		UIUtility.Fade (group, 0f, 0.3f);
		group.blocksRaycasts = false;
		group.interactable = false;
	}

	public enum Type { Statement, Statistic, Regression, BubbleChart }

	public virtual void OnButtonClick (Button p_button)
	{

	}

	public virtual void OnCloseClick ()
	{
		Hide ();
	}
}
