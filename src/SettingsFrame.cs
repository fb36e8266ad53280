/*
 * Settings frame. It shows the sound state as On or Off from the "SoundVolume" pref, which
 * defaults to 1. Reset asks for confirmation and deletes all prefs if the user confirms.
 * ChangeLanguage stores and applies the language code.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsFrame : Frame
{
	public Button soundButton;

	void Start()
	{
		type = FrameType.Setting;
		float volume = PlayerPrefs.GetFloat("SoundVolume", 1f);
		soundButton.GetComponentInChildren<Text>().text = (volume <= 0f) ? "Off" : "On";
	}

	public void Reset()
	{
		app.view.ui.modal.Dialog(
			app.model.lang.GetTextValue("qs.warning"),
			app.model.lang.GetTextValue("qs.reset"),
			(string opt)=>
			{
				// Compares the chosen option's text, which works because the same localized string
				// is passed as the button label.
				if(opt == app.model.lang.GetTextValue("bt.confirm"))
				{
					PlayerPrefs.DeleteAll();
				}
			},
			new string[]{app.model.lang.GetTextValue("bt.confirm"), app.model.lang.GetTextValue("bt.cancel")}
		);
	}

	public void ChangeLanguage(string lang)
	{
		PlayerPrefs.SetString("lang", lang);
		app.model.lang.ChangeLanguage(lang);

		// Initiate save data.
		PlayerPrefs.Save();
	}

	public void SoundHandler(Button button)
	{
		Text buttonText = button.GetComponentInChildren<Text>();
		float pastVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
		// Toggles between 0 and 1. A stored value of 0.5 becomes 0, and 0 becomes 1.
		float playerVolume = (pastVolume > 0f) ? 0f : 1f;

		pastVolume = playerVolume;
		AudioListener.volume = playerVolume;
		buttonText.text = (AudioListener.volume <= 0f) ? "Off" : "On";

		// The new volume is written to the pref without an explicit PlayerPrefs.Save.
		PlayerPrefs.SetFloat("SoundVolume", pastVolume);
	}
}
