/*
 * Builds a per-round income statement as a table. Load fetches the cell and column prefabs, keeps
 * the village model and calls SetRow. SetRow appends one side row per statement line and then
 * calls SetSideColumn. SetSideColumn clears the content and fills one column per round from the
 * player's records. Total cost and profit margin are computed by parsing numbers back out of the
 * text just written into the cells.
 */
namespace Crystalball
{
	using UnityEngine;
	using village.utility;
	using UnityEngine.UI;
	using Utility;

	public class IncomeState : MonoBehaviour
	{
		private GameObject stateCellPrefab;
		private GameObject stateColumnPrefab;
		private VillageModel vm;

		public void Load(VillageModel p_vm)
		{
			stateCellPrefab = Resources.Load<GameObject>("Prefab/CrystalBall/state_cell");
			stateColumnPrefab = Resources.Load<GameObject>("Prefab/CrystalBall/state_column");
			vm = p_vm;
			SetRow();
		}

		public void SetRow(){
			var fields = new string[]{
				"Revenue", "Direct Mateirals", "Direct Labour", "Overhead", "Total Cost", "Profit Margin"
			};
			var content = transform.Find("content");
			var side = transform.Find("side");
			// The first side child is the template; it is cloned and left in place, so each SetRow
			// call appends another six rows beneath it.
			var cell = side.GetChild(0).gameObject;

			foreach (var field in fields){
				var newRow = UtilityGroup.CreateObjectToParent(side,cell);
				newRow.transform.FindChild("field").GetComponent<Text>().text = field;
			}
			SetSideColumn();
		}

		public void SetSideColumn(){
			var content = transform.Find("content");
			var grid = transform.Find("side").GetComponent<GridLayoutGroup>();
			UtilityGroup.ClearChildObject(content);
			// Round is zero-based: round 2 gives three columns labelled Round 1 to Round 3,
			// reading records[0] to records[2], so records needs at least round+1 entries.
			var totalRound = vm.game.round+1;
			for (int i = 0; i < totalRound; ++i){
				var column = UtilityGroup.CreateObjectToParent(content,stateColumnPrefab);
				var columnGrid = column.GetComponent<GridLayoutGroup>();
				columnGrid.cellSize = grid.cellSize;
				// Seven cells are created per column in this order: label, revenue, material cost,
				// labour, overhead, total cost and margin. The label cell lines up with the
				// template row and the rest with the six field names.
				var index = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var revenue = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var cost = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var directLabour = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var overhead = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var totalCost = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();
				var profitMargin = UtilityGroup.CreateObjectToParent(column.transform,stateCellPrefab).GetComponentInChildren<Text>();

				index.text = "Round "+(i+1);
				revenue.text = (vm.game.GetRevenueFromQueue(i, vm.player.guid)).ToString();
				cost.text = (vm.player.records[i].storage.GetAllProductCost()).ToString();
				directLabour.text = (vm.player.records[i].salary).ToString();
				overhead.text = (vm.player.records[i].maintenance).ToString();
				// Cell text is parsed back with int.Parse, so each value must print as a plain
				// integer. For example, cost 40, labour 30 and overhead 10 give a total of 80, and
				// revenue 100 then gives a margin of 20.
				var totalCostNum = int.Parse(cost.text) + int.Parse(directLabour.text) + int.Parse(overhead.text);
				var profitMarginNum = int.Parse(revenue.text) - totalCostNum;
				totalCost.text = totalCostNum.ToString();
				profitMargin.text = profitMarginNum.ToString();
			}
		}
	}
}
