using UnityEngine;
using UnityEngine.UI;
using Utility;

/// <summary>
/// Village entry screen: the player picks the hero for the match from the heroes the current
/// village level has unlocked; its "enter" button starts the match.
/// </summary>
public class VillageEnterView : VillageViewTemplate
{
	/// <summary>
	/// Lists every hero of the database (opponents are heroes too, but not playable) with a button
	/// each; locked ones are not clickable. The player's hero stays if still unlocked, otherwise
	/// the first unlocked hero is chosen.
	/// </summary>
	public void AssignHeroToUI()
	{
		VillageModel village = app.model.game.village;
		int level = village.current ? village.current.level : 0;

		Transform list = Find<Transform>("content.panels.heroList");
		UtilityGroup.ClearChildObject(list);

		HeroAsset chosen = null;
		HeroAsset first = null;
		foreach (HeroAsset hero in app.model.game.database.FindByType<HeroAsset>())
		{
			if (hero is OpponentAsset)
				continue;
			bool unlocked = hero.unLevel <= level;
			if (!first)
				first = hero;
			if (unlocked && (!chosen || hero == village.player.hero))
				chosen = hero;

			GameObject item = new GameObject(hero.name);
			item.transform.SetParent(list);
			item.transform.localScale = Vector3.one;
			item.AddComponent<Image>().sprite = hero.icon;
			Button button = item.AddComponent<Button>();
			button.interactable = unlocked;
			HeroAsset target = hero;
			button.onClick.AddListener(() => SelectHero(target));
		}

		if (!chosen)
			chosen = first;
		if (chosen)
			SelectHero(chosen);
	}

	/// <summary>
	/// Sets the player's hero (its spells come with it) and fills the hero panel.
	/// </summary>
	void SelectHero(HeroAsset p_hero)
	{
		app.model.game.village.player.hero = p_hero;

		Find<Text>("content.panels.heroDisplayPanel.name").text = p_hero.name;
		Find<Text>("content.panels.heroDisplayPanel.role").text = p_hero.role;
		Find<Text>("content.panels.heroDisplayPanel.description").text = p_hero.descrition;
		Find<Image>("content.panels.heroDisplayPanel.icon").sprite = p_hero.image;

		string abilities = string.Empty;
		foreach (SpellAsset spell in p_hero.ability)
		{
			abilities += (abilities == string.Empty ? "" : ", ") + spell.name;
		}
		Find<Text>("content.panels.heroDisplayPanel.abilities").text = abilities;
	}
}
