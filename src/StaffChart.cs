/*
 * Plots two line series, Demand and Labor Capacity, from the staffAna CSV. Load reads the file and
 * the graph component, and Plot must follow it. Each series gets one point per row, with the row
 * index as x and that column's integer as y. The axes are fixed at 3 for x and 450 for y with four
 * ticks each, and each series takes its colour from PivotTable.colors by position.
 */
using UnityEngine;
using UnityEngine.UI;
using thelab.core;
using Utility;

public class StaffChart : MonoBehaviour {
	private CSVFile csvFile;
	private WMG_Axis_Graph mWMGAxisGraph;
	private bool showHints;

	public void Load(bool p_showHints){
		var file = Resources.Load<TextAsset>("Database/magitech-db - staffAna");
		csvFile = new CSVFile(file.text);

		mWMGAxisGraph = GetComponent<WMG_Axis_Graph>();
		showHints = p_showHints;
	}

	public void Plot(){
		
		mWMGAxisGraph.yAxis.AxisMaxValue = 450f;
		mWMGAxisGraph.xAxis.AxisMaxValue = 3f;

		mWMGAxisGraph.xAxis.AxisTitleString = "# of Labor";
		mWMGAxisGraph.yAxis.AxisTitleString = "Demand - Capacity ";
		mWMGAxisGraph.yAxis.SetLabelsUsingMaxMin = true;

		var dataList = new string[]{ "Demand", "Labor Capacity"};

		for (var j = 0; j < dataList.Length; j++){
			var data = dataList[j];
			var series = mWMGAxisGraph.addSeries();
			series.lineColor = PivotTable.colors[j];
			series.pointColor = PivotTable.colors[j];
			series.seriesName = data;
			if (j == 1){
				// Only the second series, Labor Capacity, gets linkPrefab set to 1.
				series.linkPrefab = 1;
			}
			// The row index is used as x, so four rows fill x from 0 to 3, matching the fixed x
			// max.
			for (int i = 0; i < csvFile.length; ++i){
				var count = csvFile.Get<int>(i, data);
				series.pointValues.Add(new Vector2(i, count)); 
			}
		}
		mWMGAxisGraph.xAxis.AxisNumTicks = 4;
		mWMGAxisGraph.yAxis.AxisNumTicks = 4;
	}
}
