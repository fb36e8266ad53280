using thelab.mvc;
using UnityEngine;
using System;
using UnityEngine.UI;

public class DialogModal : Modal
{
	private RectTransform dialog_s;
	private RectTransform dialog_l;
	private Vector2 originalOffsetMin;
	private Vector2 originalOffsetMax;

	public string 	result;
	public string[] options;
	
	public Action<string> OnClose;

	void Awake()
	{
		result = string.Empty;
		options = new string[0];

		dialog_s = Find<RectTransform>("content");
		dialog_l = Find<RectTransform>("scroll");

		originalOffsetMin = dialog_s.offsetMin;
		originalOffsetMax = dialog_s.offsetMax;
	}

	/// <summary>
	/// Callback, options and result are replaced on every call, so only the latest Set's callback fires.
	/// </summary>
	public void Set(string p_title, string p_message, Action<string> p_callback, params string[] p_options)
	{
		(dialog_s).gameObject.SetActive(true);
		OnClose = p_callback;
		result = string.Empty;
		
		Find<Text>("content.title").text = p_title;
		Find<Text>("content.message").text = p_message;

		// Messages over 20 characters get the content box recorded in Awake, 80 taller at top and
		// bottom. Shorter ones restore the box as recorded.
		if(p_message.Length > 20)
		{
			dialog_s.offsetMin = new Vector2(dialog_s.offsetMin.x, originalOffsetMin.y - 80f);
			dialog_s.offsetMax = new Vector2(dialog_s.offsetMax.x, originalOffsetMax.y + 80f);
		}
		else
		{
			dialog_s.offsetMin = originalOffsetMin;
			dialog_s.offsetMax = originalOffsetMax;
		}

		options = p_options;
		Transform buttons = Find<Transform>("content.buttons");
	
		// All buttons are hidden first, then the first options.Length are shown. There must be at
		// least as many child buttons as options.
		for(int i = 0; i < buttons.childCount; i++)
		{
			((RectTransform)buttons.GetChild(i)).gameObject.SetActive(false);
		}
		
		for(int i = 0; i < options.Length; i++)
		{
			Transform data = buttons.GetChild(i);
			data.gameObject.SetActive(true);
			data.GetComponentInChildren<Text>().text = options[i];
		}
	}
	protected override float OnModalOpen ()
	{
		return base.OnModalOpen();
	}
	protected override float OnModalClose ()
	{
		// The callback is cleared before it is invoked, and the panels are hidden first. A callback
		// that opens another dialog keeps the new callback and its shown content, and each callback
		// fires at most once.
		Action<string> e = OnClose;
		OnClose = null;
		dialog_l.gameObject.SetActive(false);
		dialog_s.gameObject.SetActive(false);
		if(e != null)
		{
			e(result);
		}

		return base.OnModalClose ();
	}

	public override void OnButtonClick (Button p_button)
	{
		// Button order maps to options order, and the label itself is the result passed to the
		// callback.
		int index = p_button.transform.GetSiblingIndex();
		result = options[index];
		app.view.ui.modal.Close();
	}
}
