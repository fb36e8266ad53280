/*
 * Keeps the child frames, with at most one current. Open always closes the current frame first and
 * shows the menu cancel button and background; BackClick hides both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using thelab.mvc;
using Utility;
public class FrameView : View<MagiTech>
{
	public List<Frame> frames;
	public Frame current;
	public float time;
	void Awake()
	{
		frames = new List<Frame>(GetComponentsInChildren<Frame>());
	}
	public Frame GetFrame(FrameType p_type)
	{
		return frames.Find((Frame it)=>{return it.type == p_type;});
	}
	public void Open(FrameType p_type)
	{
		Frame frame = GetFrame(p_type);
		Open(frame);
	}
	public void Open(Frame p_frame)
	{
		time = Time.time;
		BackClick();
		// Opening the frame that is already current acts as a toggle. It was just closed by
		// BackClick, so it stays closed and current is cleared.
		if(current != null && (p_frame.type == current.type))
		{
			current = null;
			return;
		}
		current = p_frame;
		p_frame.Open();
		app.view.ui.Find<Transform>("menu.frameCancel").gameObject.SetActive(true);
		app.view.ui.Find<Image>("menu.button_background").gameObject.SetActive(true);
	}

	/// <summary>
	/// current is cleared after BackClick, because BackClick needs it to close the frame.
	/// </summary>
	public void Close()
	{
		BackClick();
		current = null;
	}
	public void BackClick()
	{
		if(current)
		{
			current.Close();
		}
		app.view.ui.Find<Image>("menu.button_background").gameObject.SetActive(false);
		app.view.ui.Find<Transform>("menu.frameCancel").gameObject.SetActive(false);
	}
}
