/*
 * Library frame. OpenLibModal uses the clicked button's sibling index as the LibraryModal topic,
 * so the button order must match the Topic values.
 */
using UnityEngine;
using UnityEngine.UI;
public class LibraryFrame : Frame
{
	public enum Tab
	{
		/// <summary>
		/// None is -1, so the real tabs start at index 0.
		/// </summary>
		None = -1,
		Economics = 0,
		Accounting,
		Statistics
	}

	void Start()
	{
		type = FrameType.Library;
	}

	public void ChangeTab()
	{
	}

	public void OpenLibModal(Button button)
	{
		LibraryModal modal = (LibraryModal)app.view.ui.modal.GetModal(ModalType.Library);
		modal.m_topic = (LibraryModal.Topic)button.transform.GetSiblingIndex();
		app.view.ui.modal.Open(ModalType.Library);
	}
}
