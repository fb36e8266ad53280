/*
 * Fills a scouting panel for the current village with its title, localized description,
 * competitor, customer segments and ranking list. SetInformation drives all of this and does
 * nothing when no village is current. Its movePos argument shifts the panel sideways from the
 * position recorded in Start.
 */
using System.Linq;
using DG.Tweening;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using village.utility;

public class VillageScoutView : ScreenView
{
	private RectTransform infoPanel;
	private Vector2 infoOriginalPos;

    public VillageRankingView ranking;

	private void Start()
	{
		infoPanel = Find<RectTransform>("info");
		infoOriginalPos = infoPanel.anchoredPosition;

        ranking = Find<VillageRankingView>("info/ranking");
	}

	public override void Show()
	{
		base.Show();
	}

	public void SetTitle(string p_value)
	{
		TMPro.TextMeshProUGUI title = infoPanel.Find("header/title").GetComponent<TMPro.TextMeshProUGUI>();
		title.text = "Level " + p_value;
	}

	public void SetInformation(float movePos = 0)
	{
		VillageAsset current = app.model.game.village.current;
		if (!current)
			return;

		Show();
		// The title gets the village name in upper case, after the word "Level ".
		SetTitle(current.name.ToUpper());
        ranking.ShowRanking();

		Text description = Find<Text>("info.scout-panel.fields.description");

		string desc = app.model.lang.GetTextValue("level" + current.level + ".desc");
		
		description.text = desc;


		// The offset is applied to the original x, not the current one, so repeated calls with
		// movePos 50 leave the panel 50 to the right, not 100.
		infoPanel.anchoredPosition = new Vector2(infoOriginalPos.x + movePos, infoPanel.anchoredPosition.y);

		SetCompetitorInfo(current.opponentAsset);
		SetCustomerInfo(current.segments);
	}

	public void SetCustomerInfo(System.Collections.Generic.List<VillageAsset.Segment> segmentGroup)
	{
		RectTransform customer = Find<RectTransform>("info.scout-panel.fields.target.customer");
		GameObject iconPrefab = Resources.Load<GameObject>("Prefab/Village_Battle/EmptyPrefab");
		Transform species = customer.Find("species");
		TMPro.TextMeshProUGUI field = customer.Find("name/field").GetComponent<TMPro.TextMeshProUGUI>();

		UtilityGroup.ClearChildObject(species);

		string showText = string.Empty;

		// Distinct drops repeated segments, so each one appears once in both the icons and the
		// text.
		segmentGroup = segmentGroup.Distinct().ToList();
		for (int i = 0; i < segmentGroup.Count; i++)
		{
			var s = segmentGroup[i];
			
			GameObject go = UtilityGroup.CreateObjectToParent(species, iconPrefab);
			Image icon = go.AddComponent<Image>();
			icon.sprite = s.image;
			icon.preserveAspect = true;

			// Races are joined by a comma with no space, e.g. two segments give "A,B".
			if (i != 0)
                showText = showText + ",";

			showText = showText + s.race;
		}

		field.text = showText;
	}

	public void SetCompetitorInfo(OpponentAsset competitorAsset)
	{
		RectTransform competitor = Find<RectTransform>("info.scout-panel.fields.target.competitor");
		
		competitor.Find("icon").GetComponent<Image>().sprite = competitorAsset.icon;
		competitor.Find("name/field").GetComponent<TMPro.TextMeshProUGUI>().text = competitorAsset.name;
	}
}
