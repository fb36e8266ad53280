/*
 * Shows CSV data as a table. Load reads the named CSV under Database, fetches the cell and column
 * prefabs, keeps the row-title column and the requested columns, and calls SetRow. SetRow rebuilds
 * the side labels from the row-title column, then calls SetSideColumn, which clears the content
 * and adds one column per requested name. Each column is headed by its name and has one cell per
 * CSV row. Every requested name must be a column in the CSV.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using thelab.core;
using Utility;

public class StatisticsChart : MonoBehaviour {
	private CSVFile csvFile;
	private WMG_Axis_Graph mWMGAxisGraph;
	private bool showHints;
	private GameObject stateCellPrefab;
	private GameObject stateColumnPrefab;
	private string rowTitle;
	private string[] columns;

	public void Load(bool p_showHints, string p_rowTitle, string[] p_columns, string csvPath){
		var file = Resources.Load<TextAsset>("Database/magitech-db - "+csvPath);
		stateCellPrefab = Resources.Load<GameObject>("Prefab/CrystalBall/state_cell");
		stateColumnPrefab = Resources.Load<GameObject>("Prefab/CrystalBall/state_column");
		csvFile = new CSVFile(file.text);

		mWMGAxisGraph = GetComponent<WMG_Axis_Graph>();
		rowTitle = p_rowTitle;
		columns = p_columns;
		showHints = p_showHints;
		SetRow();
	}

	public void SetRow(){
		var content = transform.Find("content");
		var side = transform.Find("side");

		var fields = new List<string>();
		for (var i = 0; i < csvFile.length; ++i){
			fields.Add(csvFile.Get<string>(i, rowTitle));
		}
		// The first side child is the row template and is kept, so it sits above the new rows; rows
		// of an earlier call are dropped.
		var cell = side.GetChild(0).gameObject;
		// Counts down so that removing a child does not shift indexes still to be visited.
		// SetParent(null) detaches the row at once, because Destroy only takes effect at the end
		// of the frame.
		for (var i = side.childCount - 1; i > 0; --i){
			var row = side.GetChild(i);
			row.SetParent(null);
			Destroy(row.gameObject);
		}
		foreach (var field in fields){
			var newRow = UtilityGroup.CreateObjectToParent(side, cell);
			newRow.transform.FindChild("field").GetComponent<Text>().text = field;
		}
		SetSideColumn();
	}

	public void SetSideColumn(){
		var content = transform.Find("content");
		var grid = transform.Find("side").GetComponent<GridLayoutGroup>();
		UtilityGroup.ClearChildObject(content);

		for (var i = 0; i < columns.Length; ++i){
			var col = columns[i];
			var column = UtilityGroup.CreateObjectToParent(content,stateColumnPrefab);
			// The header cell comes first, so each column holds one cell more than there are CSV
			// rows; this matches the template row kept at the top of the side.
			UtilityGroup.CreateObjectToParent(column.transform, stateCellPrefab).GetComponentInChildren<Text>().text = col;

			for (var j = 0; j < csvFile.length; ++j){
				var cellText = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				cellText.text = csvFile.Get<string>(j, col);
			}
		}
	}
}
