/*
 * Fills a scroll view with one chart object per ChartAsset, in list order. At size "l" each object
 * gets the chart component and data its Chart kind needs; at other sizes it shows only the asset's
 * icon. A full load clears the content and instantiates new prefabs. An update reuses the existing
 * children by index and reloads only the four DemandChart kinds with the new filter. Afterwards
 * the scroll manager's Load coroutine lays the children out. CSVJSONFormater turns a Resources CSV
 * into JSON rows for the trend and comparison charts.
 */
using Utility;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

using thelab.mvc;
using thelab.core;

namespace Crystalball{
	public class CrystalBallView : View<MagiTech>
	{		
		Transform parent { get { return Find<Transform> ("Scroll View.Viewport.Content"); } }

		CrystallballScroll scrollManager { get { return GetComponentInChildren<CrystallballScroll> (); } }

		public List<Chart> graphSet = new List<Chart>();
		
		public void LoadIcon (){
		}

		public void Load (List<ChartAsset> p_graphSet, string size)
		{
			// A plain load means an empty filter and a full rebuild.
			Load (p_graphSet, size, new JSONObject (), false);
		}

		public void Load (List<ChartAsset> p_graphSet, string size, JSONObject filterObject, bool isUpdate)
		{
			
			VillageModel village = app.model.game.village;
			// The demand shift chart plots by Effect, so it takes the filter as given, without the
			// Effect the other demand charts add below.
			JSONObject shiftFilter = new JSONObject (filterObject.ToString ());
			
			if (!isUpdate) {
				Clear ();
			}

			for (int i=0; i<p_graphSet.Count; i++) {
				ChartAsset asset = p_graphSet[i];
				GameObject prefab;

                Chart chart = asset.chart;
                // Only at size "l" do these three use the incomeStat prefab; IncomeStatement at
                // size "s", for example, loads "diagram_s".
                if ((chart == Chart.IncomeStatement || 
                    chart == Chart.LaborComparison || 
                    chart == Chart.ProductComparison) && size == "l"){			                    
                    prefab = Resources.Load<GameObject>("Prefab/CrystalBall/Graph/incomeStat_" + size);
				}else{
                    prefab = Resources.Load<GameObject>("Prefab/CrystalBall/Graph/diagram_" + size);
                }
                GameObject obj;

				if(isUpdate){
					// On update, child i must still belong to p_graphSet[i], so the set needs the
					// same order and count it was built with.
					obj = parent.GetChild(i).gameObject;
				}else{
					obj = parent.CreateObjectToParent (prefab);
				}			
				
				obj.name = asset.icon.name;
				obj.GetComponentInChildren<StringTag> ().name = asset.chart.ToString ();
				
				if(size == "l"){
					switch (chart) {
					
					case Chart.Demand:
						DemandChart demand = isUpdate ? obj.GetComponent<DemandChart> () : obj.AddComponent<DemandChart> ();
						// This adds Effect = "New" to the caller's own filterObject, and it does
						// so again for each Demand, Profit or Marginal chart in the set.
						filterObject.AddField("Effect", "New");
						demand.Load (village.game.data.crystalballData, village.current, filterObject);
						// The second argument is true only when the village's current level equals
						// the chart's unlock level.
						demand.PlotDemandChart (village.game.round, village.current.level == asset.unlockLevel);
						break;
					
					case Chart.Profit:
						DemandChart profit = isUpdate ? obj.GetComponent<DemandChart> () : obj.AddComponent<DemandChart> ();
						filterObject.AddField("Effect", "New");
						profit.Load (village.game.data.crystalballData, village.current, filterObject);
						profit.PlotProfit (village.game.round, village.current.level == asset.unlockLevel);
						break;
					
					case Chart.Marginal:
						DemandChart marg = isUpdate ? obj.GetComponent<DemandChart> () : obj.AddComponent<DemandChart> ();
						filterObject.AddField("Effect", "New");
						marg.Load (village.game.data.crystalballData, village.current, filterObject);
						marg.PlotMarginal (village.game.round);
						break;
					
					case Chart.DemandShift:
						DemandChart demandShift = isUpdate ? obj.GetComponent<DemandChart> () : obj.AddComponent<DemandChart> ();					
						demandShift.Load (village.game.data.crystalballData, village.current, shiftFilter);
						demandShift.PlotDemandShift (false);
						break;
					
					case Chart.Regression:
						// continue skips to the next chart, so in update mode this kind is left
						// untouched. Its isUpdate choice below therefore always reaches
						// AddComponent.
						if(isUpdate) continue;
						RegressionChart regressionChart = isUpdate ? obj.GetComponent<RegressionChart> () : obj.AddComponent<RegressionChart> ();
						VillageGameSpellModal village_spell_modal = app.view.ui.modal.GetModal<VillageGameSpellModal> ();
						// The spell action is picked by the chart's index i, so the current
						// spell's actions must line up with p_graphSet.
						regressionChart.Load (village_spell_modal.currentSpell.actions [i], village.current.level == asset.unlockLevel);
						break;
					
					case Chart.StaffAnalysis:
						if(isUpdate) continue;
						StaffChart prodStaffChart = obj.AddComponent<StaffChart> ();
						prodStaffChart.Load (false);
						prodStaffChart.Plot ();
						break;
					
					case Chart.LaborComparison:
						if(isUpdate) continue;
						StatisticsChart laborChart = obj.AddComponent<StatisticsChart> ();
						laborChart.Load (false, "Name", new string[]{"Full time", "Temp worker"}, "laborComp");
						break;
					
					case Chart.ProductComparison:
						if(isUpdate) continue;
						StatisticsChart productChart = obj.AddComponent<StatisticsChart> ();
						productChart.Load (false, "Product", new string[]{"Cost", "Price","Margin","Shelf life"}, "productComparison");
						break;
						
					case Chart.DemandTrend:
						if(isUpdate) continue;
						DemandChart demandTrend = obj.AddComponent<DemandChart>();
						demandTrend.Load (CSVJSONFormater("competitorTrend", new string[]{"Round", "Level", "hat sales at market price", "Race"}), village.current, new JSONObject());
						demandTrend.SetCustomerTrend ();
						break;		
					
					case Chart.SegmentTrend:
						if(isUpdate) continue;
						DemandChart segmentTrend = obj.AddComponent<DemandChart>();
						segmentTrend.Load (CSVJSONFormater("segmentTrend", new string[]{"Race", "Sale", "Round"}), village.current, new JSONObject());
						segmentTrend.SetSegmentTrend ();
						break;		

					case Chart.CustomerComparison:						
						if(isUpdate) continue;	
						DemandChart customerComparison = obj.AddComponent<DemandChart>();
						customerComparison.Load (CSVJSONFormater("customerComp", new string[]{"Product", "Race", "Purchase Probability"}), village.current, new JSONObject());
						customerComparison.CustomerComparison ();
						break;
							
					case Chart.Bubble:
						if(isUpdate) continue;
						BubbleChart bubbleChart = isUpdate ? obj.GetComponent<BubbleChart> () : obj.AddComponent<BubbleChart> ();
						bubbleChart.Load();
						// The bubble hint appears only below level 6.
						bubbleChart.Plot(village.current.level < 6);
						break;
					
					case Chart.IncomeStatement:											
						if(isUpdate) continue;
						IncomeState incomeChart = isUpdate ? obj.GetComponent<IncomeState> () : obj.AddComponent<IncomeState>();
						incomeChart.Load(app.model.game.village);
						break;					
					}	
				}else{
					obj.transform.FindChild("icon").GetComponent<Image>().sprite = asset.icon;
				}
				
			}

			// The coroutine runs on this view; it lays out the children after the scroll manager's
			// own short wait.
			StartCoroutine (scrollManager.Load ());
		}
	
