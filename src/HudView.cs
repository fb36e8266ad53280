/*
 * Drives the heads-up display. It writes coin, worker, mana and level stats into "field" child
 * texts and shows or hides the whole HUD and its button group through canvas groups. It also
 * slides a hint "cookie" between y 80 and y -60, and SetMode switches the layout for each Mode.
 */
using UnityEngine;
using thelab.mvc;
using UnityEngine.UI;
using Utility;

public class HudView : View<MagiTech>
{
	public RectTransform	coinsStat;
	public RectTransform	workersStat;
	public RectTransform 	manaStat;
	public RectTransform	stats;
	public CanvasGroup 		cookie;

	/// <summary>
	/// ShowCookie and HideCookie do nothing while this is false; in this code only SetMode(Default)
	/// sets it.
	/// </summary>
	public bool cookieEnabled;

	public Mode mode = Mode.Village;

	/// <summary>
	/// Each of these properties looks the child up again on every access.
	/// </summary>
	public Text coinsStatField
	{
		get
		{
			return coinsStat.FindChild("field").GetComponent<Text>();
		}
	}

	public Text worksStatField
	{
		get
		{
			return workersStat.FindChild("field").GetComponent<Text>();
		}
	}

	public Text manaStatField
	{
		get
		{
			return manaStat.FindChild("field").GetComponent<Text>();
		}
	}

	public RectTransform manaStatFill
	{
		get
		{
			return manaStat.FindChild("fill").GetComponent<RectTransform>();
		}
	}

	public Text cookieField
	{
		get
		{
			return cookie.transform.FindChild("field").GetComponent<Text>();
		}
	}

	public CanvasGroup group
	{
		get{ return AssertLocal<CanvasGroup>("group");}
	}

	public void SetCoins(int v)
	{
		coinsStatField.text = v+string.Empty;
	}

	public void SetWorkers(int v)
	{
		// With v = 3 and a village worker value of 5, the field reads "3/5".
		worksStatField.text = v+"/"+app.model.game.village.current.worker;
	}

	public void SetMana(int v)
	{
		manaStatField.text = v.ToString();
	}

	public void SetLevel(int v)
	{
		Text lvl = Find<Text>("stats.name.icon.level");
		Text name = Find<Text>("stats.name.field");
		// Shows the name that EnterNameModal saved, or an empty string if none was saved.
		name.text = PlayerPrefs.GetString("username", string.Empty);
		lvl.text = v.ToString();
	}

	public void Show(float p_delay = 0.0f)
	{
		UIUtility.Fade(group, 1, 0.0f);

		group.interactable = true;
		group.blocksRaycasts = true;
	}

	public void Hide(float p_delay = 0.0f)
	{
		// Hides at once by setting alpha, with no fade.
		group.alpha = 0;
		group.interactable = false;
		group.blocksRaycasts = false;
	}

	public enum Mode
	{
		Default,
		Village,
		VillageEnter,
		VillageGame
	}
	/// <summary>
	/// Default shows the HUD and buttons and moves the big button to y -100. Village hides the HUD.
	/// VillageEnter hides only the buttons, and VillageGame hides both. VillageGame leaves the
	/// close button's notification as it was.
	/// </summary>
	public void SetMode(Mode p_mode)
	{
		RectTransform buttons = (RectTransform)transform.FindChild("buttons");
		RectTransform big = ((RectTransform)buttons.FindChild("big")).GetComponent<RectTransform>();

		switch(p_mode)
		{
		case Mode.Default:
			ShowButtons();
			Vector2 v = big.anchoredPosition;
			v.y = -100;
			big.anchoredPosition = v;
			cookieEnabled = true;

			CanvasGroup group = GetComponent<CanvasGroup>();
			group.alpha = 1;
			group.interactable = true;
			group.blocksRaycasts = true;
			// The stats top edge and the buttons bottom edge each keep their own x with y zeroed.
			Vector2 dir = stats.offsetMax;
			dir.y = 0;
			stats.offsetMax = dir;
			dir = buttons.offsetMin;
			dir.y = 0;
			buttons.offsetMin = dir;

			app.view.ui.hud.Find<ButtonView>("stats/close").notification = "game-hud.village";
			break;
		case Mode.Village:
				Hide(0);
				app.view.ui.hud.Find<ButtonView>("stats/close").notification = "game-hud.village";
				break;
			case Mode.VillageEnter:
				HideButtons();
				// With this mode the close button posts "game-hud.village-return" instead of
				// "game-hud.village".
				app.view.ui.hud.Find<ButtonView>("stats/close").notification = "game-hud.village-return";
				break;
		case Mode.VillageGame:
				
				Hide(0);
				HideButtons();
				break;
		}
	}
	
	public void ShowCookie(string p_text)
	{
		if(!cookieEnabled)
			return;
		var rec = cookie.GetComponent<RectTransform>();
		cookieField.text = p_text;
		// The cookie rests at y 80 when shown and at y -60 when hidden.
		rec.anchoredPosition = new Vector2(0, 80);
		cookie.alpha = 1;
	}
	public void HideCookie()
	{
		if(!cookieEnabled)
			return;
		var rec = cookie.GetComponent<RectTransform>();
		cookieField.text = string.Empty;
		rec.anchoredPosition = new Vector2(0, -60);
		cookie.alpha = 0;
	}

	public void ShowButtons()
	{
		CanvasGroup group = Find<CanvasGroup>("buttons");
		Utility.UIUtility.Fade(group, 1, 0);
		group.interactable = group.blocksRaycasts = true;
	}
	public void HideButtons()
	{
		CanvasGroup group = Find<CanvasGroup>("buttons");
		group.alpha = 0;
		group.interactable = group.blocksRaycasts = false;
	}

}
