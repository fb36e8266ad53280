using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;
using Utility;

/// <summary>
/// Base of every modal. A modal stays active and is shown or hidden through its CanvasGroup, so
/// ModalView finds all of them at Awake; ModalView keeps the stack and the shared background.
/// </summary>
public class Modal : View<MagiTech>
{
	public ModalType type;
	public bool useBackground;
	public bool hideHud;

	public CanvasGroup group
	{
		get{ return AssertLocal<CanvasGroup>("group");}
	}

	/// <summary>
	/// Drawn above the other modals; "modal.open" goes out after OnModalOpen, with the modal as
	/// target.
	/// </summary>
	public virtual void Open()
	{
		transform.SetAsLastSibling();
		UIUtility.Fade(group, 1, 0.2f);
		group.interactable = true;
		group.blocksRaycasts = true;
		OnModalOpen();
		Notify(N.Modal.Open);
	}

	/// <summary>
	/// Input is blocked at once while the modal fades out; "modal.close" goes out after
	/// OnModalClose.
	/// </summary>
	public virtual void Close()
	{
		UIUtility.Fade(group, 0, 0.2f);
		group.interactable = false;
		group.blocksRaycasts = false;
		OnModalClose();
		Notify(N.Modal.Close);
	}

	/// <summary>
	/// Hook for subclasses; returns the length of their open animation.
	/// </summary>
	protected virtual float OnModalOpen(){return 0;}

	protected virtual float OnModalClose(){return 0;}

	/// <summary>
	/// Target of the scene's button OnClick events; subclasses decide what a button does.
	/// </summary>
	public virtual void OnButtonClick(Button p_button){}
}
