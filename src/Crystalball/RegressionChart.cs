/*
 * Draws one action's regression data from a CSV as points together with a fitted line. Load reads
 * the X1 and Y columns named after the action into points. Plot adds a line series and a
 * points-only series, sizes both axes, and draws the line by evaluating
 * LinearRegression.GetFormula at x = 0 and at the largest x. BeautifyAxisLabel then rounds the y
 * axis to tidy steps. Refresh clears the groups and deletes as many series as the graph holds.
 */
namespace Crystalball
{
	using thelab.core;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using Utility;

	public class RegressionChart : MonoBehaviour
	{
		private CSVFile csvFile;
		private WMG_Axis_Graph mWMGAxisGraph;
		private bool showHints;

		public void Load(string Actionname, bool p_showHints)
		{
			var file = Resources.Load<TextAsset>("Database/magitech-db - regression");
			var csv = new CSVFile(file.text);
			var data = GetVectorList(csv, Actionname);

			mWMGAxisGraph = GetComponent<WMG_Axis_Graph>();
			showHints = p_showHints;

			// With no rows, nothing is plotted and no series are added.
			if (data.Count > 0){
				Plot(data, Actionname);
			}
		}

		public void Plot(List<Vector2> data, string spellName){
			var lineSerie = mWMGAxisGraph.addSeries();
			lineSerie.lineColor = new Color32(52, 152, 219, 255);
			// Alpha 0 hides this series' points, and below it hides the data series' line, so one
			// series shows only the line and the other only the dots.
			lineSerie.pointColor = new Color32(52, 152, 219, 0);
			lineSerie.seriesName = "Regression line";

			var dataSerie = mWMGAxisGraph.addSeries();
			dataSerie.lineColor = new Color32(39, 174, 96, 0);
			dataSerie.pointColor = new Color32(39, 174, 96, 255);
			dataSerie.seriesName = "Data";
			dataSerie.hideLines = true;
			dataSerie.UseXDistBetweenToSpace = false;

			for (int i = 0; i < data.Count; i++){
				dataSerie.pointValues.Add(data[i]);
			}

			var vectorData = Vector2ToFloat(data);
			//Set graph attribute

			mWMGAxisGraph.yAxis.AxisMaxValue = 100;
			// These y settings are overwritten by BeautifyAxisLabel, which recomputes the max and
			// the tick count from the range.
			mWMGAxisGraph.yAxis.AxisNumTicks = vectorData[1].Count;

			mWMGAxisGraph.xAxis.AxisMaxValue = vectorData[0].Max();
			// One x tick per whole unit from 0: a largest x of 4.7 gives an axis max of 4.7 and
			// (int)4.7+1 = 5 ticks.
			mWMGAxisGraph.xAxis.AxisNumTicks = (int) vectorData[0].Max()+1;

			var minValue = vectorData[0].Min();
			var maxValue = vectorData[0].Max();
			var f = LinearRegression.GetFormula (data);

			mWMGAxisGraph.xAxis.AxisTitleString = "Spell frequency";
			mWMGAxisGraph.yAxis.AxisTitleString = "Sales Increase";

			mWMGAxisGraph.graphTitleString = spellName;

			// The line runs from x = 0, not from the smallest x, to the largest x.
			lineSerie.pointValues.Add (new Vector2 (0, f(0)));
			lineSerie.pointValues.Add (new Vector2 (maxValue, f(maxValue)));

			BeautifyAxisLabel(mWMGAxisGraph.yAxis);

			if (showHints) {
				var hint = UtilityGroup.FindObject(transform.FindChild("hints").gameObject,"Regression-"+spellName);
				hint.SetActive(true);
			}
		}

		/// <summary>
		/// Builds one point per CSV row from the columns "X1 - " and "Y - " followed by the element
		/// name; every row must have both columns.
		/// </summary>
		List<Vector2> GetVectorList(CSVFile csv, string element){
			var vector = new List<Vector2>();
			for (var i = 0; i < csv.length; ++i){
				vector.Add(new Vector2(csv.Get<float>(i, "X1 - "+element), csv.Get<float>(i, "Y - "+element)));
			}
			return vector;
		}

		List<Vector2> FloatToVector2(List<float> x, List<float> y){
			var vector = new List<Vector2>();
			for (var i = 0; i < x.Count; i++){
				vector.Add(new Vector2(x[i], y[i]));
			}
			return vector;
		}

		List<float>[] Vector2ToFloat(List<Vector2> vector){
			var output = new List<float>[2];
			List<float> x = new List<float>();
			List<float> y = new List<float>();
			foreach (var v in vector){
				x.Add(v.x);
				y.Add(v.y);
			}
			output[0] = x; output[1] = y;
			return output;
		}
		// Clean up
		public void Refresh(WMG_Axis_Graph mWMGAxisGraph)
		{
			var count = mWMGAxisGraph.lineSeries.Count;
			mWMGAxisGraph.groups.Clear();
			for (var j = 0; j < count; j++)
			{
				mWMGAxisGraph.deleteSeries();
			}
		}

		/// <summary>
		/// Rewrites an axis's labels as evenly spaced, rounded steps. The step is a tenth of the
		/// range, rounded up by UtilityGroup.RoundUp when below 50 and by RoundHundredUp otherwise.
		/// The max is then raised to the first multiple of the step that reaches the old max.
		/// </summary>
		public void BeautifyAxisLabel(WMG_Axis axis){
			axis.axisLabels.Clear();

			float maxValue = axis.AxisMaxValue;
			float minValue = axis.AxisMinValue;
			var tempSteps = minValue;
			var maxMinDifferenceValue = maxValue - minValue;

			//calculate step gaps to beautify
			const int labelCount = 10;

			// The cast truncates: a range from 0 to 100 gives a step of 10 before rounding.
			var stepGaps =(int) (maxMinDifferenceValue / labelCount);
			if (stepGaps < 50) {
				stepGaps = UtilityGroup.RoundUp(stepGaps);
			} else {
				stepGaps = UtilityGroup.RoundHundredUp(stepGaps);
			}

			// this round up the max value appropriately with rounded stepgaps value
			var count = 0;
			var roundedValue = 0;
			// Steps are counted up from 0, not from the axis minimum. With a step of 10 and a max
			// of 100 the loop stops at count 10, giving a max of 100 and 11 ticks.
			while (true){
				count++;
				roundedValue += stepGaps;
				if (roundedValue >= maxValue){
					break;
				}
			}

			maxValue = axis.AxisMaxValue = count * stepGaps;
			axis.AxisNumTicks = count+1;


			// The first label is the min and the last is the new max; the labels between are the
			// min plus one step each, for example 0, 10, …, 90, 100.
			for (var i = 0; i < axis.AxisNumTicks; ++i){
				if (i == 0){
					axis.axisLabels.Add(minValue.ToString());
					continue;
				}else if (i == axis.AxisNumTicks-1){
					axis.axisLabels.Add(maxValue.ToString());
					continue;
				}
				tempSteps += stepGaps;
				axis.axisLabels.Add(tempSteps.ToString());
			}
		}
	}
}
