/*
 * Base for side frames. Open enables input, slides to x 50 over 0.5 s, fades in and moves to the
 * last sibling so it draws on top. Close disables input, slides to x 2000 and fades out.
 */
using UnityEngine;
using thelab.mvc;
using DG.Tweening;
using Utility;
public class Frame : View<MagiTech>
{
	public FrameType type;
	public CanvasGroup group
	{
		get{ return AssertLocal<CanvasGroup>("group");}
	}
	public RectTransform rec
	{
		get{ return AssertLocal<RectTransform>("rec");}
	}
	public virtual void Open()
	{
		float d = 0.5f;
		group.interactable = true;
		group.blocksRaycasts = true;
		Slide(true, d, new Vector2(50,0));
		transform.SetAsLastSibling();
	}
	
	public virtual void Close()
	{
		float d = 0.2f;
		group.interactable = false;
		group.blocksRaycasts = false;
		Slide(false, d, new Vector2(2000, 0));
	}

	public void Slide(bool p_flag, float time, Vector2 pos)
	{
		// The flag picks only the target alpha, 1 or 0. The fade always lasts 0.1 s, whatever the
		// slide time.
		int v = p_flag ? 1 : 0;
		rec.DOAnchorPosX(pos.x, time);
		Utility.UIUtility.Fade(group, v, 0.1f);
	}
}
