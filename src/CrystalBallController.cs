/*
 * Builds the list of crystal-ball charts for the current moment and shows it in two views: a small
 * icon with a glow in the village game view, and a large chart view inside the crystal-ball modal.
 * OnAction fills the shared crystalballGroup from the current village's chart settings whose
 * prompt contains a given string, then appends charts for the player's active spells.
 * DisplayChart, ChangeChartInfo and the filter click all read that list, so OnAction has to run
 * first. The glow marks charts that have not been seen before and is cleared when the large view
 * opens.
 */
using UnityEngine;
using thelab.mvc;
using System.Collections.Generic;
using Crystalball;
using System.Linq;
using SmartLocalization;
using UnityEngine.UI;

public class CrystalBallController : Controller<MagiTech>
{
	/// <summary>
	/// Replaced on each OnAction call. It can hold the same asset more than once, because of spell
	/// matches and the padding overload.
	/// </summary>
	private List<ChartAsset> crystalballGroup = new List<ChartAsset>();

	private CrystalBallView graphManager_s { get { return app.view.ui.village.game.crystalball; } }

	/// <summary>
	/// Looked up through the modal on every access, so it only resolves while the crystal-ball
	/// modal exists.
	/// </summary>
	public CrystalBallView graphManager_l { get { return app.view.ui.modal.GetModal<CrystalBallModal>().GetComponentInChildren<CrystalBallView>(); } }

	VillageModel vm { get { return app.model.game.village; } }
	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
	{
		switch (p_event)
		{
		case "village.crystalball-filter@click":
			string tap_info = (string)p_data[0];
			JSONObject tmp = new JSONObject();
			// An empty tap string leaves the filter JSON without a "Product" field, so Load gets
			// an empty object.
			if (tap_info != string.Empty)
			{
				tmp.AddField("Product", tap_info);
			}

			graphManager_l.Load(crystalballGroup, "l", tmp, true);
			break;
		case "crystalball.changeTab@click":
			ButtonView btnView = p_target as ButtonView;
			StringTag chartTag = btnView.GetComponent<StringTag>();
			// The chart enum is parsed from the name of the tab's GameObject, so tab objects must
			// be named exactly after a Chart value.
			CrystalBallView.Chart chart = global::Utility.UtilityGroup.ParseEnum<CrystalBallView.Chart>(chartTag.name);

			var v_lib = app.view.ui.modal.GetModal<CrystalBallModal>().crystallibrary;
			var chartAsset = app.model.game.village.current.GetCrystalballByEnum(chart);
			v_lib.Load(chartAsset);
			break;
		}
	}
	
	public void ChangeChartInfo(int graphIndex)
	{
		// An index past the end returns without touching the UI. Negative indexes are not checked
		// here.
		if (graphIndex >= crystalballGroup.Count)
			return;

		// Keys come from the chart's enum name. For example, a chart named Sales reads
		// "chart.Sales.desc" and "chart.Sales.name".
		string desc = app.model.lang.GetTextValue("chart." + crystalballGroup[graphIndex].chart.ToString("g") + ".desc");

		string name = app.model.lang.GetTextValue("chart." + crystalballGroup[graphIndex].chart.ToString("g") + ".name");
		app.view.ui.modal.GetModal<CrystalBallModal>().GetComponentInChildren<CrystalBallView>().SetTitle(name);
		CrystalBallInfo cb_Info = app.view.ui.modal.GetModal<CrystalBallModal>().GetComponentInChildren<CrystalBallInfo>();

		cb_Info.SetDescription(desc);

		// The next tab button works only for charts that support filtering, and the filter frame
		// is closed for those that don't.
		cb_Info.Find<Button>("tabs.info.next").interactable = crystalballGroup[graphIndex].filter;

		if (!crystalballGroup[graphIndex].filter)
		{
			cb_Info.CloseFilterFrame();
		}
	}

	public void OnAction(string p_to)
	{
		// The prompt check is a substring test, so "Spell" matches every prompt that contains it.
		// Prompt matches come first, and spell charts are appended after them.
		crystalballGroup = vm.current.crystalSettings.FindAll(x => x.prompt.Contains(p_to));

		crystalballGroup.AddRange(ShowSpellChart());

		var main_diagram_icon = graphManager_s.Find<Image>("diagram_s.icon");
		var main_diagram_glow = graphManager_s.transform.Find("glow").GetComponent<Image>();
		

		// The icon always shows the first chart. The glow is switched off only when the list is
		// empty; otherwise the loop below decides it.
		if (crystalballGroup.Count > 0)
		{
			main_diagram_icon.enabled = true;
			main_diagram_icon.sprite = crystalballGroup[0].icon;
		}
		else
		{
			main_diagram_icon.enabled = false;
			main_diagram_glow.enabled = false;
		}

		//===New Help display==
		foreach (var item in crystalballGroup)
		{
			// A PlayerPrefs key per chart name records that the chart was seen. Only charts shown
			// for the first time turn the glow on.
			if (!PlayerPrefs.HasKey("crystallball." + item.name))
			{
				main_diagram_glow.enabled = true;
				PlayerPrefs.SetInt("crystallball." + item.name, 1);
			}
		}
	}

	/// <summary>
	/// Pads the group with copies of its first chart, right after it, so it leads with duplicateNum
	/// entries, e.g. 3 gives the first chart plus two copies. Zero or one adds nothing.
	/// </summary>
	public void OnAction(string p_to, int duplicateNum)
	{
		OnAction(p_to);

		if(crystalballGroup.Count == 0)
			return;

		for (int i = 0; i < duplicateNum - 1; i++)
		{
			// Inserting at index 1 keeps the original after the copies. For example, [A,B] with
			// duplicateNum 3 becomes [A,A,A,B].
			crystalballGroup.Insert(1, crystalballGroup[0]);
		}
	}

	public List<ChartAsset> ShowSpellChart()
	{
		List<ChartAsset> tmp = new List<ChartAsset>();
		foreach (JSONObject item in vm.player.activeSpells)
		{
			// The prompt is the spell name plus its selected option, such as "Pricing-2". This
			// matches the item_name and select_index fields that SpellController writes when a
			// self spell is cast.
			string promptString = item.GetField("item_name").str + "-" + item.GetField("select_index").n;
			tmp.AddRange(vm.current.crystalSettings.FindAll(x => x.prompt.Contains(promptString)));
		}

		return tmp;
	}

	public void DisplayChart()
	{
		// Opening the large view counts as seeing the new charts, so the glow is cleared here.
		graphManager_s.transform.Find("glow").GetComponent<Image>().enabled = false;
		graphManager_l.Load(crystalballGroup, "l");
	}
}
