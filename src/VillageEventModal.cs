/*
 * Shows a village event's image and localized texts, and when the player applies the event it runs
 * a one-time callback before closing the modal.
 */
using thelab.mvc;
using UnityEngine.UI;
using System;

public class VillageEventModal : Modal
{
	public Action<VillageEventModal> OnClose;

	private VillageAsset.Event m_eventAsset;

	public void Set(VillageAsset.Event eventAsset,Action<VillageEventModal> p_callback)
	{
		VillageGameView rootView = app.view.ui.village.game;

		m_eventAsset = eventAsset;

		// Both texts are looked up with keys built from the event code and a name or desc suffix.
		string title = app.model.lang.GetTextValue("event." + eventAsset.code + ".name");
		string desc = app.model.lang.GetTextValue("event." + eventAsset.code + ".desc");

		Find<Image>("content.info.image").sprite = eventAsset.image;
		Find<Text>("content.info.description").text = desc;
		Find<Text>("content.header.title").text = title;

		app.view.audio.Play(GameAudioType.Event);

		app.controller.game.village.crystalballCtrl.OnAction("Event");

		OnClose = p_callback;

		rootView.FadeBackground (true);
	}
	
	public void Apply()
	{
		// The callback is taken and cleared before it runs, so a second Apply, or one called from
		// inside the callback, does not run it again.
		Action<VillageEventModal> _callback = OnClose;

		OnClose = null;

		if (_callback != null)
		{
			_callback(this);
		}

		app.view.audio.Play(GameAudioType.Click2);
		app.view.ui.modal.Close();
	}


}