		public void SetTitle(string p_title){
            Text title = Find<Text>("Scroll View.title");
            title.text = p_title;
		}
		
		public void Clear(){
			// Clearing isLoad first stops the scroll manager's Update from touching children that
			// are about to be destroyed.
			scrollManager.isLoad = false;
			parent.ClearChildObject ();
		}

		List<JSONObject> CSVJSONFormater(string path, string[] keys){
			List<JSONObject> objs = new List<JSONObject>();
            TextAsset csv = Resources.Load<TextAsset>("Database/magitech-db - " + path);
			CSVFile file = new CSVFile(csv.text);

			// Each CSV row becomes one JSON object holding only the listed columns, read as
			// strings. For example, keys {"Race","Sale","Round"} give one object per row with
			// exactly those three fields.
			for (int n = 0; n < file.length;n++){
				JSONObject json = new JSONObject();

				foreach(string k in keys){
					json.AddField(k, file.Get<string>(n,k));
				}

				objs.Add(json);
			}

			return objs;
		}
	
		public enum Chart{
			Profit,
			Marginal,
			Demand,
            DemandShift,
            Regression,
			Bubble,
			StaffAnalysis,
			LaborComparison,
			IncomeStatement,
			DemandTrend,
			CustomerComparison,
			ProductComparison,
			SegmentTrend
		}
	}
}
