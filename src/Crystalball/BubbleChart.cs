/*
 * Load reads a bubble CSV from Resources, and Plot must come after it. Plot takes the header keys
 * containing "_x", "_y" and "_z" as the three axes and groups the rows through
 * Utility.BubbleChart.ConvertRawData. It adds one hidden-line series per group, widens the axis
 * ranges to fit every point, and titles each axis with its key's text before the first underscore.
 * Each axis end is labelled from the two comma-separated words in the key's parentheses. SetZsize
 * then scales each drawn node by its bubble's z value.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using System.Text.RegularExpressions;
using thelab.core;
using Utility;

namespace Crystalball{
	public class BubbleChart : MonoBehaviour {
		

		public WMG_Axis_Graph mGraph;
		private CSVFile csvFile;

		public void Load(){
			mGraph = GetComponent<WMG_Axis_Graph> ();
			csvFile = new CSVFile (Resources.Load<TextAsset> ("Database/magitech-db - bubble").text);			
		}

		public void Plot(bool showHint){
			string[] keys = csvFile.keys;
			
			string axis1 = string.Empty;
			string axis2 = string.Empty;			
			string axis3 = string.Empty;			
			string[] axis1Labels = new string[2];
			string[] axis2Labels = new string[2];
			
			// When several keys share a marker, the last one wins. Each axis key needs an
			// underscore and a parenthesised pair, or the Substring and RetrieveLabel calls below
			// throw.
			foreach (string k in keys) {				
				if(k.IndexOf("_x") >= 0 ){
					axis1 = k;		
					axis1Labels = RetrieveLabel(k);		
				}
				
				if(k.IndexOf("_y") >= 0 ){
					axis2 = k;		
					axis2Labels = RetrieveLabel(k);		
				}

				if(k.IndexOf("_z") >= 0 ){
					axis3 = k;		
				}
			}
			
			List<List<Utility.BubbleChart.BubbleGroup>> bubbleData = Utility.BubbleChart.ConvertRawData (csvFile, axis1, axis2, axis3);
			mGraph.xAxis.AxisLabelSize = 20;
            mGraph.xAxis.SetLabelsUsingMaxMin = false;
            mGraph.yAxis.AxisLabelSize = 20;
            mGraph.yAxis.AxisMaxValue = 2f;
			mGraph.xAxis.AxisMaxValue = 2f;
            mGraph.yAxis.AxisMinValue = 0f;
			mGraph.xAxis.AxisMinValue = 0f;

			for (int i = 0; i < bubbleData.Count; i++) {
						WMG_Series mSeries = mGraph.addSeries();				
                        // Groups index PivotTable.colors, so there must be at least as many colors
                        // as groups. Each group needs a first bubble to name its series.
                        mSeries.pointColor = PivotTable.colors[i];
						mSeries.seriesName = bubbleData[i][0].name;
						mSeries.hideLines = true;
					
					foreach (Utility.BubbleChart.BubbleGroup group in bubbleData[i]) {
						mSeries.pointValues.Add(new Vector2(group.x, group.y));
						// The range starts at 0 to 2 and only grows: a point at x=3.5 lifts the x
						// maximum to 3.5, and one at y=-1 lowers the y minimum to -1.
						if(group.y > mGraph.yAxis.AxisMaxValue)
							mGraph.yAxis.AxisMaxValue = group.y;          
                            if(group.x > mGraph.xAxis.AxisMaxValue)
						mGraph.xAxis.AxisMaxValue = group.x;	
						if(group.y < mGraph.yAxis.AxisMinValue)
							mGraph.yAxis.AxisMinValue = group.y;          
                            if(group.x < mGraph.xAxis.AxisMinValue)
						mGraph.xAxis.AxisMinValue = group.x;			
					}
			}
			
			mGraph.yAxis.AxisTitleString = axis2.Substring(0,axis2.IndexOf("_"));
			mGraph.xAxis.AxisTitleString = axis1.Substring(0,axis1.IndexOf("_"));
			
            AddLabel(mGraph.yAxis, axis2Labels);
			AddLabel (mGraph.xAxis, axis1Labels);
			
		
			mGraph.axesType = WMG_Axis_Graph.axesTypes.I;

			if (showHint) {
				var hint = transform.FindChild ("hints").gameObject.FindObject ("Bubble");

				hint.SetActive (true);
			}

			SetZsize (bubbleData);
		}

		string[] RetrieveLabel(string labelS){
			string pattern = @"\((.*?)\)";
			Match match = Regex.Match (labelS, pattern);			
			
			// The non-greedy pattern takes only the first parenthesised part. For
			// "Price_x(Low,High)", the match "(Low,High)" loses its last and first characters and
			// splits into ["Low","High"].
			return match.Value.Remove(match.Value.Length-1).Remove(0,1).Split(new char[]{','});
		}
		
		void AddLabel(WMG_Axis axis, string[] labels){
			// With three ticks the labels come out as labels[0], an empty middle label and
			// labels[1], so labels needs at least two entries.
			axis.AxisNumTicks = 3;

            for (int i = 0; i < axis.AxisNumTicks; i++){                            
                if (i == 0) {
                    axis.axisLabels.Add (labels [0]);
                } else if (i == axis.AxisNumTicks - 1) {
                    axis.axisLabels.Add (labels [1]);
				} else {
                    axis.axisLabels.Add(string.Empty);
                }
			}
		}
		
		void SetZsize(List<List<Utility.BubbleChart.BubbleGroup>> bubbleData){
			for (int lines = 0; lines < mGraph.lineSeries.Count; lines++) {
				for (int nodes = 0; nodes < mGraph.lineSeries [lines].transform.FindChild ("nodeParent").childCount; nodes++) {
					Transform node = mGraph.lineSeries [lines].transform.FindChild ("nodeParent").GetChild (nodes);
					node.GetComponent<Image> ().raycastTarget = false;
					// Nodes pair with bubbles by series index and child order, so series must
					// follow bubbleData's order and node counts must match group sizes. A z of 30
					// doubles a node's scale and a z of 7.5 halves it; turning raycast off keeps
					// bubbles from catching pointer events.
					node.localScale *= (bubbleData [lines] [nodes].z / 15);
						}
			}
		}
	}
}
