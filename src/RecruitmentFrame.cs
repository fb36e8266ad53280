/*
 * Lets the player stage worker and machine changes before paying. tempWorker and tempMachine hold
 * the staged counts. Refresh resets them to the seller's current values and opens the worker tab,
 * and the plus and minus buttons move them. Confirm applies the differences to the seller and to
 * this round's record, charges for machines, reports the change to the inventory view and switches
 * the modal back to production.
 */
using UnityEngine;
using thelab.mvc;
using System.Collections.Generic;
using UnityEngine.UI;
using village.utility;

public class RecruitmentFrame : View<MagiTech>
{
    private string currentTab;
    private SellerModel seller { get { return app.model.game.village.player; } }
    private Dictionary<string, string> desc = new Dictionary<string, string>{
        {"worker", "Each labor adds 5 capacity and the gold will be deducted  at end of each round"},
        {"machine", "Each machine doubles the existing capacity and the gold will change one shot. Disposing machine refunds 50% of original cost"}
    };
    private int tempWorker;
    private int tempMachine;
    private static Dictionary<string, int> fe;

    private Transform tabGroup{
        get { return Find<Transform>("tabs"); }
    }

    private int machine_cost{
        // Charges 100 gold per staged machine: staging 3 with 1 owned shows 200, and staging fewer
        // than owned gives a negative value.
        get { return (tempMachine - seller.machine) * 100; }
    }

    private int salary{
        get { return (tempWorker - seller.worker) * VillageModel.laborCost; }
    }

    private FactoryModal factory{
        // Assumes this frame sits exactly three levels below the FactoryModal.
        get { return transform.parent.parent.parent.GetComponent<FactoryModal>(); }
    }

    public void Refresh(bool all = true){
        if (all){
            tempWorker = seller.worker;
            tempMachine = seller.machine;
            SetTab("worker");
        }

    }

    public void SetTab(string tab){
        Find<Text>("panel.description").text = desc[tab];
        factory.SetHighLight(tabGroup, tabGroup.FindChild(tab).gameObject);
        currentTab = tab;
        RefreshWorkerAddPanel();
    }

    public void RefreshWorkerAddPanel ()
    {
		var currentCost = (tempWorker - seller.worker) * VillageModel.laborCost;
        // Capacity is 5 per worker times one plus the machine count, so 4 workers and 1 machine
        // show 40.
        Find<Text>("panel.info.capacity.field").text = (tempWorker * 5 * (tempMachine+1)).ToString();

		var Gold = Find<Text> ("panel.info.gold.field");
		var Quantity = Find<Text> ("panel.buttons.quantity");
        if (currentTab == "machine"){
			Gold.text = machine_cost.ToString ();
			Quantity.text = tempMachine.ToString();
        }
		else{
			Gold.text = currentCost.ToString ();
			Quantity.text = tempWorker.ToString();
		}
    }

    public void OnWorkerBClick(Button button)
    {
        switch (button.name)
        {
            case "plus":
				if (currentTab == "machine") {
					// Adding a machine is blocked once the staged machine cost plus 100 would
					// exceed the seller's coins; adding workers has no such check.
					if (machine_cost + 100 > seller.coins) {
						return;
					}
					tempMachine++;
					RefreshWorkerAddPanel ();
				} else {
					tempWorker++;
					RefreshWorkerAddPanel ();
				}
                break;
            case "minus":
				if (currentTab == "machine") {
				if (tempMachine <= 0) {
						return;
					}
					tempMachine--;
					RefreshWorkerAddPanel ();
				} else {
					// Part-time workers are not dismissed here: confirm counts the change against the
					// full-time ones.
					if (tempWorker <= seller.fixedResources.flexibleWokers.Count) {
						return;
					}
					tempWorker--;
					RefreshWorkerAddPanel ();
				}
                break;
            case "confirm":
				var diff_worker = tempWorker - seller.worker;
				var diff_machine = tempMachine - seller.machine;
				var cost = machine_cost;
                int round = app.model.game.village.game.round;

				// The new worker total is the fixed workers plus the staged change. For example,
				// with 3 fixed, 5 total and 6 staged, the change is 1 and the total becomes 4.
				seller.worker = seller.fixedResources.fixedWorker + diff_worker;
				seller.machine += diff_machine;
                seller.records[round].worker += diff_worker;
                seller.records[round].machine += diff_machine;
                // Only the machine cost is deducted here; it is also what gets reported under
                // "cost".
                seller.coins -= cost;
                JSONObject json = new JSONObject();
                json.AddField("labour", seller.fixedResources.fixedWorker);
                json.AddField("machine", seller.machine);
                json.AddField("cost", cost);
                json.AddField("itemType", "Labour");
                app.controller.game.village.vCtrlView.InventoryUpdate(json);

                // Switching to produce refreshes both frames, which resets staged counts to the
                // seller's new values.
                factory.ChangeTab("produce");
                break;
        }
    }
}
