/*
 * Drives a WMG axis graph from pivoted JSON rows. Load stores the rows, the graph component and a
 * private copy of the filter. Each public Plot or Set method then chooses which fields become
 * series, categories and values, sets the graph and axes types, and calls Plot. Plot builds a
 * PivotTable over the stored rows, passes each filter key that does not contain "options" to
 * PivotTable.Filter, turns on MR display when an "options-MR" key exists, and prepares the table.
 * Load must run before any plot, because the graph and the filter copy are only set there.
 */
namespace Crystalball
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine.UI;
	using Utility;
	using village.utility;

	public class DemandChart : MonoBehaviour
	{
		public Utility.PivotTable pivotTable;
		public List<JSONObject> pivotData = new List<JSONObject> ();

		public WMG_Axis_Graph wmgAxisGraph;

		string[] seriesSet = new string[] { };
		string[] categorySet = new string[] { };
		string[] dataSet = new string[] { };

		JSONObject filterObject = new JSONObject();
		List<WMG_Axis_Graph.graphTypes> graphTypeList = new List<WMG_Axis_Graph.graphTypes>{
			WMG_Axis_Graph.graphTypes.LINE,
			WMG_Axis_Graph.graphTypes.BAR
		};

		protected MagitechAsset selectAsset;
		protected Transform menuButtonGroup;
		protected VillageAsset villageAsset;

		/// <summary>
		/// Keeps a reference to the caller's list and a copy of its filter object, so SetField calls
		/// on the filter stay with this chart.
		/// </summary>
		public void Load(List<JSONObject> p_data, VillageAsset p_villageAsset, JSONObject p_filterObject){
			wmgAxisGraph = GetComponent<WMG_Axis_Graph>();
			pivotData = p_data;
			villageAsset = p_villageAsset;
			filterObject = new JSONObject(p_filterObject.ToString());
		}

		/// <summary>
		/// Builds a new PivotTable and resets it on each call, so only the stored rows and the
		/// filter copy carry state from one plot to the next.
		/// </summary>
		protected void Plot(string[] p_seriesSet, string[] p_categorySet, string[] p_dataSet){
			seriesSet = p_seriesSet; categorySet = p_categorySet; dataSet = p_dataSet;

			pivotTable = new Utility.PivotTable(wmgAxisGraph, pivotData);
			pivotTable.Reset ();

			if (filterObject.Count > 0){

				var keys = filterObject.keys;
				foreach (var key in keys){
					// Keys containing "options" are flags rather than field filters, so they are
					// skipped here and read separately below.
					if(key.Contains("options")) continue;					
					var field = filterObject.GetField(key);
					var str = field.str;	
					// Filter values are read as strings through field.str, and string.Empty is
					// passed as the third argument for every key.
					pivotTable.Filter(key,str,string.Empty);				
				}
			}

			// Only the presence of the key matters; its value is never read.
			if (filterObject.HasField("options-MR")) pivotTable.showMR = true;

			pivotTable.Prepare (categorySet, seriesSet, dataSet);
		}

		/// <summary>
		/// Draws profit per villager against price as bars. After plotting, it shifts each series'
		/// node parent 13 units left and, when showHint is set, shows the arrow hint and paints the
		/// bar at child index 4 yellow.
		/// </summary>
		public void PlotProfit(int p_round, bool showHint){
			seriesSet = new string[]{"Villager"};
			categorySet = new string[]{"Price"};
			dataSet = new string[]{"Profit"};
			// The arrow is looked up before plotting, so the "hints/arrow" child must exist under
			// this object even when showHint is false.
			var hintArrow = transform.FindChild("hints/arrow").GetComponent<Image>();

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.BAR;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
            wmgAxisGraph.autoAnimationsEnabled = false;
			wmgAxisGraph.autoUpdateBarWidthSpacing = 0.4f;

			Plot(seriesSet, categorySet, dataSet);

			// Runs once per series, so with several series the arrow is placed at the same spot
			// repeatedly and bar 4 of every series turns yellow.
			foreach(GameObject series in wmgAxisGraph.lineSeries){

				RectTransform nodeParent = series.transform.FindChild("nodeParent").GetComponent<RectTransform>();
				nodeParent.localPosition = new Vector3(nodeParent.localPosition.x-13f, nodeParent.localPosition.y, nodeParent.localPosition.z);

				// A first point whose x is 0 is reset to (0, 0), which also clears its y.
				if (series.GetComponent<WMG_Series>().pointValues[0].x == 0){
					series.GetComponent<WMG_Series>().pointValues[0] = Vector2.zero;
				}

				if (showHint) {
					int barIndex = 4;
					// Fixed position rather than one taken from the bar: (-198+400, -8+262) gives
					// (202, 254) in local units.
					Vector2 pos =  new Vector2(-198+400 ,-8+262);
					hintArrow.enabled = true;
					hintArrow.rectTransform.localPosition = pos;
					nodeParent.GetChild(barIndex).GetComponent<Image>().color = Color.yellow;
				} else {
					hintArrow.enabled = false;
				}

			}
		}

		/// <summary>
		/// Draws price against quantity per villager as lines. With showHint it activates the
		/// "Demand" child under "hints"; it never deactivates it, so a hint shown earlier stays
		/// visible.
		/// </summary>
		public void PlotDemandChart(int p_round, bool showHint){
			seriesSet = new string[]{"Villager"};
			categorySet = new string[]{"Quantity"};
			dataSet = new string[]{"Price"};
			var hint = transform.FindChild("hints").gameObject;
			var demandHint = UtilityGroup.FindObject(hint,"Demand");

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.LINE;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
			Plot(seriesSet, categorySet, dataSet);

			if (showHint) {
				demandHint.SetActive(true);
			}
		}

		/// <summary>
		/// Uses the same pivot as PlotDemandChart, but first sets the MR option so that Plot turns
		/// on pivotTable.showMR.
		/// </summary>
		public void PlotMarginal(int p_round){

			seriesSet = new string[]{ "Villager" };
			categorySet = new string[]{ "Quantity" };
			dataSet = new string[]{ "Price" };

			// Writes to this chart's copy of the filter, so the MR option also applies to every later
			// plot from this instance until the next Load.
			filterObject.SetField("options-MR", true);

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.LINE;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
			Plot(seriesSet, categorySet, dataSet);

		}

		/// <summary>
		/// Draws price against quantity grouped by Effect. It then sets linkPrefab to 1 on the
		/// first series only; First() throws if the pivot produced no series.
		/// </summary>
		public void PlotDemandShift(bool showHint){
			seriesSet = new string[]{ "Effect" };
			categorySet = new string[]{ "Quantity" };
			dataSet = new string[]{ "Price" };

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.LINE;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
			Plot(seriesSet, categorySet, dataSet);

			var series = wmgAxisGraph.lineSeries.First().GetComponent<WMG_Series>();
			series.linkPrefab = 1;

			if (showHint) {
			}
		}

		/// <summary>
		/// One line per race showing sales by round, with no changes after plotting.
		/// </summary>
		public void SetSegmentTrend(){

			categorySet = new string[]{"Round"};
			dataSet = new string[]{"Sale"};
			seriesSet = new string[]{"Race"};
			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.LINE;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;

			Plot(seriesSet, categorySet, dataSet);
		}

		public void SetCustomerTrend(){

			categorySet = new string[]{"Race"};
			dataSet = new string[]{"hat sales at market price"};
			seriesSet = new string[]{"Round"};
			var maxHeight = 200;

			// Adds a "Level" entry holding the village level as a string, so Plot passes it to
			// PivotTable.Filter. The entry stays in the filter copy for later plots from this
			// instance.
			filterObject.SetField("Level", villageAsset.level.ToString());
			Debug.Log(villageAsset.level);

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.BAR;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
			wmgAxisGraph.autoUpdateBarWidthSpacing = 0.4f;
            wmgAxisGraph.autoAnimationsEnabled = false;
			Plot(seriesSet, categorySet, dataSet);

			// Each series is set to compute and use its own x spacing, and x labels are then taken
			// from point groups.
			for(int i=0;i<wmgAxisGraph.lineSeries.Count;i++){
				var serie = wmgAxisGraph.lineSeries[i];
				var wms = serie.GetComponent<WMG_Series>();
				wms.AutoUpdateXDistBetween = true;
				wms.UseXDistBetweenToSpace = true;
			}

			wmgAxisGraph.useGroups = true;
			wmgAxisGraph.xAxis.LabelType = WMG_Axis.labelTypes.LABELS_FROM_POINT_GROUPS;

		}

		public void CustomerComparison(){
			seriesSet = new string[] {"Product"};
			categorySet = new string[]{"Race"};
			dataSet = new string[]{"Purchase Probability"};

			wmgAxisGraph.graphType = WMG_Axis_Graph.graphTypes.BAR;
			wmgAxisGraph.axesType = WMG_Axis_Graph.axesTypes.ZERO_AXIS_X_AND_Y;
            wmgAxisGraph.autoUpdateBarWidthSpacing = 0.4f;
            wmgAxisGraph.autoAnimationsEnabled = false;
            Plot(seriesSet, categorySet, dataSet);

            foreach (var serie in wmgAxisGraph.lineSeries)
            {
                var wms = serie.GetComponent<WMG_Series>();
                wms.AutoUpdateXDistBetween = true;
            }

			// Replaces the graph's groups with exactly these two names, which become the x-axis
			// labels through LABELS_FROM_POINT_GROUPS.
			var groups = new List<string>{ "Human", "Orc" };
			wmgAxisGraph.useGroups = true;
			wmgAxisGraph.groups.Clear();
			wmgAxisGraph.groups.AddRange(groups);

			wmgAxisGraph.xAxis.LabelType = WMG_Axis.labelTypes.LABELS_FROM_POINT_GROUPS;

		}

	}
}
