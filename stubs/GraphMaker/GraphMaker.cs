// Stand-in for Graph Maker's WMG_* chart components: nothing is drawn. The graph keeps what the
// game sets (series with their points, names and colours; axes with range, ticks, labels and
// titles; groups; graph and axes type) so it can be read back. Each series is a child object
// "Series<n>" with a WMG_Series and a child "nodeParent"; Refresh (and every frame) keeps one child
// object "Node<i>" with an Image under nodeParent per point, where Graph Maker puts its nodes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WMG_List<T> : List<T>
{
}

public class WMG_Axis : MonoBehaviour
{
	public enum labelTypes { ticks, LABELS_FROM_POINT_GROUPS }

	public float AxisMinValue;
	public float AxisMaxValue = 20;
	public int AxisNumTicks = 5;
	public int AxisLabelSize = 14;
	public string AxisTitleString = "";
	public bool SetLabelsUsingMaxMin = true;
	public labelTypes LabelType = labelTypes.ticks;
	public WMG_List<string> axisLabels = new WMG_List<string>();
}

public class WMG_Series : MonoBehaviour
{
	public string seriesName = "";
	public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
	public Color pointColor = Color.white;
	public Color lineColor = Color.white;
	public bool hideLines;
	public int pointPrefab;
	public int linkPrefab;
	public bool AutoUpdateXDistBetween;
	public bool UseXDistBetweenToSpace;
}

public class WMG_Axis_Graph : MonoBehaviour
{
	public enum graphTypes { LINE, BAR }
	public enum axesTypes { I, ZERO_AXIS_X_AND_Y }

	public graphTypes graphType = graphTypes.LINE;
	public axesTypes axesType = axesTypes.ZERO_AXIS_X_AND_Y;
	public string graphTitleString = "";
	public bool useGroups;
	public bool autoAnimationsEnabled = true;
	public float autoUpdateBarWidthSpacing = 0.3f;
	public WMG_List<string> groups = new WMG_List<string>();
	public List<GameObject> lineSeries = new List<GameObject>();

	[SerializeField] WMG_Axis m_xAxis;
	[SerializeField] WMG_Axis m_yAxis;

	public WMG_Axis xAxis
	{
		get { if (m_xAxis == null) m_xAxis = NewAxis("xAxis"); return m_xAxis; }
		set { m_xAxis = value; }
	}

	public WMG_Axis yAxis
	{
		get { if (m_yAxis == null) m_yAxis = NewAxis("yAxis"); return m_yAxis; }
		set { m_yAxis = value; }
	}

	WMG_Axis NewAxis(string p_name)
	{
		var axis = new GameObject(p_name);
		axis.transform.SetParent(transform, false);
		return axis.AddComponent<WMG_Axis>();
	}

	/// <summary>Adds an empty series at the end of lineSeries.</summary>
	public WMG_Series addSeries()
	{
		var series = new GameObject("Series" + lineSeries.Count);
		series.transform.SetParent(transform, false);
		new GameObject("nodeParent").transform.SetParent(series.transform, false);
		lineSeries.Add(series);
		return series.AddComponent<WMG_Series>();
	}

	/// <summary>Removes the last series.</summary>
	public void deleteSeries()
	{
		if (lineSeries.Count == 0) return;
		var last = lineSeries[lineSeries.Count - 1];
		lineSeries.RemoveAt(lineSeries.Count - 1);
		Destroy(last);
	}

	/// <summary>Brings the node objects of every series in line with its points.</summary>
	public void Refresh()
	{
		foreach (var series in lineSeries)
		{
			if (series == null) continue;
			var points = series.GetComponent<WMG_Series>().pointValues;
			var nodes = series.transform.Find("nodeParent");
			for (int i = nodes.childCount; i < points.Count; i++)
			{
				var node = new GameObject("Node" + i);
				node.transform.SetParent(nodes, false);
				node.AddComponent<Image>();
			}
			for (int i = nodes.childCount - 1; i >= points.Count; i--)
			{
				var node = nodes.GetChild(i);
				node.SetParent(null, false);
				Destroy(node.gameObject);
			}
		}
	}

	void Update()
	{
		Refresh();
	}
}
