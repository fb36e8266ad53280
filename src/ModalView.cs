/*
 * Keeps a stack of open modals, with current being the last one. Open moves a modal that is
 * already open to the top instead of adding it twice, and fades in the background for modals that
 * use it. Close pops the top modal. Dialog fills the DialogModal and opens it.
 */
using thelab.mvc;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI; 


public class ModalView : View<MagiTech>
{
	public List<Modal>	modals;
	public List<Modal>	opened;
	public Modal current{get{return opened.Count <= 0 ? null : opened[opened.Count-1];}}		
	private Fade		m_bkg_fade;

	public float time;
	void Awake()
	{
		m_bkg_fade = transform.FindChild("background").GetComponent<Fade>();
		modals = new List<Modal>(GetComponentsInChildren<Modal>());
	}

	public Modal GetModal(ModalType p_type)
	{
		return modals.Find((Modal it)=>{return it.type == p_type;});
	} 
	public T GetModal<T>() where T : Modal
	{
		return (T)modals.Find((Modal it)=>{return it is T;});
	}
	public void Open(ModalType p_type)
	{
		Open(GetModal(p_type));
	}
	public void Open(Modal p_modal)
	{
		time = Time.time;
		// With opened = [A,B], Open(A) gives [B,A].
		if(opened.IndexOf(p_modal) < 0)
		{
			opened.Add(p_modal);
		}
		else 
		{
			opened.Remove(p_modal);
			opened.Add(p_modal);
		}
		if(p_modal.useBackground)
			m_bkg_fade.In(0);
		p_modal.Open();

	}
	public void Dialog(string p_title, string p_message, Action<string> p_callback, params string[] p_options)
	{
		DialogModal d = GetModal<DialogModal>();
		d.Set(p_title, p_message, p_callback, p_options);
		Open(d);
	}
	
	/// <summary>
	/// Runs the same dialog after p_delay seconds.
	/// </summary>
	public void Dialog(float p_delay, string p_title, string p_message, Action<string> p_callback, params string[] p_options)
	{
		GameSingletonView.SimpleCoroutine(()=>{Dialog(p_title, p_message, p_callback, p_options);}, p_delay);
	}

	// Show Modal when consuming.
	public void ConsumeDialog(OperationResult p_status)
	{
		switch(p_status)
		{
		// None and Success show nothing. The error dialogs have no callback and a single "Ok"
		// option.
		case OperationResult.None : break;
		case OperationResult.Success : break;
		case OperationResult.NotEnoughMoney:
			Dialog("Error!", "Not enough Coins!", null, "Ok");
			break;
		case OperationResult.NotEnoughMana:
			Dialog("Error!", "Not enough Mana!", null, "Ok");
			break;
		case OperationResult.NotEnoughResources:
			Dialog("Error!", "Not enough Resources!", null, "Ok");
			break;
		}

	}

	private int calculateTotalOpenTime(float pastTime)
	{
		// Truncates to whole seconds, so 12.9 s gives 12.
		return (int)(Time.time - pastTime);
	}

	public void Close()
	{
		if(current)
		{
			// Taken off the stack before its Close, so a modal that the close opens stays on it.
			Modal t_modal = current;
			if(current.useBackground)
				m_bkg_fade.Out(0);
			opened.Remove(t_modal);
			t_modal.Close();
		}
		else
		{
			// With nothing open, the background is still faded out.
			m_bkg_fade.Out(0);
		}
	}
}
