/*
 * Modal that asks for a player name. Confirm closes the modal, stores the input text under
 * "username" in PlayerPrefs and refreshes the scout panel; HudView.SetLevel reads the same key.
 */
using UnityEngine;
using UnityEngine.UI;

using thelab.mvc;

public class EnterNameModal :  Modal
{
	protected override float OnModalOpen()
	{
		return base.OnModalOpen ();
	}
	protected override float OnModalClose ()
	{
		return base.OnModalClose ();
	}

	public void Confirm()
	{
		app.view.ui.modal.Close();
		SaveNameInput();

		// Update the current scout name.
		app.view.ui.village.scoutPanel.SetInformation();
	}

	public void SaveNameInput()
	{
		InputField fieldName = GetComponentInChildren<InputField>();
		string name = fieldName.text;
		PlayerPrefs.SetString("username", name);
		PlayerPrefs.Save();
	}
}
