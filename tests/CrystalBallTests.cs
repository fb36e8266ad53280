// The crystal ball's forecast charts: opened in a match through the start's commands, then
// the rules they rest on (the charts each action shows, pivot table).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using Xunit;

public class CrystalBallTests
{
	/// <summary>
	/// Prefix for the in-match HUD paths that the click commands take.
	/// </summary>
	const string G = "view.ui.main.game.";
	const string Chart = "view.ui.modal.crystalball.layer.crystal_chart.";
	/// <summary>
	/// Each direct child of Content is one chart, and Open walks them in order.
	/// </summary>
	const string Content = Chart + "view.Scroll_View.Viewport.Content";

	/// <summary>A match at Crossroads (level 5, every chart), the levels before it cleared; round 1 in play.</summary>
	static MagiTech Match()
	{
		// The prefs are set after Start and before the first click, so the campaign picks up the
		// username and a record with villages 1 to 4 at one star, which is stored Base64-encoded
		// as the game expects.
		Game.Start("menu");
		PlayerPrefs.SetString("username", "Alice");
		PlayerPrefs.SetString("gameRecord", UtilityGroup.Base64Encode("{\"village1\":{\"star\":1},\"village2\":{\"star\":1},\"village3\":{\"star\":1},\"village4\":{\"star\":1}}"));
		return Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2", "click view.ui.main.level_map.plain.nodes.5.circle village.node", "wait 1",
			"click view.ui.scout.enter village.enter", "wait 1", "click view.ui.main.enter.start village-enter.start", "wait 12");
	}

	static string Points(WMG_Series p_series)
	{
		// Invariant culture keeps decimals as dots on any machine, so a point prints as (2,18.5)
		// and never (2,18,5).
		return string.Join(" ", p_series.pointValues.Select(p => "(" + p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture) + ")"));
	}

	/// <summary>Opens the crystal ball, reads every chart (its series, or a table's cells), and optionally closes it.</summary>
	static List<string> Open(bool p_close = true)
	{
		Game.Run("click " + G + "crystalball game-hud.crystal-ball", "wait 1");
		var lines = new List<string>();
		// Every line starts with the chart's name, so tests can match on strings such as "Marginal
		// MC: (0,3) (10,3)".
		foreach (Transform chart in Boot.Scenes.Resolve(Content).transform)
		{
			foreach (WMG_Series series in chart.GetComponentsInChildren<WMG_Series>())
				lines.Add(chart.name + " " + series.seriesName + ": " + Points(series));
			// Text cells are joined by commas in hierarchy order; a chart with no Text gives an
			// empty string and adds no table line.
			string cells = string.Join(",", chart.GetComponentsInChildren<Text>().Select(t => t.text));
			if (cells.Length > 0)
				lines.Add(chart.name + " table: " + cells);
		}
		// With false the modal stays open, so the test can click inside it but must close it
		// itself.
		if (p_close)
			Game.Run("click view.ui.modal.crystalball.close modal.close");
		return lines;
	}

	[Fact]
	public void CrystalBallInAMatchHandsEveryChartItsData()
	{
		var app = Match();
		// The glow is on before the ball is opened and off once it has been opened.
		Assert.True(app.view.ui.village.game.crystalball.Find<Image>("glow").enabled);
		var main = Open(false);
		Assert.False(app.view.ui.village.game.crystalball.Find<Image>("glow").enabled);
		Assert.Contains("Demand Human townsfolk: (1,14) (2,13) (3,12) (5,10) (6,9) (7,8) (8,6)", main);
		// The product filter, the title and description of the centred chart, the library page.
		Game.Run("click " + Chart + "side.tabs.filter.grid.Potion", "wait 1");
		Assert.Equal("(1,20) (2,18.5) (3,17) (4,15.5) (5,14) (7,11) (8,9.5) (9,8)", Points(Boot.Scenes.Resolve(Content + ".Demand.Series0").GetComponent<WMG_Series>()));
		// Dragging the scroll view 400 to the left brings the next chart, IncomeStatement, to the
		// centre, and its title and description follow.
		Game.Run("drag " + Chart + "view.Scroll_View crystalball.scroll -400 0", "wait 2");
		Assert.Equal(app.model.lang.GetTextValue("chart.IncomeStatement.name"), Boot.Scenes.Resolve(Chart + "view.Scroll_View.title").GetComponent<Text>().text);
		Assert.Equal(app.model.lang.GetTextValue("chart.IncomeStatement.desc"), Boot.Scenes.Resolve(Chart + "side.tabs.info.description").GetComponent<Text>().text);
		// Clicking a chart opens the library page, which becomes visible (alpha 1) on that chart's
		// entry.
		Game.Run("click " + Content + ".Marginal crystalball.changeTab");
		Assert.Equal(1, Boot.Scenes.Resolve("view.ui.modal.crystalball.layer.library").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(app.model.lang.GetTextValue("chart.Marginal.name"), Boot.Scenes.Resolve("view.ui.modal.crystalball.layer.library.frame.frame1.title.field").GetComponent<Text>().text);
		// Open(false) left the modal open, so the test closes it here.
		Game.Run("click view.ui.modal.crystalball.close modal.close");
	}

	[Fact]
	public void EachActionShowsItsChartsBuiltFromTheMatch()
	{
		var app = Match();
		var ctrl = app.controller.game.village.crystalballCtrl;
		var main = Open();
		Assert.Contains("Marginal Human townsfolk MR: (2,12) (3,10) (5,7) (6,4) (7,2) (8,-8)", main);
		Assert.Contains("Marginal MC: (0,3) (10,3)", main);
		Assert.Contains("DemandTrend 1: (1,14) (2,10)", main);
		Assert.Contains("IncomeStatement table: Round 1,0,0,15,10,25,-25,Revenue,Direct Mateirals,Direct Labour,Overhead,Total Cost,Profit Margin", main);

		// The factory modal is opened first, so the next Open shows the charts of the produce
		// action.
		Game.Run("click " + G + "content.buttons.factory modal.factory");
		var produce = Open();
		Game.Run("click view.ui.modal.factory.close modal.close", "click " + G + "content.buttons.spells.items.sp-hire spell.cast");
		var hire = Open();
		// With Hire cast, its chart joins those of the next action, after one Regression per Promotion action.
		Game.Run("call view.ui.modal.spell VillageGameSpellModal.Apply", "drop " + G + "villagers.customer.0 spell.customer " + G + "content.buttons.spells.items.sp-promotion");
		var promotion = Open();
		Game.Run("click view.ui.modal.spell.close modal.close");
		// What the village's event modal and a Differentiation drop ask for.
		ctrl.OnAction("Event");
		var evt = Open();
		ctrl.OnAction("Differentiation", 2);
		var differentiation = Open();

		// The lists were captured when each Open ran, so these checks see each action's charts as
		// they were then, whatever came after.
		Assert.Contains("Profit Human townsfolk: (5,24) (6,24) (7,29.5) (8,35) (9,35) (10,35) (11,31) (12,27) (13,19) (14,11)", produce);
		Assert.Contains("ProductComparison table: Cost,3,5,8,Price,9,14,22,Margin,6,9,14,Shelf life,2,3,4,Hat,Potion,Wand", produce);
		Assert.Contains("StaffAnalysis Labor Capacity: (0,0) (1,150) (2,300) (3,450)", hire);
		Assert.Contains("LaborComparison table: Full time,5,3,5,Temp worker,3,1,5,Salary,Rounds,Capacity", hire);
		// Each Regression chart gives two lines, the fitted line and then the data, and the
		// Promotion action gives two such charts ahead of the Hire table. The float endpoints are
		// compared as their invariant text.
		Assert.Equal(new[] { "Regression Regression line: (0,2.047619) (5,50.61905)", "Regression Data: (0,2) (1,12) (2,20) (3,33) (4,41) (5,50)",
			"Regression Regression line: (0,5.1904764) (5,87.4762)", "Regression Data: (0,5) (1,22) (2,38) (3,55) (4,70) (5,88)" }, promotion.Take(4));
		Assert.StartsWith("LaborComparison table:", promotion[4]);
		Assert.Contains("DemandShift Old: (1,14) (2,13) (3,11.5) (5,9.5) (6,7) (7,8) (8,5.5)", evt);
		Assert.Contains("SegmentTrend Human: (1,10) (2,14) (3,17)", evt);
		Assert.Contains("Bubble Orc: (0.8,1.6) (1.7,1.4)", differentiation);
		Assert.Contains("CustomerComparison Hat: (1,0.6) (2,0.7)", differentiation);
	}

	static IEnumerable<string> SeriesNames(WMG_Axis_Graph p_graph)
	{
		return p_graph.lineSeries.Select(s => s.GetComponent<WMG_Series>().seriesName);
	}

	[Fact]
	public void ChartsOfOneLoadKeepTheirOwnFilters()
	{
		var app = Match();
		var village = app.model.game.village.current;
		// The modal is left open so the chart objects exist under Content when Load fills them.
		Open(false);
		// Marginal sets its MR option, and Demand its Effect, on the filter the charts are loaded with.
		app.controller.game.village.crystalballCtrl.graphManager_l.Load(new List<ChartAsset> { village.GetCrystalballByEnum(Crystalball.CrystalBallView.Chart.Marginal),
			village.GetCrystalballByEnum(Crystalball.CrystalBallView.Chart.Demand), village.GetCrystalballByEnum(Crystalball.CrystalBallView.Chart.DemandShift) }, "l");
		// Each chart keeps the series its own option asks for, even though all three were loaded
		// together under one filter.
		Assert.Equal(new[] { "Human townsfolk", "Orc traders" }, SeriesNames(Boot.Scenes.Resolve(Content + ".Demand").GetComponent<WMG_Axis_Graph>()));
		Assert.Equal(new[] { "Old", "New" }, SeriesNames(Boot.Scenes.Resolve(Content + ".DemandShift").GetComponent<WMG_Axis_Graph>()));
		Game.Run("click view.ui.modal.crystalball.close modal.close");
	}

	static WMG_Axis_Graph Graph()
	{
		// A bare graph on a new GameObject outside any scene, so each PivotTable test needs no
		// match.
		return new GameObject("graph").AddComponent<WMG_Axis_Graph>();
	}

	static JSONObject Row(string p_villager, float p_quantity, float p_price, string p_product)
	{
		// Builds one row as JSON text; for example Row("A", 1, 10, "Hat") gives
		// {"Villager":"A","Quantity":1,"Price":10,"Product":"Hat"}.
		return new JSONObject("{\"Villager\":\"" + p_villager + "\",\"Quantity\":" + p_quantity + ",\"Price\":" + p_price + ",\"Product\":\"" + p_product + "\"}");
	}

	[Fact]
	public void PivotTableAveragesByCategoryFillsGapsAndFiltersTogether()
	{
		Host.Reset();
		var graph = Graph();
		var rows = new List<JSONObject> { Row("A", 1, 10, "Hat"), Row("A", 1, 14, "Hat"), Row("B", 2, 8, "Hat"), Row("A", 3, 6, "Potion") };
		var table = new PivotTable(graph, rows);
		table.Reset();
		table.Filter("Product", "Hat", string.Empty);
		// Trace: the Hat filter keeps the first three rows. A at quantity 1 averages 10 and 14 to
		// 12 and has no row at 2, so it takes 12 there. B has only 8, at quantity 2, so quantity 1
		// takes 8.
		table.Prepare(new[] { "Quantity" }, new[] { "Villager" }, new[] { "Price" });
		// Series per villager, x per quantity, y the average price; a missing point takes its neighbour's value.
		Assert.Equal(new[] { "A", "B" }, graph.lineSeries.Select(s => s.GetComponent<WMG_Series>().seriesName));
		Assert.Equal("(1,12) (2,12)", Points(graph.lineSeries[0].GetComponent<WMG_Series>()));
		Assert.Equal("(1,8) (2,8)", Points(graph.lineSeries[1].GetComponent<WMG_Series>()));
		Assert.Equal(new[] { "1", "2" }, graph.groups);

		table.Reset();
		table.Filter("Product", "Hat", string.Empty);
		table.Filter("Villager", "A", string.Empty);
		// After Product Hat and Villager A, only rows 0 and 1 pass both filters.
		Assert.Equal(new[] { 0, 1 }, table.filterLineIndex);
		table.Filter("Effect", "New", string.Empty);
		// No row has an Effect key, so that filter leaves no row at all.
		Assert.Empty(table.filterLineIndex);
	}

	[Fact]
	public void PivotTableWithoutCategoriesCountsAndAveragesTheRows()
	{
		Host.Reset();
		var graph = Graph();
		var table = new PivotTable(graph, new List<JSONObject> { Row("A", 1, 10, "Hat"), Row("B", 2, 8, "Hat"), Row("A", 3, 6, "Hat") });
		table.Reset();
		table.Prepare(new string[0], new string[0], new[] { "Price" });
		// With no categories all three rows fall in one point at x 1: (10 + 8 + 6) / 3 = 8.
		Assert.Equal("(1,8)", Points(graph.lineSeries[0].GetComponent<WMG_Series>()));
		table.Reset();
		table.currentAction = PivotTable.Action.Count;
		table.Prepare(new string[0], new string[0], new[] { "Villager" });
		// Count ignores the values and counts the rows, 3.
		Assert.Equal("(1,3)", Points(graph.lineSeries[0].GetComponent<WMG_Series>()));
	}

	[Fact]
	public void PivotTableByCategoryLabelsItsPointsAndTakesAnyKeys()
	{
		Host.Reset();
		var graph = Graph();
		var table = new PivotTable(graph, new List<JSONObject> { Row("A", 1, 10, "Potion"), Row("B", 2, 8, "Hat"), Row("A", 2.5f, 6, "Wand") });
		table.Reset();
		table.Prepare(new[] { "Product" }, new string[0], new[] { "Price", "Quantity" });
		// Text categories in sorted order, each series led by its own first value.
		Assert.Equal(new[] { "Hat", "Potion", "Wand" }, graph.groups);
		// This is the Quantity series, by product: Hat 2, Potion 1, Wand 2.5 at x 0, 1 and 2, led
		// by a copy of its first value, (0,2).
		Assert.Equal("(0,2) (0,2) (1,1) (2,2.5)", Points(graph.lineSeries[1].GetComponent<WMG_Series>()));
		table.Reset();
		table.Prepare(new[] { "Quantity" }, new string[0], new[] { "Price" });
		// Numeric x keeps the quantities themselves, 1, 2 and 2.5, in place of category indexes.
		Assert.Equal("(0,10) (1,10) (2,8) (2.5,6)", Points(graph.lineSeries[0].GetComponent<WMG_Series>()));
		// Filtered down to no rows: an empty chart.
		table.Reset();
		table.Filter("Product", "Sword", string.Empty);
		table.Prepare(new[] { "Product" }, new string[0], new[] { "Price" });
		Assert.Empty(graph.groups);
	}

	[Fact]
	public void PivotTableSeriesOfOnePointKeepAZeroAndGetMarginalRevenue()
	{
		Host.Reset();
		var graph = Graph();
		var row = Row("A", 1, 10, "Hat");
		row.AddField("Cost", 3);
		var table = new PivotTable(graph, new List<JSONObject> { row, Row("B", 2, 0, "Hat") });
		table.Reset();
		table.showMR = true;
		table.Prepare(new string[0], new[] { "Villager" }, new[] { "Price" });
		Assert.Equal(new[] { "A", "B", "A MR", "B MR", "MC" }, SeriesNames(graph));
		// B's only row has price 0, and its single point keeps that zero at x 1.
		Assert.Equal("(1,0)", Points(graph.lineSeries[1].GetComponent<WMG_Series>()));
	}

	[Theory]
	[InlineData(0, 87, 90, "0,10,20,30,40,50,60,70,80,90")]
	[InlineData(0, 1200, 1200, "0,200,400,600,800,1000,1200")]
	public void AxisLabelsStepByARoundedTenthOfTheRange(float p_min, float p_max, float p_end, string p_labels)
	{
		Host.Reset();
		var graph = Graph();
		var axis = graph.yAxis;
		axis.AxisMinValue = p_min;
		axis.AxisMaxValue = p_max;
		// Example: 0 to 87 has a tenth of 8.7, so the labels step by 10, the max rises to 90, and
		// there are ten labels. 0 to 1200 steps by 200 and gives seven labels.
		new PivotTable(graph, new List<JSONObject>()).BeautifyXYLabel(axis);
		Assert.Equal(p_end, axis.AxisMaxValue);
		Assert.Equal(p_labels, string.Join(",", axis.axisLabels));
		// There is one tick per label.
		Assert.Equal(axis.axisLabels.Count, axis.AxisNumTicks);
	}

}
