/*
 * Entry point to the UI subviews. Each property looks its view up by name on every access, so
 * calls such as app.view.ui.modal reach the child named "modal". Raycaster and event system come
 * from local lookups.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIView : View<MagiTech>
{
	public SplashView splash
	{
		get{ return Assert<SplashView>("splash", false);}
	}
	public HudView hud
	{
		get{ return Assert<HudView>("hud", false);}
	}
	public VillageView village
	{
		// The village view is found under the name "main", not "village".
		get{ return Assert<VillageView>("main", false);}
	}
	public ModalView modal
	{
		get{ return Assert<ModalView>("modal", false);}
	}
	public ContextView context
	{
		get{return Assert<ContextView>("context", false);}
	}
	public Fade fade
	{
		get{return AssertFind<Fade>("fade");}
	}
	public VillageScoutView scout
	{
		get{ return Assert<VillageScoutView>("scout", false);}
	}
	public TutorialView tutorial
	{
		get{ return Assert<TutorialView>("tutorial", false);}
	}
	public FrameView frame
	{
		get{ return Assert<FrameView>("frame", false);}
	}
	public GraphicRaycaster ray
	{
		get{ return AssertLocal<GraphicRaycaster>("ray");}
	}
	public EventSystem events
	{
		get{ return AssertLocal<EventSystem>("events");}
	}

}
