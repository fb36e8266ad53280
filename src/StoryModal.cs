/*
 * Steps through a story whose pages fade in one at a time, and closes the modal after the last
 * page.
 */
using DG.Tweening;
using thelab.mvc;
using UnityEngine;
using Utility;


public class StoryModal : Modal 
{
	int page;

	public void Next()
	{
		// Open calls Next once, which fades page 0 in; pages 0 to 3 appear on successive calls,
		// and the fifth call closes the modal.
		if (page >= 4)
		{
			app.view.ui.modal.Close();
		}
		else
		{
			CanvasGroup group = Find<CanvasGroup>("pages." + page);
			group.DOFade(1f, 1f);
			page+= 1;
		}
		app.view.audio.Play(GameAudioType.Click2);
	}

	public override void Open ()
	{
		base.Open ();
		page = 0;
		Next();
	}

	public override void Close ()
	{
		base.Close();
		foreach (Transform child in Find<Transform>("pages"))
		{
			CanvasGroup group = child.GetComponent<CanvasGroup>();
			// Pages are hidden at once, so the next Open starts from blank.
			group.alpha = 0;
			page = 0;

		}
	}
}
